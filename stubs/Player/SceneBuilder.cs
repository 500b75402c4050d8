// Stand-in for the Unity player's scene loading: builds scene X as its (unwritten) scene file would hold it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// Builds scene X: an inactive root GameObject X with a UIRoot, SceneRoot (its _sceneId the SceneId member X) and the
	/// MonoBehaviour class named X; every serialized Component/GameObject field left null gets a child object
	/// named after the field (a prefab stand-in; a prefab asset when the field is named so), filled the same way, breadth first, depth- and size-limited.
	/// Serialized arrays, Lists, strings and [Serializable] classes are made empty, as Unity's deserializer does; [Serializable]
	/// objects that a class makes itself are filled too. What a scene file holds beyond these rules (a list's entries, the
	/// concrete class of a base-typed field, a shared object, a hidden one) is in the table `parts`.
	/// </summary>
	public static class SceneBuilder
	{
		/// <summary>Levels of objects filled (a [Serializable] object sits on its holder's level).</summary>
		public const int MaxDepth = 7;
		public const int MaxObjects = 2000;
		const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static Assembly game;
		static Type[] gameTypes;

		/// <summary>The game's assembly (Game.dll), loaded by name so the Player needs none of its types at compile time.</summary>
		public static Assembly GameAssembly
		{
			get
			{
				if (game == null)
				{
					game = Assembly.Load("Game");
					try { gameTypes = game.GetTypes(); }
					catch (ReflectionTypeLoadException e) { gameTypes = e.Types.Where(t => t != null).ToArray(); }
				}
				return game;
			}
		}

		public static Type[] GameTypes { get { var a = GameAssembly; return gameTypes; } }

		/// <summary>The game's type by full name, or null.</summary>
		public static Type GameType(string fullName) { return GameAssembly.GetType(fullName); }

		/// <summary>Scenes whose file holds a class of another name (what their scene files would say).</summary>
		static readonly Dictionary<string, string> sceneScripts = new Dictionary<string, string>
		{
			{ "AccessoryDetail", "AcceDetail" }, { "AcceSpecialDetail", "AcceDetail" }, { "BattleMulti", "ColosseumEntry" },
			{ "ColosseumFavoriteBattleDelete", "PopupFavoriteBattle" }, { "DarknessLoginBonus", "LoginBonus" },
			{ "Event", "EventQuestArea" }, { "EventQuest", "EventQuestArea" }, { "EventQuestSelect", "EventQuestArea" },
			{ "GuildLinkField", "LinkField.LinkField" }, { "PartyBnEdit", "PartyBn" }, { "PartyPnEdit", "PartyPn" },
			{ "QuestAreaRecoveryQuestPoint", "QuestAreaRecoveryQuestPointPopup" }, { "RankingCommon", "Ranking.CommonRanking" },
			{ "ShopBasic", "ShopBase" },
		};

		/// <summary>What a scene file holds for one serialized field that no general rule gives.</summary>
		public class Part
		{
			/// <summary>A list's or array's entries: children named after the field (NAME#N in a typed path); entries of a
			/// serializable class are objects whose fields' parts (key "Class.list.field", or "Class.list#N.field" for entry N)
			/// take the entry's number.</summary>
			public int count;
			/// <summary>The entries' names, where a handler reads the tapped one's name (count = names.Length); on a field of
			/// serializable entries, entry i's object gets name i; a list of assets (shaders) holds the assets of these names.</summary>
			public string[] names;
			/// <summary>The concrete class (full name) that the field or its entries hold ("A|B|...": entry i holds class i).</summary>
			public string type;
			/// <summary>The object (each entry) starts inactive: the code shows it when needed; under a key that is a class alone,
			/// every object of that class.</summary>
			public bool hidden;
			/// <summary>Built under this object instead of its holder: "/" the scene root, "/a/b" from the scene root, "a/b"
			/// from the object of the key's first class.</summary>
			public string parent;
			/// <summary>"LIST=METHOD": the object's EventDelegate list LIST (onClick, onFinished, onLoad; "Class.LIST" that of its
			/// component Class) calls METHOD of the object of the key's first class, as the scene file wires it; "LIST=METHOD A B":
			/// its arguments are the objects at paths A, B (as parent's).</summary>
			public string[] on;
			/// <summary>The scene file leaves the field empty, where a rule would make it.</summary>
			public bool none;
			/// <summary>The field refers to the object at this path (as parent's) instead of a new one.</summary>
			public string link;
			/// <summary>"member=v0|v1|..." (or "Class.member=..." on the object's component Class, added if missing): entry i
			/// gets value i, a single value every entry.</summary>
			public string[] set;
			/// <summary>Under the key's object (a key "Class" or "Class.field..."): the objects that no field refers to, each
			/// "NAME=Class" (views a handler is handed, a list's rows), built like a field NAME (its part: key "KEY.NAME").</summary>
			public string[] children;
			/// <summary>The field refers to a prefab asset (outside the scene, never awoken; the code shows its copies), as a field
			/// named like a prefab does.</summary>
			public bool asset;
		}

		/// <summary>The scene files' content that no rule gives, by "Class.field" or "Class.field.field..." (a chain of fields
		/// from an object of Class: one instance); the longest key wins.</summary>
		static readonly Dictionary<string, Part> parts = new Dictionary<string, Part>
		{
			// My Page and the home screens
			{ "MyPage.characters", new Part { count = 3, set = new[] { "index=0|1|2" } } },
			{ "MyPage.characters.chara", new Part { names = new[] { "chara0", "chara1", "chara2" }, parent = "_chara" } },
			{ "Announce.toggles", new Part { count = 3, set = new[] { "genre=ANNOUNCEMENT|MAINTENANCE|PLAYGUIDE" } } },
			{ "Announce.toggles.root", new Part { names = new[] { "newsTab", "mainteTab", "guideTab" }, set = new[] { "UIToggle.group=37" } } },
			{ "ConfigPopup.soundToggles", new Part { names = new[] { "4", "5" } } },
			{ "ConfigPopup.notifyToggles", new Part { names = new[] { "12" } } },
			{ "ConfigPopup.volumeBar", new Part { names = new[] { "1", "2", "3" } } },
			{ "ConfigPopup.noticeLabel", new Part { hidden = true } },
			{ "Tips.scrollView", new Part { parent = "main" } },
			{ "Tips.centerOnChild", new Part { parent = "main/scrollView" } },
			{ "Tips.togglePrefab", new Part { set = new[] { "UIToggle.group=23" } } },
			// (end of My Page and the home screens)
			// Characters, accessories, skills and items
			{ "SortMenuCharView.sortToggles", new Part { names = new[] { "rare", "level", "hp", "atk", "def", "agi", "awake", "created", "name" }, set = new[] { "SortMenuButtonType.type=RARE|LEVEL|HP|OFFENSE|DEFENSE|AGILITY|AWAKE|CREATED|NAME" } } },
			{ "SortMenuCharView.orderToggles", new Part { names = new[] { "asc", "desc" }, set = new[] { "SortMenuOrderButtonType.type=ASC|DESC" } } },
			{ "SortMenu.guildView", new Part { hidden = true } }, { "SortMenu.bookView", new Part { hidden = true } }, { "SortMenu.alchemyView", new Part { hidden = true } },
			{ "CharacterIconBase.selectMark", new Part { hidden = true } }, { "AccessoryIconBase.selectMark", new Part { hidden = true } },
			{ "CharacterDisposal.confirmPopup", new Part { hidden = true } },
			{ "CharacterList.toggles", new Part { names = new[] { "1", "2", "3", "4", "5" } } },
			{ "CharacterDetailMultiBooklize.skills", new Part { count = 3 } },
			{ "CharacterDetailMultiBooklize.abilis", new Part { count = 3 } },
			{ "CharacterDetailAbilitySelect.abilis", new Part { count = 5 } },
			{ "CharacterDetailViewSkill.abilis", new Part { count = 3 } },
			{ "GachaListItem.bgMultiButtonInfo.buttons", new Part { count = 2, set = new[] { "type=Single|Multi" } } },
			{ "GachaListItem.selectBoard", new Part { hidden = true } },
			{ "CharacterDetailViewBase.skillInfo", new Part { link = "/skillInfo" } },
			{ "CharacterDetailSkillPlate.selected", new Part { hidden = true } }, { "CharacterDetailSkillPlate.disable", new Part { hidden = true } },
			{ "CharacterProfile.nameEditPopup", new Part { hidden = true } }, { "CharacterProfile.commentEditPopup", new Part { hidden = true } },
			{ "CharacterProfile.removeConfirmPopup", new Part { hidden = true } },
			{ "CharacterTitle.titleList", new Part { hidden = true } }, { "CharacterTitle.titleSelect", new Part { hidden = true } },
			{ "CharacterTitle.titleShop", new Part { hidden = true } }, { "CharacterTitle.titleConfirm", new Part { hidden = true } },
			{ "PopupTitleSelect.titleList", new Part { hidden = true } }, { "PopupTitleList.titleDetail", new Part { hidden = true } },
			{ "PopupTitleList.titleShop", new Part { hidden = true } }, { "PopupTitleList.titleConfirm", new Part { hidden = true } },
			{ "PopupTitleList.titleSort", new Part { hidden = true } }, { "PopupTitleShop.titleDetail", new Part { hidden = true } },
			{ "PopupTitleShop.titlePurchaseConfirm", new Part { hidden = true } }, { "PopupTitleShop.titleSort", new Part { hidden = true } },
			{ "PopupTitlePurchaseConfirm.titlePurchase", new Part { hidden = true } },
			{ "AcceDetailSkillPanel.awakeToggleButtons", new Part { names = new[] { "0", "1", "2", "3", "4" } } },
			{ "SkillDetailAbilityView.toggleBtnList", new Part { names = new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" } } },
			// A character list's rows (five icons each) scroll down inside its scroll view (CharacterSelect looks for them there).
			{ "UIScrollCharacterIcon.scrollView", new Part { set = new[] { "movement=Vertical" } } },
			{ "UIScrollCharacterIcon.scrollContent", new Part { parent = "scrollView" } },
			// (end of characters, accessories, skills and items)
			// Parties and quest selection
			// The member picker: five slots a row (dragged onto), the list's pages of icons (pulled up out of a page).
			{ "PartyEditCharSelect.charIcon.dropTarget", new Part { count = 5, type = "PartyDropCharacter", parent = "charDropPanel" } },
			{ "PartyEditCharSelect.accsIcon.dropTarget", new Part { count = 5, type = "PartyDropAccessory", parent = "accsDropPanel" } },
			{ "PartyEditCharSelect.charDropPanel", new Part { set = new[] { "UIGrid.cellWidth=120" } } },
			{ "PartyEditCharSelect.accsDropPanel", new Part { set = new[] { "UIGrid.cellWidth=120" } } },
			{ "PartyEditCharSelect.charPanelPrefab", new Part { type = "IconDragPanel", set = new[] { "UIGrid.arrangement=Vertical", "UIGrid.cellHeight=120" } } },
			{ "PartyEditCharSelect.accsPanelPrefab", new Part { type = "IconDragPanel", set = new[] { "UIGrid.arrangement=Vertical", "UIGrid.cellHeight=120" } } },
			{ "PartyEditCharSelect.charPanelPrefab.icons", new Part { count = 4, type = "CharacterIcon", set = new[] { "IconDragObject.enabled=true", "Commons.LongTap.enabled=true" } } },
			{ "PartyEditCharSelect.accsPanelPrefab.icons", new Part { count = 4, type = "AccessoryIcon", set = new[] { "IconDragObject.enabled=true", "Commons.LongTap.enabled=true" } } },
			// A party selector's scroll bar drives its scroll view (a scene object that its parties are made from, one a page).
			{ "PartySelector.scrollViewPrefab", new Part { type = "UIScrollView", set = new[] { "UIPanel.clipping=SoftClip", "UIGrid.cellWidth=1200" } } },
			{ "PartySelector.scrollViewPrefab.horizontalScrollBar", new Part { link = "scrollBar" } },
			// The world map's inga effect shows when the code plays it.
			{ "Quest.ingaSpine", new Part { hidden = true } },
			// A quest area's popups, in its popup layer, each shown in turn: area -> quests -> helpers -> party.
			{ "QuestArea.startPopup", new Part { parent = "popupLayer", hidden = true } },
			{ "QuestArea.questPopup", new Part { parent = "popupLayer", hidden = true } },
			{ "QuestArea.supportPopup", new Part { parent = "popupLayer", hidden = true } },
			{ "QuestArea.decidePartyPopup", new Part { parent = "popupLayer", hidden = true } },
			{ "QuestArea.startPopup.prev", new Part { none = true } },
			{ "QuestArea.decidePartyPopup.next", new Part { none = true } },
			{ "QuestArea.startPopup.next", new Part { link = "popupLayer/questPopup" } },
			{ "QuestArea.questPopup.prev", new Part { link = "popupLayer/startPopup" } },
			{ "QuestArea.questPopup.next", new Part { link = "popupLayer/supportPopup" } },
			{ "QuestArea.supportPopup.prev", new Part { link = "popupLayer/questPopup" } },
			{ "QuestArea.supportPopup.next", new Part { link = "popupLayer/decidePartyPopup" } },
			{ "QuestArea.decidePartyPopup.prev", new Part { link = "popupLayer/supportPopup" } },
			// A quest's detail: its enemies and its boss.
			{ "QuestDetailPopup.monsterIcons", new Part { count = 3 } },
			{ "QuestDetailPopup.bossIcons", new Part { count = 1 } },
			// The event quests' popups: areas -> quests -> helpers -> party (shown when chosen); the unlock popups update them.
			{ "EventQuestArea.questPopup", new Part { hidden = true } },
			{ "EventQuestArea.decidePartyPopup", new Part { hidden = true } },
			{ "EventQuestArea.startPopup.prev", new Part { none = true } },
			{ "EventQuestArea.decidePartyPopup.next", new Part { none = true } },
			{ "EventQuestArea.startPopup.next", new Part { link = "questPopup" } },
			{ "EventQuestArea.questPopup.prev", new Part { link = "startPopup" } },
			{ "EventQuestArea.questPopup.next", new Part { link = "supportPopup" } },
			{ "EventQuestArea.supportPopup.prev", new Part { link = "questPopup" } },
			{ "EventQuestArea.supportPopup.next", new Part { link = "decidePartyPopup" } },
			{ "EventQuestArea.decidePartyPopup.prev", new Part { link = "supportPopup" } },
			{ "EventQuestArea.unlockConfirmPopup", new Part { hidden = true } },
			{ "EventQuestArea.unlockConfirmByItemPopup", new Part { hidden = true } },
			// Their results show while they hide: each result popup (#1 the timed unlock's, #2 the item's) holds its text.
			{ "EventQuestUnlockConfirmPopup.resultPopup", new Part { parent = "/", hidden = true } },
			{ "EventQuestUnlockByItemConfirmPopup.resultPopup", new Part { parent = "/", hidden = true } },
			{ "EventQuestUnlockConfirmPopup.resultDesc", new Part { parent = "/resultPopup#1" } },
			{ "EventQuestUnlockByItemConfirmPopup.resultDesc", new Part { parent = "/resultPopup#2" } },
			{ "EventQuestArea.unlockConfirmByItemPopup.selectPopup", new Part { link = "questPopup" } },
			{ "EventQuestArea.unlockConfirmPopup.topPopup", new Part { link = "startPopup" } },
			// (end of parties and quest selection)
			// Quest play, battles and stories
			{ "QuestPlayBackGround.layers", new Part { count = 5 } },
			{ "QuestPlayBackGroundLayer.layer", new Part { on = new[] { "TweenPosition.onFinished=OnFinishedLoop" } } },
			{ "QuestPlay.chars", new Part { count = 5, parent = "party", set = new[] { "Transform.localPosition=0,0,0|120,0,0|240,0,0|360,0,0|480,0,0" } } },
			{ "QuestPlay.support", new Part { parent = "party" } },
			{ "QuestPlay.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } },
			{ "QuestBoss.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } },
			{ "QuestBoss.battleLoader", new Part { on = new[] { "onFinish=OnBattleFinished" } } },
			{ "Story.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } },
			{ "Story.monoText", new Part { on = new[] { "TypewriterEffectEx.onFinished=FinishedShowMonoText" } } },
			{ "BattleLoader.opening", new Part { hidden = true } },
			{ "BattleLoader.ending", new Part { hidden = true } },
			{ "BattleEndingDefault.mainPanel", new Part { set = new[] { "enabled=false" }, on = new[] { "onFinished=OnFadeIn" } } },
			{ "BattleEndingDefault.touchSprite", new Part { hidden = true } },
			{ "QuestContinue.hintView", new Part { hidden = true } },
			{ "QuestContinue.itemToggle", new Part { set = new[] { "group=1" } } },
			{ "QuestContinue.coinToggle", new Part { set = new[] { "group=1" } } },
			{ "QuestResultUserView.rewardInfo.slider", new Part { set = new[] { "enabled=false" }, on = new[] { "onFinished=OnRankExpProgressFinished" } } },
			{ "BattleShip.entryView", new Part { hidden = true } },
			{ "BattleShip.partyView.mainView", new Part { link = "mainView" } }, { "BattleShip.partyView.navi", new Part { link = "navi" } },
			{ "BattleShip.historyView.mainView", new Part { link = "mainView" } }, { "BattleShip.historyView.navi", new Part { link = "navi" } },
			{ "BattleMock.battleLoader", new Part { on = new[] { "onFinish=OnBattleFinish" } } },
			// (end of quest play, battles and stories)
			// Composition, gacha and shops
			{ "Composition.contents", new Part {
				names = new[] { "BASE", "MATERIAL", "CONFIRM", "SKILLCONFIRM", "ACCSCONFIRM", "AWAKECONFIRM", "CHARACTION", "ACCSACTION", "AWAKECHARACTION", "AWAKEACCSACTION", "CHARRESULT", "ACCSRESULT" },
				type = "CompositionBaseSelect|CompositionMaterialSelect|CompositionConfirm|CompositionSkillConfirm|CompositionAccsConfirm|CompositionAwakeConfirm|CompositionAction|CompositionAccsAction|CompositionAwakeCharaAction|CompositionAwakeAccsAction|CompositionResult|CompositionAccsResult",
				set = new[] { "content=BASE|MATERIAL|CONFIRM|SKILLCONFIRM|ACCSCONFIRM|AWAKECONFIRM|CHARACTION|ACCSACTION|AWAKECHARACTION|AWAKEACCSACTION|CHARRESULT|ACCSRESULT" } } },
			{ "Composition.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } },
			{ "Composition.exeError", new Part { hidden = true } },
			{ "CompositionResult.abilities", new Part { count = 3 } },
			{ "CompositionResult.skills", new Part { count = 3 } },
			{ "CompositionAbilitySelect.items", new Part { count = 3 } },
			{ "CompositionAbilitySelect.keptMarks", new Part { count = 3 } },
			{ "Alchemy.meters", new Part { count = 10 } },
			{ "Alchemy.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } },
			{ "AlchemyResultPopup.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } },
			{ "Alchemy.rewardPopup", new Part { hidden = true } },
			{ "Alchemy.confirmPopup", new Part { hidden = true } },
			{ "Alchemy.resultPopup", new Part { hidden = true } },
			{ "Alchemy.execButton", new Part { on = new[] { "onTap=OnClickExecute" } } },
			{ "AccessoryDisposal.confirmPopup", new Part { link = "/confirmPopup" } },
			{ "CharacterDisposalConfirmPopup.resultPopup", new Part { parent = "/", hidden = true } },
			{ "CharacterDisposalConfirmPopup.resultText", new Part { parent = "/resultPopup" } },
			{ "GachaListItem.buttonInfo", new Part { count = 2 } },
			{ "GachaListItem.buttonInfo.buttons", new Part { count = 2, set = new[] { "type=Single|Multi" } } },
			{ "GachaListItem.buttonInfo#2.buttons", new Part { count = 1, set = new[] { "type=Single" } } },
			{ "GButton.btn", new Part { hidden = true } },
			{ "Gacha.resultView", new Part { hidden = true } },
			{ "Gacha.errorPopup", new Part { hidden = true } },
			{ "Gacha.tapMask", new Part { hidden = true } }, { "Gacha.touchMark", new Part { hidden = true } },
			{ "GachaResultMulti.charIcons", new Part { count = 10 } },
			{ "Gacha.viewPrefab", new Part { set = new[] { "UIScrollView.movement=Horizontal" } } },
			{ "GachaEffect._moviePrefabList", new Part { count = 6 } },
			{ "GachaEffect._movieMonolithPrefabList", new Part { count = 3 } },
			{ "GachaEffect._chargePrefabList", new Part { count = 5 } },
			{ "GachaEffect._revivalPrefabList", new Part { count = 2 } },
			{ "GachaEffect._charaPrefabList", new Part { count = 5 } },
			{ "GachaEffect._accessaryPrefabList", new Part { count = 5 } },
			{ "GachaDetailIconContainer.icons", new Part { count = 5 } },
			{ "EventGachaResult.items", new Part { count = 10 } },
			{ "Shop.gotoButtons", new Part { count = 8, set = new[] { "shopType=COIN|ITEM|PACK|EVENT|GEM|MAGIC_ORE|MEDAL|PIECE" } } },
			// (end of composition, gacha and shops)
			// Friends, messages, presents and guilds
			{ "Friend", new Part { children = new[] { "listView=Friend.FriendListView", "searchView=Friend.FriendSearchView", "appView=Friend.FriendAppView",
				"approvalView=Friend.FriendApprovalView", "listViewTab=UIToggle", "searchViewTab=UIToggle", "appViewTab=UIToggle", "approvalViewTab=UIToggle" } } },
			{ "Friend.listView", new Part { hidden = true } }, { "Friend.searchView", new Part { hidden = true } },
			{ "Friend.appView", new Part { hidden = true } }, { "Friend.approvalView", new Part { hidden = true } },
			{ "FriendSearchView.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } }, { "MessageList.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } },
			{ "Friend.sortPopup", new Part { hidden = true } }, { "FriendListView.popup", new Part { hidden = true } },
			{ "FriendAppView.cancelPopup", new Part { hidden = true } }, { "FriendSearchView.userId", new Part { set = new[] { "BoxCollider.enabled=true" } } },
			{ "FriendSortPopup.orderBtns", new Part { names = new[] { "ACC", "DESC" }, set = new[] { "_value=ACC|DESC", "UIToggle.group=1" } } },
			{ "FriendSortPopup.sortBtns", new Part { names = new[] { "RECORD_DATE", "USER_RANK", "LAST_LOGIN", "USER_CREATED" },
				set = new[] { "type=RECORD_DATE|USER_RANK|LAST_LOGIN|USER_CREATED", "UIToggle.group=2" } } },
			{ "ChatRoomPopupPrefab.container", new Part { children = Enumerable.Repeat("item=MessageItem", 8).ToArray() } },
			{ "PresentBox.Present", new Part { children = new[] { "boxViewTab=UIToggle", "historyViewTab=UIToggle" } } },
			{ "PresentBox.Present.confirmPopup", new Part { hidden = true } }, { "PresentBox.Present.sortPopup", new Part { hidden = true } },
			{ "PresentBox.Present.limitHavePopup", new Part { hidden = true } }, { "PresentBox.Present.packOpenPopup", new Part { hidden = true } },
			{ "PresentBox.PresentScrollView._sortMenu", new Part { link = "/sortPopup" } }, { "PresentBox.PresentScrollView.sellPopup", new Part { hidden = true } },
			{ "PresentBox.Present.viewList", new Part { names = new[] { "boxView", "historyView" },
				set = new[] { "protocolUrl=present/|present/history/", "receiveName=presents|histories", "panelMode=PRESENT|HISTORY" } } },
			{ "Gacha.GachaResultBonus.icons", new Part { count = 3 } },
			{ "Guild.GuildHome.topMessages", new Part { count = 3 } }, { "Guild.GuildHome.chatRoom", new Part { hidden = true } },
			{ "Guild.GuildHomeTop.chatRoom", new Part { link = "/chatRoom" } }, { "Guild.GuildHomeMenu.guildHome", new Part { link = "/guildHomeTop" } },
			{ "Guild.GuildPopupSearch.popupSearchList", new Part { link = "/popupSearchList" } },
			{ "Guild.GuildPopupSearchList.popupDetail", new Part { link = "/popupDetail" } }, { "Guild.GuildEntry.msgDialog", new Part { hidden = true } },
			{ "Guild.GuildPopupDetail.confirmDialog", new Part { parent = "/", hidden = true } }, { "Guild.GuildPopupDetail.msgDialog", new Part { parent = "/", hidden = true } },
			{ "Guild.GuildHomeMenu.masterMenu", new Part { parent = "/", hidden = true } }, { "Guild.GuildHomeMasterMenu.nameSetting", new Part { hidden = true } },
			{ "Guild.GuildHomeMasterMenu.guildBreakup", new Part { hidden = true } }, { "Guild.GuildHomeMasterMenu.memberList", new Part { link = "/memberList" } }, { "Guild.GuildHomeMasterMenu.policySetting", new Part { hidden = true } },
			{ "Guild.GuildPopupCreateName.warning", new Part { on = new[] { "onFinished=OnFinishTween" } } },
			// (end of friends, messages, presents and guilds)
			// Guild battles, colosseum, rankings, multi and free battles
			{ "RateBattle.RateBattle.panels", new Part { names = new[] { "home", "history" }, type = "RateBattle.RateBattleHome|RateBattle.RateBattleHistory", set = new[] { "content=HOME|HISTORY" } } },
			{ "RateBattle.RateBattleHome.users", new Part { count = 3 } },
			{ "Ranking.Ranking.mainPanel", new Part { type = "Ranking.RankingTop" } },
			{ "Ranking.RankingTopColosseumList.monthlyRankerList", new Part { count = 3 } },
			{ "GuildBattle.GuildBattle.guilds", new Part { names = new[] { "0", "1", "2", "3", "4" }, set = new[] { "homeType=PLAYER|ENEMY|ENEMY|ENEMY|ENEMY" } } },
			{ "GuildBattle.GuildBattle.confirmPopup", new Part { hidden = true } }, { "GuildBattle.GuildBattle.selectPopup", new Part { hidden = true } },
			{ "GuildBattle.GuildBattle.resultPopup", new Part { hidden = true } },
			{ "GuildBattle.GuildBattle.battleLoader", new Part { on = new[] { "onFinish=OnEndBattle" } } },
			{ "PopupFavoriteBattle.battles", new Part { count = 3 } },
			{ "PopupFavoriteBattle.battleLoader", new Part { on = new[] { "onFinish=OnBattleFinished" } } },
			{ "Ranking.CommonRankingDetail.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } },
			{ "ColosseumShinouRecord.items", new Part { count = 2 } },
			{ "MyPage.main", new Part { set = new[] { "MyPageLinkField.enabled=true" } } },
			{ "MultiBattle.MultiBattlePanel.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } },
			{ "MultiBattle.MultiBattleBattleReady.members", new Part { count = 3 } },
			{ "MultiBattle.MultiBattleBattleWait.anims", new Part { names = new[] { "0", "1", "2" } } },
			{ "MultiBattle.MultiBattleBattlePlay.panels", new Part { count = 3 } }, { "MultiBattle.MultiBattleBattlePlay.tween", new Part { hidden = true } },
			{ "MultiBattle.MultiBattlePlay.battleLoader", new Part { on = new[] { "onFinish=OnBattleFinished" } } },
			{ "MultiBattle.MultiBattleBattleResult.players", new Part { count = 3 } }, { "MultiBattle.MultiBattleBattleResult.enemies", new Part { count = 3 } },
			{ "MultiBattle.MultiBattlePopup.popups", new Part { names = new[] { "ability", "invite", "history", "friend", "reward", "ticket", "party", "confirm", "info", "alert" },
				type = "MultiBattle.MultiBattlePopupAbility|MultiBattle.MultiBattlePopupInvite|MultiBattle.MultiBattlePopupHistory|MultiBattle.MultiBattlePopupFriend|MultiBattle.MultiBattlePopupReward|MultiBattle.MultiBattlePopupTicket|MultiBattle.MultiBattlePopupParty|MultiBattle.MultiBattlePopupConfirm|MultiBattle.MultiBattlePopupInfo|MultiBattle.MultiBattlePopupAlert",
				set = new[] { "popupType=ABILITY|INVITE|HISTORY|FRIEND|REWARD|TICKET|PARTY|CONFIRM|INFO|ALERT" } } },
			{ "MultiBattle.MultiBattlePopupHistory.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } },
			{ "Commons.ChatStampSelectButtonContainer.stamps", new Part { count = 4 } },
			{ "MultiBattle.MultiBattleChatStamp.viewersOnReady", new Part { count = 3 } }, { "MultiBattle.MultiBattleChatStamp.viewersOnWait", new Part { count = 3 } },
			{ "MultiBattle.MultiBattleChatStamp.viewersOnBattle", new Part { count = 3 } }, { "MultiBattle.MultiBattleChatStamp.viewersOnResult", new Part { count = 3 } },
			{ "FreeBattle.FreeBattle.panels", new Part { names = new[] { "home", "guild", "choiceHistory", "battalion", "closed" },
				type = "FreeBattle.FreeBattleHome|FreeBattle.FreeBattleGuild|FreeBattle.FreeBattleChoiceHistory|FreeBattle.FreeBattleBattalion|FreeBattle.FreeBattleClosed",
				set = new[] { "content=HOME|GUILD|CHOICEHISTORY|BATTALION|CLOSED" } } },
			{ "FreeBattle.FreeBattleClosed.numbers", new Part { count = 6 } },
			{ "FreeBattle.FreeBattle.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } },
			{ "FreeBattle.FreeBattleGuild.guildLoader", new Part { on = new[] { "onLoad=OnGuildLoadAsset" } } },
			{ "FreeBattle.FreeBattleGuild.battleLoader", new Part { on = new[] { "onLoad=OnLoadAsset" } } },
			{ "FreeBattle.SelectGuildMember.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } },
			{ "FreeBattle.FreeBattleChoiceHistory.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } },
			{ "FreeBattle.FreeBattleBattalion.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } },
			{ "FreeBattle.FreeBattleBattalion.selectPopup", new Part { hidden = true } }, { "FreeBattle.FreeBattleBattalion.resultPopup", new Part { hidden = true } },
			{ "FreeBattle.FreeBattleBattalionEntry.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } },
			{ "FreeBattle.FreeBattleBattalionResult.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } },
			{ "FreeBattle.FreeBattlePlay.battleLoader", new Part { on = new[] { "onFinish=OnBattleFinished" } } },
			{ "Tournament.TournamentBattle.battleResult", new Part { parent = "/", hidden = true } }, { "Tournament.BattleResult.loader", new Part { on = new[] { "onLoad=OnLoadAssets" } } },
			{ "Tournament.TournamentBattleHistory.buttons", new Part { names = new[] { "1", "2", "3", "4" } } },
			// (end of guild battles, colosseum, rankings, multi and free battles)
			// Login bonuses, events and debug screens
			{ "LoginBonus.items", new Part { count = 10, parent = "itemsArea" } },
			{ "WeeklyBonusRevolver.items", new Part { count = 8, parent = "slotPanel" } },
			{ "ShareEvent.panels", new Part { count = 3, type = "ShareEvent.ShareEventTop|ShareEvent.ShareEventList|ShareEvent.ShareEventGuild", set = new[] { "content=TOP|LIST|GUILD" } } },
			{ "ShareEvent.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } }, { "ShareEventPanel.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } },
			{ "ShareEventBattlePlay.battleLoader", new Part { on = new[] { "onFinish=OnBattleFinished" } } },
			{ "ShareEvent.tabs", new Part { names = new[] { "0", "1", "2" } } },
			{ "EnemyListItem.items", new Part { count = 3 } },
			{ "Dranonex.topPanel", new Part { type = "Dranonex.DranonexTop" } },
			{ "DranonexTop.hearts", new Part { count = 3 } },
			{ "DranonexTop.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } }, { "DranonexPresentPopup.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } },
			{ "SelectChara.chara", new Part { link = "naviChara/spine" } },
			{ "SearchGameDataResultListItemPrefab.charIcons", new Part { count = 5 } },
			{ "SearchGameDataResultListItemPrefab.accsIcons", new Part { count = 5 } },
			{ "SearchGameData.selectSearchModeButtons", new Part { count = 2, set = new[] { "searchType=MASTER_DATA|USER_DATA" } } },
			{ "DebugChara.shaders", new Part { names = new[] { "Fade/Circle", "Fade/Wipe" } } },
			{ "DebugSpine.optionLists", new Part { count = 2 } },
			// (end of login bonuses, events and debug screens)
			// Quests: the result's rank-up popup (shown on a rank up), its helper's card in the helper's group, the party's
			// exp rows (one a party slot; their bars played by the code, a row's numbers shown when it has a character), the masks
			{ "QuestResultUserView.rankupPopup", new Part { hidden = true } },
			{ "QuestResultUserView.supportUser", new Part { parent = "supportData" } },
			{ "QuestResultUserView.expItems", new Part { count = 5 } },
			{ "QuestResultExpItem.param", new Part { hidden = true } },
			{ "QuestResultExpItem.slider", new Part { parent = "param", set = new[] { "enabled=false" }, on = new[] { "onFinished=OnProgressFinished" } } },
			{ "QuestResultExpItem.friendSlider", new Part { parent = "param", set = new[] { "enabled=false" }, on = new[] { "onFinished=OnFriendProgressFinished" } } },
			{ "QuestResultExpItem.getExpLabel", new Part { parent = "param" } }, { "QuestResultExpItem.nextExpLabel", new Part { parent = "param" } },
			{ "QuestResultExpItem.levelLabel", new Part { parent = "param" } }, { "QuestResultExpItem.friendLabel", new Part { parent = "param" } },
			{ "QuestResultUserView.mask", new Part { hidden = true } }, { "QuestResultUserView.skipMask", new Part { hidden = true } },
			// (end of quests: the result's popup, helper and exp rows)
			// Battles and rankings: the ranking's panels and term tabs, the tournament's battle end, the arena's popups
			{ "Ranking.CommonRanking.commonPanel", new Part { hidden = true } }, { "Ranking.CommonRanking.detailPanel", new Part { hidden = true } },
			{ "Ranking.CommonRanking.favoritePanel", new Part { hidden = true } }, { "Ranking.CommonRanking.skillPanel", new Part { hidden = true } },
			{ "Ranking.CommonRanking.mydataPanel", new Part { hidden = true } }, { "Ranking.CommonRanking.eventPanel", new Part { hidden = true } },
			{ "Ranking.CommonRanking.guildInsidePanel", new Part { hidden = true } }, { "Ranking.CommonRanking.battleShipRookiePanel", new Part { hidden = true } },
			{ "Ranking.CommonRankingTop.subtypePopup", new Part { hidden = true } }, { "Ranking.CommonRankingTop.detailPopup", new Part { hidden = true } },
			{ "Ranking.CommonSubtype.detailPopup", new Part { hidden = true } },
			{ "Ranking.CommonRankingDetail.colosseumView.toggles", new Part { names = new[] { "0", "1", "2", "3", "4" }, parent = "root#1", set = new[] { "group=35" } } },
			{ "Tournament.TournamentBattlePlay.battleLoader", new Part { on = new[] { "onFinish=OnBattleFinished" } } },
			{ "Colosseum.popupBase", new Part { hidden = true } }, { "Colosseum.recordPopup", new Part { hidden = true } },
			{ "Colosseum.shinouRecordPopup", new Part { hidden = true } }, { "Colosseum.buyConfirmPopup", new Part { hidden = true } },
			{ "Colosseum.ticketInfoPopup", new Part { hidden = true } }, { "Colosseum.noticePopup", new Part { hidden = true } },
			{ "ColosseumBattleList.favoritePopup", new Part { hidden = true } }, { "ColosseumPopupFavoriteBattleRecord.popupBase", new Part { hidden = true } },
			{ "ColosseumPopupFavoriteBattleRecord.deleteConfirm", new Part { hidden = true } }, { "ColosseumPopupFavoriteBattleRecord.recordConfrim", new Part { hidden = true } },
			{ "ColosseumPopupFavoriteBattleRecord.result", new Part { hidden = true } },
			{ "ColosseumPopupFavoriteBattleRecord.resultSuccess", new Part { parent = "result", hidden = true } },
			{ "ColosseumPopupFavoriteBattleRecord.resultFailuerDupulicated", new Part { parent = "result", hidden = true } },
			{ "Ranking.RankingPopup.pagerInfo.pagerPopup", new Part { hidden = true } },
			// (end of battles and rankings: panels, term tabs and popups)
			// Friends' tabs one at a time, the unread marks, the guild master menu's results, guild panels shown from their buttons
			{ "Friend.listViewTab", new Part { set = new[] { "group=36", "startsActive=true" }, on = new[] { "onChange=OnTabChange listViewTab listView" } } },
			{ "Friend.searchViewTab", new Part { set = new[] { "group=36" }, on = new[] { "onChange=OnTabChange searchViewTab searchView" } } },
			{ "Friend.appViewTab", new Part { set = new[] { "group=36" }, on = new[] { "onChange=OnTabChange appViewTab appView" } } },
			{ "Friend.approvalViewTab", new Part { set = new[] { "group=36" }, on = new[] { "onChange=OnTabChange approvalViewTab approvalView" } } },
			{ "UnreadMessageItem", new Part { children = new[] { "noticeNum=NoticeNumPrefab" } } }, { "UnreadMessageItem.noticeNumPrefab", new Part { link = "noticeNum" } },
			{ "Guild.GuildHomeTop", new Part { children = new[] { "messageNoticeNum=NoticeNumPrefab" } } }, { "Guild.GuildHomeTop.messageNoticeNumPrefab", new Part { link = "messageNoticeNum" } },
			{ "Guild.GuildHomeNameSettingPopup.msgDialog", new Part { names = new[] { "nameSettingDialog" }, parent = "/masterMenu", hidden = true } },
			{ "Guild.GuildHomeNoticeSettingPopup.msgDialog", new Part { names = new[] { "noticeSettingDialog" }, parent = "/masterMenu", hidden = true } },
			{ "Guild.GuildHomePolicySettingPopup.msgDialog", new Part { names = new[] { "policySettingDialog" }, parent = "/masterMenu", hidden = true } },
			{ "Guild.GuildHomeBreakup.msgDialog", new Part { names = new[] { "breakupDialog" }, parent = "/masterMenu", hidden = true } },
			{ "Guild.GuildHomeMasterMenu.searchUser", new Part { parent = "/", hidden = true } }, { "Guild.GuildHomeMasterMenu.userList", new Part { parent = "/", hidden = true } },
			{ "Guild.GuildHomeMasterMenu.normalMenu", new Part { link = "/guildHomeMenu" } },
			{ "Guild.GuildHomeMenu.guildInfo", new Part { parent = "/", hidden = true } }, { "Guild.GuildHomeInfomation.normalMenu", new Part { link = "/guildHomeMenu" } },
			{ "Guild.GuildHomeMemberList.designateSubMasterConfirm", new Part { parent = "/", hidden = true } }, { "Guild.GuildHomeMemberList.inviteConfirm", new Part { parent = "/", hidden = true } },
			{ "Guild.GuildHomeMemberList.approvalConfirm", new Part { parent = "/", hidden = true } }, { "Guild.GuildHomeMemberList.delegateMasterConfirm", new Part { parent = "/", hidden = true } },
			{ "Guild.GuildHomeDesignateSubMaster.msgDialog", new Part { names = new[] { "designateSubMasterDialog" }, parent = "/", hidden = true } },
			{ "Guild.GuildHomeInviteConfirm.msgDialog", new Part { names = new[] { "inviteDialog" }, parent = "/", hidden = true } },
			{ "Guild.GuildHomeApprovalConfirm.msgDialog", new Part { names = new[] { "approvalDialog" }, parent = "/", hidden = true } },
			{ "Guild.GuildHomeDelegateMaster.msgDialog", new Part { names = new[] { "delegateMasterDialog" }, parent = "/", hidden = true } },
			{ "Guild.GuildHomeMasterMenu.noticeSetting", new Part { hidden = true } }, { "Guild.GuildHomeMasterMenu.msgDialog", new Part { hidden = true } },
			{ "Guild.GuildHome.guildHomeMenu", new Part { hidden = true } }, { "Guild.GuildHome.memberList", new Part { hidden = true } },
			{ "Guild.GuildHome.eventView", new Part { hidden = true } }, { "Guild.GuildHome.tournamentRewardPopup", new Part { hidden = true } },
			{ "Guild.GuildHomeTop.dailyGiftPopup", new Part { hidden = true } },
			{ "Guild.GuildHomeMenu.confirmDialog", new Part { hidden = true } }, { "Guild.GuildHomeMenu.msgDialog", new Part { hidden = true } },
			{ "Guild.GuildHomeMenu.tournamentRewardPopup", new Part { hidden = true } },
			{ "Guild.GuildEntry.popupBase", new Part { hidden = true } }, { "Guild.GuildEntry.popupSearchList", new Part { hidden = true } },
			{ "Guild.GuildEntry.popupScoutList", new Part { hidden = true } }, { "Guild.GuildEntry.popupDetail", new Part { hidden = true } },
			{ "Guild.GuildEntry.popupCreatePolicy", new Part { hidden = true } }, { "Guild.GuildEntry.popupCreateConfirm", new Part { hidden = true } },
			{ "Guild.GuildPopupSearchList.msgDialog", new Part { hidden = true } }, { "Guild.GuildPopupCreateConfirm.confirmDialog", new Part { names = new[] { "createConfirmDialog" }, parent = "/", hidden = true } },
			// (end of friends' tabs, unread marks and guild panels)
			// The character book's filter and the gacha confirm's balances
			{ "CharacterBook.toggles", new Part { names = new[] { "1", "2", "3", "4", "5" } } }, { "CharacterBook.loader", new Part { on = new[] { "onLoad=OnLoadAsset" } } },
			// The confirm's wallets sit in the view that the code shows by pay type; a bonus icon's count sits on its icon.
			{ "Gacha.GachaConfirm.normalWallet.beforeLabel", new Part { parent = "normalCostView" } }, { "Gacha.GachaConfirm.normalWallet.afterLabel", new Part { parent = "normalCostView" } },
			{ "Gacha.GachaConfirm.normalWallet.unitTexture1", new Part { parent = "normalCostView" } }, { "Gacha.GachaConfirm.normalWallet.unitTexture2", new Part { parent = "normalCostView" } },
			{ "Gacha.GachaConfirm.paidCoinWallet.beforeLabel", new Part { parent = "coinCostView" } }, { "Gacha.GachaConfirm.paidCoinWallet.afterLabel", new Part { parent = "coinCostView" } },
			{ "Gacha.GachaConfirm.paidCoinWallet.unitTexture1", new Part { parent = "coinCostView" } }, { "Gacha.GachaConfirm.paidCoinWallet.unitTexture2", new Part { parent = "coinCostView" } },
			{ "Gacha.GachaConfirm.freeCoinWallet.beforeLabel", new Part { parent = "coinCostView" } }, { "Gacha.GachaConfirm.freeCoinWallet.afterLabel", new Part { parent = "coinCostView" } },
			{ "Gacha.GachaConfirm.freeCoinWallet.unitTexture1", new Part { parent = "coinCostView" } }, { "Gacha.GachaConfirm.freeCoinWallet.unitTexture2", new Part { parent = "coinCostView" } },
			{ "Gacha.GachaConfirm.coinCostDescLabel", new Part { parent = "coinCostView" } },
			{ "Gacha.GachaResultBonus.icons#1.numLabel", new Part { parent = "icon#1" } }, { "Gacha.GachaResultBonus.icons#2.numLabel", new Part { parent = "icon#2" } },
			{ "Gacha.GachaResultBonus.icons#3.numLabel", new Part { parent = "icon#3" } },
			// The gacha's popups start hidden: each shows when the code opens it.
			{ "Gacha.gachaConfirm", new Part { hidden = true } }, { "Gacha.gachaRepeatConfirm", new Part { hidden = true } },
			{ "Gacha.maintePopup", new Part { hidden = true } }, { "Gacha.selectErrorPopup", new Part { hidden = true } },
			{ "Gacha.effectSkip", new Part { hidden = true } }, { "Gacha.gachaAfterAction", new Part { hidden = true } },
			// (end of the character book's filter and the gacha confirm's balances)
			// Title, start and home scenes, their header and footer, the character scenes: what the code shows from a
			// button or an answer starts hidden; labels the code fills for a hidden part sit in it; a tween's end is wired
			{ "TutorialNickname.warning", new Part { hidden = true, on = new[] { "onFinished=OnFinishTween" } } }, { "TutorialNickname.warnLabel", new Part { parent = "warning" } },
			{ "Title.menu", new Part { hidden = true } }, { "Title.initView", new Part { hidden = true } }, { "Title.handoverView", new Part { hidden = true } },
			{ "Title.messageView", new Part { hidden = true } }, { "Title.messageLabel", new Part { parent = "messageView" } },
			{ "Title.topMask", new Part { hidden = true } }, { "Title.cacheClearConfirmView", new Part { hidden = true } },
			{ "Title.tutorialSkipConfirm", new Part { hidden = true } }, { "Title.skipConfirmDialog", new Part { hidden = true } }, { "Title.langError", new Part { hidden = true } },
			{ "Title.debugGroup", new Part { parent = "menu" } }, { "Title.undebugGroup", new Part { parent = "menu" } },
			{ "Title.handoverId", new Part { parent = "handoverView" } }, { "Title.handoverPass", new Part { parent = "handoverView" } },
			{ "Title.agreeButton", new Part { parent = "initView" } }, { "Title.agreeMessage", new Part { parent = "initView" } },
			{ "ApplicationManager.gotoShopPopup", new Part { hidden = true } },
			{ "Pager.popupMask", new Part { hidden = true } }, { "Pager.pagerPopup", new Part { hidden = true } },
			{ "MyPage.reviewPopup", new Part { hidden = true } }, { "MyPage.exitPopup", new Part { hidden = true } }, { "MyPage.contactPopup", new Part { hidden = true } },
			{ "MyPage.entryConfirmPopup", new Part { hidden = true } }, { "MyPage.entryConfirmMessage", new Part { parent = "entryConfirmPopup" } },
			{ "MyPage.comebackQuestPopup", new Part { hidden = true } }, { "MyPage._submenu", new Part { hidden = true } }, { "MyPage._mask", new Part { hidden = true } },
			{ "MyPage._charBg", new Part { hidden = true } }, { "MyPage._charInfo", new Part { hidden = true } }, { "MyPage._chardata", new Part { parent = "_charInfo" } },
			{ "MyPage.noticeTable", new Part { parent = "noticePopup" } }, { "MyPage.noticeTexture", new Part { parent = "noticePopup" } }, { "MyPage.noticeLabel", new Part { parent = "noticePopup" } },
			{ "MypageSubMenu.cacheUpdatePopup", new Part { hidden = true } }, { "MypageSubMenu.okMark", new Part { hidden = true, on = new[] { "onFinished=OnEndTween" } } },
			{ "MypageSubMenu.userId", new Part { parent = "handOver" } }, { "MypageSubMenu.passwd", new Part { parent = "handOver" } },
			{ "Header._multiAlert", new Part { hidden = true } },
			{ "Footer.questNextMark", new Part { hidden = true } }, { "Footer.questEventMark", new Part { hidden = true } }, { "Footer.battleEventMark", new Part { hidden = true } },
			{ "Footer.battleNextWins", new Part { parent = "battleNextMark" } },
			// A caption (obj#1 home ... obj#6 gacha, in the fields' order) shows with its text from SetCaptionMark.
			{ "Footer.homeCapt.obj", new Part { hidden = true } }, { "Footer.questCapt.obj", new Part { hidden = true } }, { "Footer.battleCapt.obj", new Part { hidden = true } },
			{ "Footer.partyCapt.obj", new Part { hidden = true } }, { "Footer.shopCapt.obj", new Part { hidden = true } }, { "Footer.gachaCapt.obj", new Part { hidden = true } },
			{ "Footer.homeCapt.label", new Part { parent = "obj#1" } }, { "Footer.questCapt.label", new Part { parent = "obj#2" } }, { "Footer.battleCapt.label", new Part { parent = "obj#3" } },
			{ "Footer.partyCapt.label", new Part { parent = "obj#4" } }, { "Footer.shopCapt.label", new Part { parent = "obj#5" } }, { "Footer.gachaCapt.label", new Part { parent = "obj#6" } },
			{ "CharacterDetail.skillInfo", new Part { hidden = true } }, { "CharacterDetailViewSkill.skillDetailInfo", new Part { hidden = true } },
			{ "CharacterDetailViewSkill.multiBooklizePopup", new Part { hidden = true } }, { "CharacterDetail.unlockPopup", new Part { hidden = true } },
			// The accessory's level-reset popups (myself#1 confirm, #2 result, #3 go to the list) and their masks show from
			// their buttons or the answer; each popup's contents sit in it.
			{ "AcceDetailViewParam.confirmResetLevelPopup.myself", new Part { hidden = true } }, { "AcceDetailViewParam.confirmResetLevelPopup.popupMask", new Part { hidden = true } },
			{ "AcceDetailViewParam.resetResultPopup.myself", new Part { hidden = true } }, { "AcceDetailViewParam.resetResultPopup.popupMask", new Part { hidden = true } },
			{ "AcceDetailViewParam.gotoAccelistPopup.myself", new Part { hidden = true } }, { "AcceDetailViewParam.gotoAccelistPopup.popupMask", new Part { hidden = true } },
			{ "AcceDetailViewParam.confirmResetLevelPopup.itemIcon", new Part { parent = "myself#1" } }, { "AcceDetailViewParam.confirmResetLevelPopup.explanationLabel", new Part { parent = "myself#1" } },
			{ "AcceDetailViewParam.confirmResetLevelPopup.itemNumLabel", new Part { parent = "myself#1" } }, { "AcceDetailViewParam.confirmResetLevelPopup.commentLabel", new Part { parent = "myself#1" } },
			{ "AcceDetailViewParam.confirmResetLevelPopup.yesBtn", new Part { parent = "myself#1" } }, { "AcceDetailViewParam.resetResultPopup.resultDesc", new Part { parent = "myself#2" } },
			{ "AcceDetailViewParam.gotoAccelistPopup.messageLabel", new Part { parent = "myself#3" } }, { "AcceDetailViewParam.levelResetBtnMask", new Part { hidden = true } },
			{ "UserEnquete.cancelAlertPopup", new Part { hidden = true } }, { "UserEnquete.preConfirmDescLabel", new Part { parent = "preConfirmPopup" } },
			{ "UserEnquete.answerPage", new Part { parent = "mainPopup" } }, { "UserEnquete.prevNormalLabel", new Part { parent = "mainPopup" } },
			{ "UserEnquete.prevCancelLabel", new Part { parent = "mainPopup" } }, { "UserEnquete.nextNormalLabel", new Part { parent = "mainPopup" } },
			{ "UserEnquete.nextFinishLabel", new Part { parent = "mainPopup" } }, { "UserEnquete.nextSendLabel", new Part { parent = "mainPopup" } },
			// (end of title, start, home and character scenes: hidden parts)
			// Parties, quests and play: popups, masks and panels shown from their buttons; labels inside the views that show them
			{ "Party.convertPopup", new Part { hidden = true } }, { "Party.confirmPopup", new Part { hidden = true } },
			{ "Party.convertScrollView", new Part { parent = "convertPopup" } }, { "Party.convertMessage", new Part { parent = "convertPopup/convertScrollView" } },
			{ "Party.confirmMessage", new Part { parent = "confirmPopup" } },
			{ "PartyEdit.charSelect", new Part { hidden = true } }, { "PartyEdit.nameEdit", new Part { hidden = true } }, { "PartyEdit.notMaxMember", new Part { hidden = true } },
			{ "PartyPn.charSelect", new Part { hidden = true } }, { "PartyPn.nameEdit", new Part { hidden = true } }, { "PartyPn.notMaxMember", new Part { hidden = true } },
			{ "PartyPn.partyLoader", new Part { hidden = true } },
			{ "PartyEditCharSelect.pagerPopup", new Part { hidden = true } }, { "PartyEditCharSelect.confirmPopup", new Part { hidden = true } },
			{ "PartyEditCharSelect.errorPopup", new Part { hidden = true } }, { "PartyEditCharSelect.errorMsg", new Part { parent = "errorPopup" } },
			// A member's skills panel shows while they are pressed; its slide back hides it.
			{ "PartyEditSkillPanel", new Part { hidden = true } }, { "PartyEditSkillPanel.tweenPos", new Part { on = new[] { "onFinished=OnFinishedTween" } } },
			{ "Commons.PartySelector.pageToggleObject", new Part { set = new[] { "UIToggle.group=41" } } },
			// The party expansion's views (#1 the confirm's, #2 the success's) hold their figures.
			{ "PartyExpandLimit.successResultView.baseObject", new Part { hidden = true } },
			{ "PartyExpandLimit.confirmView.confirmDesc", new Part { parent = "baseObject#1" } }, { "PartyExpandLimit.confirmView.beforeStone", new Part { parent = "baseObject#1" } },
			{ "PartyExpandLimit.confirmView.afterStone", new Part { parent = "baseObject#1" } },
			{ "PartyExpandLimit.successResultView.successResultDesc", new Part { parent = "baseObject#2" } }, { "PartyExpandLimit.successResultView.beforeLimit", new Part { parent = "baseObject#2" } },
			{ "PartyExpandLimit.successResultView.afterLimit", new Part { parent = "baseObject#2" } }, { "PartyExpandLimit.successResultView.enableExpand", new Part { parent = "baseObject#2" } },
			{ "PartyExpandLimit.successResultView.disableExpand", new Part { parent = "baseObject#2" } },
			{ "Quest.uiMask", new Part { hidden = true } }, { "Quest.chapterTitle", new Part { hidden = true } },
			{ "Quest.eventQuestEventNowLabel", new Part { parent = "eventQuestEventNow" } }, { "Quest.specialQuestEventNowLabel", new Part { parent = "specialQuestEventNow" } },
			{ "QuestArea.popupLayer", new Part { hidden = true } }, { "QuestArea.detailMask", new Part { hidden = true } },
			{ "QuestAreaDetailSwitch.hideDetailSprite", new Part { hidden = true } },
			{ "QuestAreaDetailSwitch.showDetailLabel", new Part { parent = "showDetailSprite" } }, { "QuestAreaDetailSwitch.hideDetailLabel", new Part { parent = "hideDetailSprite" } },
			{ "QuestPlay.autoButton", new Part { hidden = true } }, { "QuestPlay.autoButtonLabel", new Part { parent = "autoButton" } },
			{ "QuestPlay.autoModeMask", new Part { hidden = true } }, { "QuestPlay._screenMask", new Part { hidden = true } },
			{ "QuestPlay._bossFlash", new Part { hidden = true, on = new[] { "onFinished=OnEndBossFlash" } } },
			{ "QuestContinue.beforeItem", new Part { parent = "itemContinueConfirmView" } }, { "QuestContinue.afterItem", new Part { parent = "itemContinueConfirmView" } },
			{ "QuestContinue.beforeCoin", new Part { parent = "coinContinueConfirmView" } }, { "QuestContinue.afterCoin", new Part { parent = "coinContinueConfirmView" } },
			{ "Story.skipConfirm", new Part { hidden = true } },
			// (end of parties, quests and play: hidden parts)
			// Composition, gacha, shops and events: popups, masks and views that the code shows from a button or an answer
			{ "Composition.evoCheckPopup", new Part { hidden = true } }, { "ChangeRarity.messagePop", new Part { hidden = true } },
			{ "SkillBookDetail.rewardPopup", new Part { hidden = true } },
			{ "Gacha.actionView", new Part { hidden = true } }, { "Gacha.rateView", new Part { hidden = true } }, { "Gacha.stampView", new Part { hidden = true } },
			{ "GachaStamp.resetPopup", new Part { hidden = true } },
			{ "Gacha.errorMsg", new Part { parent = "errorPopup" } }, { "Gacha.selectErrorPopuplabel", new Part { parent = "selectErrorPopup" } },
			{ "GachaListItem.gachaInfoBoard", new Part { hidden = true } },
			{ "GachaListItem.tickets.num", new Part { parent = "container#1" } }, { "GachaListItem.tickets.currency", new Part { parent = "container#1" } },
			{ "GachaListItem.souls.num", new Part { parent = "container#2" } }, { "GachaListItem.souls.currency", new Part { parent = "container#2" } },
			{ "GachaStampPopup.resetConfirmView.titleText", new Part { parent = "obj#1" } }, { "GachaStampPopup.resetConfirmView.meinText", new Part { parent = "obj#1" } },
			{ "GachaStampPopup.resetConfirmView.cautionText", new Part { parent = "obj#1" } },
			{ "GachaStampPopup.resetResultView.titleText", new Part { parent = "obj#2" } }, { "GachaStampPopup.resetResultView.meinText", new Part { parent = "obj#2" } },
			{ "GachaStampPopup.resetResultView.cautionText", new Part { parent = "obj#2" } },
			// The gacha detail's parts sit in the view of their mode.
			{ "GachaDetail.selectedIcon", new Part { parent = "selectView", hidden = true } }, { "GachaDetail.selectHeaderLabel", new Part { parent = "selectView" } },
			{ "GachaDetail.selectScrollView", new Part { parent = "selectView" } }, { "GachaDetail.cautionText", new Part { parent = "selectView" } },
			{ "GachaDetail.scrollView", new Part { parent = "contentsView" } },
			{ "GachaDetail.ratingView.scrollView", new Part { parent = "baseObject" } }, { "GachaDetail.ratingView.scrollContent", new Part { parent = "baseObject/scrollView" } },
			{ "GachaDetail.ratingView.btnTable", new Part { parent = "baseObject" } },
			{ "Shop.premiumLoginBonusDescPopup", new Part { hidden = true } }, { "Shop.premiumLoginBonusTexture", new Part { parent = "premiumLoginBonusDescPopup" } },
			{ "ShopBase.confirmSetPopup", new Part { hidden = true } }, { "ShopBase.confirmBG", new Part { parent = "popupBase" } },
			{ "ShopDarkness.confirmSetPopup", new Part { hidden = true } }, { "ShopDarkness.confirmBG", new Part { parent = "popupBase" } },
			{ "ShopCharge.ageConfigPopup", new Part { hidden = true } }, { "ShopCharge.resultPopup", new Part { hidden = true } },
			{ "ShopCharge.maskDuringPurchasing", new Part { hidden = true } }, { "ShopCharge.maintePopup", new Part { hidden = true } },
			// The age confirm shows while the age choice hides: it stands beside it.
			{ "ShopCharge.ageConfigPopup.ageConfirmPopup", new Part { parent = "/", hidden = true } },
			{ "ShopEvent.popupBase", new Part { hidden = true } }, { "ShopEvent.confirmSetPopup", new Part { hidden = true } }, { "ShopEvent.resultPopup", new Part { hidden = true } },
			{ "MysteryBag.confirmPopup", new Part { hidden = true } }, { "MysteryBag.resultPopup", new Part { hidden = true } },
			{ "MysteryBag.confirmLabel", new Part { parent = "confirmPopup" } }, { "MysteryBag.confirmBeforeCoin", new Part { parent = "confirmPopup" } },
			{ "MysteryBag.confirmAfterCoin", new Part { parent = "confirmPopup" } }, { "MysteryBag.confirmPurchaseButton", new Part { parent = "confirmPopup" } },
			{ "MysteryBag.resultLabel", new Part { parent = "resultPopup" } }, { "MysteryBag.resultNoticeLabel", new Part { parent = "resultPopup" } },
			{ "MysteryBag.resultItemIcon", new Part { parent = "resultPopup" } }, { "MysteryBagContainer.maskSprite", new Part { parent = "maskPanel" } },
			{ "EventGacha.detailPopup", new Part { hidden = true } }, { "EventGacha.confirmPopup", new Part { hidden = true } },
			{ "EventGacha.resultPopup", new Part { hidden = true } }, { "EventGachaDetail.confirmPopup", new Part { hidden = true } },
			// The treasure's receive confirm: its list (main) and its prizes (prizePop), each shown by the code.
			{ "TreasureDrawReceiveConfirm.main", new Part { hidden = true } }, { "TreasureDrawReceiveConfirm.prizePop", new Part { hidden = true } },
			{ "TreasureDrawReceiveConfirm.scrollView", new Part { parent = "main" } }, { "TreasureDrawReceiveConfirm.prizeTable", new Part { parent = "main/scrollView" } },
			{ "TreasureDrawReceiveConfirm.labelTable", new Part { parent = "main" } }, { "TreasureDrawReceiveConfirm.totalLabel", new Part { parent = "main/labelTable" } },
			{ "TreasureDrawReceiveConfirm.unitLabel", new Part { parent = "main/labelTable" } }, { "TreasureDrawReceiveConfirm.receiveBtn", new Part { parent = "main" } },
			{ "TreasureDrawReceiveConfirm.prizeScrollView", new Part { parent = "prizePop" } }, { "TreasureDrawReceiveConfirm.prizeLabel", new Part { parent = "prizePop/prizeScrollView" } },
			{ "DranonexTop.selectPopup", new Part { hidden = true } }, { "DranonexTop.descPopup", new Part { hidden = true } }, { "DranonexTop.detailPopup", new Part { hidden = true } },
			{ "DranonexTop.conditionPopup", new Part { hidden = true } }, { "DranonexTop.confirmPopup", new Part { hidden = true } }, { "DranonexTop.missionPopup", new Part { hidden = true } },
			{ "DranonexTop.presentPopup", new Part { hidden = true } }, { "DranonexTop.profilePopup", new Part { hidden = true } }, { "DranonexTop.openingMask", new Part { hidden = true } },
			{ "ShareEvent.hintPanel", new Part { hidden = true } },
			{ "LoginBonus.eventTitle", new Part { hidden = true } }, { "LoginBonus.longspanNormalTitle", new Part { hidden = true } },
			// (end of composition, gacha, shops and events: hidden parts)
			// Friends, guilds and versus: popups, masks and panels hidden until their code shows them; labels that the code
			// fills while it hides their panel sit in that panel; the opening animations' ends that the code waits for are wired
			{ "Colosseum.openingAnim", new Part { on = new[] { "onFinished=OnFinishedOpening" } } },
			{ "Colosseum.bonusInfoBtn", new Part { hidden = true } }, { "Colosseum.treasureDrawBanner", new Part { hidden = true } },
			{ "Colosseum.specInfo.floorBase", new Part { parent = "specialPanel" } }, { "Colosseum.specInfo.classSprite", new Part { parent = "specialPanel" } },
			{ "Colosseum.specInfo.groupLabel", new Part { parent = "specialPanel" } }, { "Colosseum.specInfo.towerSprite", new Part { parent = "specialPanel" } },
			{ "Colosseum.specInfo.rankLabel", new Part { parent = "specialPanel" } }, { "Colosseum.specInfo.pointLabel", new Part { parent = "specialPanel" } },
			{ "Colosseum.specInfo.totalPointLabel", new Part { parent = "specialPanel" } }, { "Colosseum.specInfo.winsLabel", new Part { parent = "specialPanel" } },
			{ "Colosseum.specInfo.wstreakLabel", new Part { parent = "specialPanel" } },
			{ "Colosseum.shinouInfo.roundLabel", new Part { parent = "shinouPanel" } }, { "Colosseum.shinouInfo.termLabel", new Part { parent = "shinouPanel" } },
			{ "Colosseum.shinouInfo.winsLabel", new Part { parent = "shinouPanel" } }, { "Colosseum.shinouInfo.rateLabel", new Part { parent = "shinouPanel" } },
			{ "Colosseum.shinouInfo.rankLabel", new Part { parent = "shinouPanel" } }, { "Colosseum.shinouInfo.pointLabel", new Part { parent = "shinouPanel" } },
			{ "Colosseum.shinouInfo.classTexture", new Part { parent = "shinouPanel" } }, { "Colosseum.shinouInfo.ticketInfo", new Part { parent = "shinouPanel" } },
			{ "Colosseum.shinouInfo.top.icon", new Part { parent = "shinouPanel" } }, { "Colosseum.shinouInfo.top.pointLabel", new Part { parent = "shinouPanel" } },
			{ "Colosseum.shinouInfo.top.nameLabel", new Part { parent = "shinouPanel" } }, { "Colosseum.shinouInfo.top.rankLabel", new Part { parent = "shinouPanel" } },
			{ "Colosseum.shinouInfo.top.guildnameLabel", new Part { parent = "shinouPanel" } }, { "Colosseum.shinouInfo.top.challengeButton", new Part { parent = "shinouPanel" } },
			{ "Colosseum.shinouInfo.top.buttonLabel", new Part { parent = "shinouPanel" } }, { "Colosseum.shinouInfo.top.countLabel", new Part { parent = "shinouPanel" } },
			{ "Colosseum.shinouInfo.top.historyButton", new Part { parent = "shinouPanel" } },
			{ "ColosseumEntrySelect.confirmPopup", new Part { hidden = true } },
			{ "ColosseumEntrySelect.enemyInfo", new Part { parent = "confirm" } }, { "ColosseumEntrySelect.ticketNum", new Part { parent = "confirm" } },
			{ "ColosseumEntrySelect.partySelector", new Part { parent = "confirm" } }, { "ColosseumEntrySelect.skillPanel", new Part { parent = "confirm" } },
			{ "ColosseumResult.confirmPopup", new Part { hidden = true } }, { "ColosseumResult.eventPopup", new Part { hidden = true } },
			{ "ColosseumResultMainView.bonusPopup", new Part { hidden = true } }, { "ColosseumResultMainView.rankupEffect", new Part { hidden = true } },
			{ "ColosseumResultMainView.shinouStart", new Part { hidden = true } },
			{ "Guild.GuildEntry.openingAnim", new Part { on = new[] { "onFinished=OnFinishedOpening" } } },
			{ "Commons.ChatRoomPopupPrefab.fixedPhraseView", new Part { hidden = true } }, { "Commons.ChatRoomPopupPrefab.stampListView.baseObject", new Part { hidden = true } },
			{ "Commons.ChatRoomPopupPrefab.stampListView.bgSprite", new Part { parent = "baseObject" } },
			{ "Commons.ChatRoomPopupPrefab.stampListView.scrollView", new Part { parent = "baseObject" } },
			{ "FreeBattle.FreeBattleGuild.selectMemberPopup", new Part { hidden = true } }, { "FreeBattle.FreeBattleGuild.selectPartyPopup", new Part { hidden = true } },
			{ "FreeBattle.FreeBattleGuild.errorPopup", new Part { hidden = true } },
			{ "GuildBattle.GuildBattle.maskPanel", new Part { hidden = true } }, { "GuildBattle.GuildBattle.chainPopup", new Part { hidden = true } },
			{ "GuildBattle.GuildBattle.miraclePopup", new Part { hidden = true } }, { "GuildBattle.GuildBattle.memberPopup", new Part { hidden = true } },
			{ "GuildBattle.GuildBattle.deailPopup", new Part { hidden = true } }, { "GuildBattle.GuildBattle.itemPopup", new Part { hidden = true } },
			{ "LinkField.LinkFieldMainView.battleConfirmView", new Part { hidden = true } }, { "LinkField.LinkFieldMainView.battleResultView", new Part { hidden = true } },
			{ "RateBattle.RateBattleHome.errorPopup", new Part { hidden = true } }, { "RateBattle.RateBattleHome.resultPopup", new Part { hidden = true } },
			{ "RateBattle.RateBattleHome.topUserPopup", new Part { hidden = true } }, { "RateBattle.RateBattleHome.rewardPopup", new Part { hidden = true } },
			{ "RateBattle.RateBattleHome.recordPopup", new Part { hidden = true } },
			{ "Tournament.TournamentPanel.errorPopup", new Part { hidden = true } },
			{ "Tournament.TournamentEntry.confirmPopup", new Part { hidden = true } }, { "Tournament.TournamentEntry.pastTitlePopup", new Part { hidden = true } },
			{ "Tournament.TournamentEntry.areaSelect", new Part { hidden = true } }, { "Tournament.TournamentEntry.helpPopup", new Part { hidden = true } },
			{ "Tournament.TournamentEntry.entryRejectPopup.popupBase", new Part { hidden = true } },
			{ "Tournament.TournamentEntry.entryRejectPopup.areaNameLabel", new Part { parent = "popupBase" } },
			{ "Tournament.TournamentEntry.entryRejectPopup.enrtyQualificationLabel", new Part { parent = "popupBase" } },
			{ "Tournament.TournamentHome.battlePopup", new Part { hidden = true } }, { "Tournament.TournamentHome.schedulePopup", new Part { hidden = true } },
			{ "Tournament.TournamentHome.rewardPopup", new Part { hidden = true } }, { "Tournament.TournamentHome.helpPopup", new Part { hidden = true } },
			{ "Tournament.TournamentHome.pastTitlePopup", new Part { hidden = true } }, { "Tournament.TournamentHome.rankingPopup", new Part { hidden = true } },
			{ "Tournament.TournamentHome.pastRankingPopup", new Part { hidden = true } }, { "Tournament.TournamentBattle.eventPopup", new Part { hidden = true } },
			{ "Tournament.BattleResult.pointInfo.winLabel", new Part { parent = "winPanel" } }, { "Tournament.BattleResult.pointInfo.winPt", new Part { parent = "winPanel" } },
			{ "Tournament.BattleResult.expInfo.gran", new Part { parent = "expPanel" } }, { "Tournament.BattleResult.expInfo.nextExp", new Part { parent = "expPanel" } },
			{ "Tournament.BattleResult.expInfo.rank", new Part { parent = "expPanel" } }, { "Tournament.BattleResult.expInfo.exp", new Part { parent = "expPanel" } },
			{ "Tournament.BattleResult.expInfo.getExp", new Part { parent = "expPanel" } },
			{ "MultiBattle.MultiBattleHome.levelUpPopup", new Part { hidden = true } },
			{ "MultiBattle.MultiBattleHome.prevLevel", new Part { parent = "levelUpPopup" } }, { "MultiBattle.MultiBattleHome.nextLevel", new Part { parent = "levelUpPopup" } },
			{ "PopupFavoriteBattle.DeleteConfirm", new Part { hidden = true } }, { "PopupFavoriteBattle.Deletebattle", new Part { parent = "DeleteConfirm" } },
			// (end of friends, guilds and versus: hidden parts)
			// The quest area's detail slide (an Animation it plays) unlocks its switch when it ends; the tournament
			// home's unused battle result and the party screen's mask start hidden; the present box opens on its box tab, one tab on at a time
			{ "QuestArea.detailAnim", new Part { set = new[] { "Animation.enabled=true" }, on = new[] { "onFinished=OnFinishDetailAnimation" } } },
			{ "Tournament.TournamentHome.battleResult", new Part { hidden = true } }, { "Tournament.TournamentBattle.maskPanel", new Part { hidden = true } },
			{ "PresentBox.Present.boxViewTab", new Part { set = new[] { "group=46", "startsActive=true" } } },
			{ "PresentBox.Present.historyViewTab", new Part { set = new[] { "group=46" } } },
			// (end of the quest area's slide, the tournament's result, the party's mask and the present box's tabs)
			// The arena result's rank bar and money count end into the rank-up; its party's slots under charaPanel
			// The money count's and the rank bar's ends step the rank (ColosseumResultMainView.cs:1119, :1161), then the rank-up (:1193).
			{ "ColosseumResultMainView.rewardInfo.money", new Part { set = new[] { "enabled=false" }, on = new[] { "onFinished=OnMoneyProgressFinished" } } },
			{ "ColosseumResultMainView.rewardInfo.slider", new Part { set = new[] { "enabled=false" }, on = new[] { "onFinished=OnRnakExpProgressFinished" } } },
			// One slot a party place (:551-568); a slot's bar and labels sit in its information, which SHINOU mode hides (:705);
			// each bar's end hands its slot to OnExpProgressFinished (:1398).
			{ "ColosseumResultMainView.expItems", new Part { count = 5, parent = "charaPanel" } },
			{ "ColosseumExpItem.getExpLabel", new Part { parent = "infomation" } }, { "ColosseumExpItem.expLabel", new Part { parent = "infomation" } },
			{ "ColosseumExpItem.levelLabel", new Part { parent = "infomation" } },
			{ "ColosseumResultMainView.expItems#1.slider", new Part { parent = "charaPanel/expItems#1/infomation", set = new[] { "enabled=false" }, on = new[] { "onFinished=OnExpProgressFinished charaPanel/expItems#1" } } },
			{ "ColosseumResultMainView.expItems#2.slider", new Part { parent = "charaPanel/expItems#2/infomation", set = new[] { "enabled=false" }, on = new[] { "onFinished=OnExpProgressFinished charaPanel/expItems#2" } } },
			{ "ColosseumResultMainView.expItems#3.slider", new Part { parent = "charaPanel/expItems#3/infomation", set = new[] { "enabled=false" }, on = new[] { "onFinished=OnExpProgressFinished charaPanel/expItems#3" } } },
			{ "ColosseumResultMainView.expItems#4.slider", new Part { parent = "charaPanel/expItems#4/infomation", set = new[] { "enabled=false" }, on = new[] { "onFinished=OnExpProgressFinished charaPanel/expItems#4" } } },
			{ "ColosseumResultMainView.expItems#5.slider", new Part { parent = "charaPanel/expItems#5/infomation", set = new[] { "enabled=false" }, on = new[] { "onFinished=OnExpProgressFinished charaPanel/expItems#5" } } },
			// (end of the arena result's rank bar, money count and party slots)
			// The profile's guild confirm, and its result dialog, show only from its guild button (CharacterProfile.cs:559,
			// PopupGuildConfirm.cs:94, :225); its buttons' and bookmark's labels sit under them (PopupGuildConfirm.cs:50-77); its OK button is
			// named as the profile's callback compares it, to read the profile again after an action (CharacterProfile.cs:564, PopupGuildConfirm.cs:393)
			{ "CharacterProfile.guildConfirmPopup", new Part { hidden = true } }, { "PopupGuildConfirm.msgDialog", new Part { hidden = true } },
			{ "PopupGuildConfirm.btnOk", new Part { names = new[] { "OkBtn" }, children = new[] { "label=UILabel" } } }, { "PopupGuildConfirm.btnCancel", new Part { children = new[] { "label=UILabel" } } },
			{ "PopupGuildConfirm.spriteBookmark", new Part { children = new[] { "label=UILabel" } } },
			// (end of the profile's guild confirm)
			// The gacha's page toggle and draw effect are prefab assets the code copies (Gacha.cs:311, :853)
			{ "Gacha.pageToggleObject", new Part { set = new[] { "UIToggle.group=42" }, asset = true } },
			{ "Gacha.gachaEffectObject", new Part { asset = true } },
			// (end of the gacha's page toggle and draw effect)
			// Held the same way in every scene: a first guide shows from its scene's start; a long tap's mask covers it only while
			// the code disables it; a badge's count sits on its badge.
			{ "TutorialGuide", new Part { hidden = true } }, { "Commons.LongTap.mask", new Part { hidden = true } },
			{ "NoticeNumPrefab._label", new Part { parent = "_sprite" } },
			// Views the code shows when needed; the debug battle (no direction) plays no opening or ending
			{ "BattleMock.battleLoader.opening", new Part { none = true } }, { "BattleMock.battleLoader.ending", new Part { none = true } },
			{ "Alert.invalidDataVersionView", new Part { hidden = true } }, { "Alert.dataLoadErrorView", new Part { hidden = true } },
			{ "Alert.busyView", new Part { hidden = true } }, { "Alert.cancelView", new Part { hidden = true } },
			{ "Alert.confirmView", new Part { hidden = true } },
		};

		/// <summary>The MonoBehaviour class the scene's file holds: the one of the table above, else the class named after the
		/// scene: global namespace first, then namespace X, then any namespace.</summary>
		public static Type SceneClass(string name)
		{
			string script;
			if (sceneScripts.TryGetValue(name, out script)) return GameType(script);
			var candidates = GameTypes.Where(t => t.Name == name && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && !t.IsNested).ToList();
			return candidates.FirstOrDefault(t => string.IsNullOrEmpty(t.Namespace))
				?? candidates.FirstOrDefault(t => t.Namespace == name)
				?? candidates.FirstOrDefault();
		}

		class Pending
		{
			public object target;
			public GameObject host;
			public int depth;
			public Type[] path;
			/// <summary>The keys that name this object in the table: its classes, and field chains from the objects above it,
			/// each with the object of its first class.</summary>
			public List<(string key, GameObject host, object owner)> keys;
			/// <summary>An entry of a list of serializable objects: its number, for the names and values of its fields' parts.</summary>
			public int index;
		}

		/// <summary>Builds scene NAME (inactive); the engine activates it.</summary>
		public static GameObject Build(string name)
		{
			var root = new GameObject(name);
			root.SetActive(false);
			// Every NGUI scene's widgets sit under a UI root.
			root.AddComponent<UIRoot>();
			var sceneRootType = GameType("SceneRoot");
			var onRoot = new List<Type>();
			if (sceneRootType != null)
			{
				var sr = root.AddComponent(sceneRootType);
				var idType = GameType("SceneId");
				var idField = sceneRootType.GetField("_sceneId", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (idType != null && idType.IsEnum && idField != null && Enum.GetNames(idType).Contains(name))
					idField.SetValue(sr, Enum.Parse(idType, name));
				onRoot.Add(sceneRootType);
			}
			var sceneType = SceneClass(name);
			if (sceneType != null && sceneType != sceneRootType)
			{
				root.AddComponent(sceneType);
				onRoot.Add(sceneType);
				// The scene's class may derive from another of the game's: fields of that type refer to it too.
				for (var b = sceneType.BaseType; b != null && b.Assembly == GameAssembly; b = b.BaseType) onRoot.Add(b);
			}
			if (sceneType == null) Debug.LogWarning("Scene " + name + ": no MonoBehaviour class of that name");
			Fill(root.GetComponents(typeof(MonoBehaviour)), onRoot.ToArray());
			return root;
		}

		/// <summary>Fills a component made outside a scene (e.g. a singleton standing for a prefab) the same way.</summary>
		public static void Fill(Component c)
		{
			if (c != null) Fill(new[] { c }, new[] { c.GetType() });
		}

		static void Fill(IEnumerable<Component> components, Type[] path)
		{
			var queue = new Queue<Pending>();
			foreach (var c in components) queue.Enqueue(new Pending { target = c, host = c.gameObject, depth = 0, path = path, keys = Keys(c, c.gameObject, null, null) });
			int made = 0;
			var outer = held;
			var outerLater = later;
			held = new List<GameObject>();
			later = new List<Action>();
			try
			{
				while (queue.Count > 0) FillFields(queue.Dequeue(), queue, ref made);
				// Moves and links once every object is there, before any Awake.
				foreach (var a in later) a();
			}
			finally
			{
				later = outerLater;
				// Children made for component fields wait inactive until every field is filled, as a scene file's objects
				// are whole before their Awake; deepest first, so each Awake runs once its parent is activated.
				var mine = held;
				held = outer;
				for (int i = mine.Count - 1; i >= 0; i--) if (mine[i] != null) mine[i].SetActive(true);
			}
		}

		static List<GameObject> held;
		static List<Action> later;

		/// <summary>The keys naming an object of type t: its classes' names, and the chains of fields that lead to it.</summary>
		static List<(string, GameObject, object)> Keys(object o, GameObject host, List<(string key, GameObject host, object owner)> above, string field, int entry = -1)
		{
			var keys = new List<(string, GameObject, object)>();
			if (above != null) foreach (var k in above) keys.Add((k.key + "." + field, k.host, k.owner));
			if (above != null && entry >= 0) foreach (var k in above) keys.Add((k.key + "." + field + "#" + (entry + 1), k.host, k.owner));
			for (var t = o.GetType(); t != null && t.Assembly == GameAssembly; t = t.BaseType)
			{
				keys.Add((t.Name, host, o));
				if (t.FullName != t.Name) keys.Add((t.FullName, host, o));
			}
			return keys;
		}

		/// <summary>The table's part for field f of the pending object (the longest key), with the object of its first class.</summary>
		static Part PartOf(Pending p, string field, out GameObject keyHost, out object keyOwner)
		{
			Part best = null;
			int len = 0;
			keyHost = null;
			keyOwner = null;
			foreach (var k in p.keys)
			{
				var key = k.key + "." + field;
				if (key.Length > len && parts.TryGetValue(key, out var part)) { best = part; len = key.Length; keyHost = k.host; keyOwner = k.owner; }
			}
			return best;
		}

		/// <summary>Fills the serialized fields, declared by the game's types, of one component or serializable object.</summary>
		static void FillFields(Pending p, Queue<Pending> queue, ref int made)
		{
			Part holder = null;
			int len = 0;
			if (p.target is Component) foreach (var k in p.keys) if (k.key.Length > len && parts.TryGetValue(k.key, out var hp) && hp.children != null) { holder = hp; len = k.key.Length; }
			if (holder != null)
				foreach (var c in holder.children)
				{
					var name = c.Substring(0, c.IndexOf('='));
					MakeObject(TypeNamed(c.Substring(name.Length + 1)), name, name, p, queue, ref made, PartOf(p, name, out var keyHost, out var keyOwner), 0, keyHost, keyOwner);
				}
			for (var t = p.target.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				bool own = t.Assembly == GameAssembly;
				foreach (var f in t.GetFields(InstanceFields))
				{
					// A stand-in's (NGUI's) fields: only those the table names.
					if (!own && PartOf(p, f.Name, out _, out _) == null) continue;
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					try
					{
						var part = PartOf(p, f.Name, out var keyHost, out var keyOwner);
						var cur = f.GetValue(p.target);
						if (cur == null)
						{
							var v = MakeValue(f, p, queue, ref made, part, keyHost, keyOwner);
							if (v != null) f.SetValue(p.target, v);
						}
						// A list that its class makes empty still gets the scene's entries.
						else if (cur is IList l && l.Count == 0 && Entries(part) > 0)
						{
							var v = MakeValue(f, p, queue, ref made, part, keyHost, keyOwner);
							if (cur is Array) f.SetValue(p.target, v);
							else foreach (var e in (IList)v) l.Add(e);
						}
						// A serializable object that its class makes itself holds the scene's values too.
						else if (IsSerializable(cur.GetType()) && cur.GetType().Assembly == GameAssembly && !p.path.Contains(cur.GetType()) && p.depth < MaxDepth)
							queue.Enqueue(new Pending { target = cur, host = p.host, depth = p.depth, path = p.path.Append(cur.GetType()).ToArray(), keys = Keys(cur, p.host, p.keys, f.Name) });
					}
					catch (Exception e)
					{
						Debug.LogWarning("Scene builder: " + t.Name + "." + f.Name + ": " + (e.InnerException ?? e).Message);
					}
				}
			}
		}

		static int Entries(Part part) { return part == null ? 0 : part.names != null ? part.names.Length : part.count; }

		static bool IsSerializable(Type ft)
		{
			return ft.IsClass && ft != typeof(object) && !ft.IsAbstract && !typeof(Delegate).IsAssignableFrom(ft) && !typeof(UnityEngine.Object).IsAssignableFrom(ft)
				&& ft.IsDefined(typeof(SerializableAttribute), false);
		}

		static object MakeValue(FieldInfo f, Pending p, Queue<Pending> queue, ref int made, Part part, GameObject keyHost, object keyOwner)
		{
			var ft = f.FieldType;
			if (ft == typeof(string)) return "";
			if (part != null && part.none) return null;
			var et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
			if (et != null)
			{
				if (ft.IsArray && ft.GetArrayRank() != 1) return null;
				var items = new List<object>();
				if (et == typeof(GameObject) || typeof(Component).IsAssignableFrom(et))
					for (int i = 0; i < Entries(part); i++)
						items.Add(MakeObject(et, part.names != null ? part.names[i] : f.Name, f.Name, p, queue, ref made, part, i, keyHost, keyOwner));
				else if (typeof(UnityEngine.Object).IsAssignableFrom(et) && part != null && part.names != null)
					foreach (var n in part.names) items.Add(Resources.Load(n, et));
				// Entries of serializable objects (a row's parts), filled in turn; entry i's fields take their parts' i-th names and values.
				else if (IsSerializable(et) && p.depth < MaxDepth && et.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
					for (int i = 0; i < Entries(part); i++)
					{
						var o = Activator.CreateInstance(et, true);
						Set(null, o, part, i);
						queue.Enqueue(new Pending { target = o, host = p.host, depth = p.depth, path = p.path.Append(et).ToArray(), keys = Keys(o, p.host, p.keys, f.Name, i), index = i });
						items.Add(o);
					}
				if (ft.IsArray)
				{
					var a = Array.CreateInstance(et, items.Count);
					for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
					return a;
				}
				var list = (IList)Activator.CreateInstance(ft);
				foreach (var o in items) list.Add(o);
				return list;
			}
			if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
			{
				if (part != null && part.link != null)
				{
					var owner = p.target;
					later.Add(() =>
					{
						var go = Resolve(part.link, keyHost);
						if (go == null) { Debug.LogWarning("Scene builder: " + f.Name + ": no object " + part.link); return; }
						f.SetValue(owner, ft == typeof(GameObject) ? (object)go : ft.IsAssignableFrom(typeof(Transform)) ? go.transform : go.GetComponent(ft) ?? go.AddComponent(ft));
					});
					return null;
				}
				if (ft != typeof(GameObject) && p.path.Contains(ft)) return FindUp(p.host, ft, p.target);
				// A component that the object holds itself (set there by the table, e.g. a button's own toggle) is the one.
				var own = p.target is Component self && self.gameObject == p.host ? p.host.GetComponents(typeof(Component)).FirstOrDefault(c => ft.IsInstanceOfType(c) && c != self && !(c is Transform)) : null;
				if (own != null) return own;
				return MakeObject(ft, part != null && part.names != null ? part.names[p.index] : f.Name, f.Name, p, queue, ref made, part, p.index, keyHost, keyOwner);
			}
			if (IsSerializable(ft) && !p.path.Contains(ft) && p.depth < MaxDepth
				&& ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				var o = Activator.CreateInstance(ft, true);
				queue.Enqueue(new Pending { target = o, host = p.host, depth = p.depth, path = p.path.Append(ft).ToArray(), keys = Keys(o, p.host, p.keys, f.Name) });
				return o;
			}
			return null;
		}

		/// <summary>One object of a field (or one entry of a list field): a child of the holder named NAME, or a prefab asset
		/// when the field is named so (or its part marks it), with its component, filled in turn.</summary>
		static object MakeObject(Type ft, string name, string field, Pending p, Queue<Pending> queue, ref int made, Part part, int index, GameObject keyHost, object keyOwner)
		{
			if (p.depth >= MaxDepth || made >= MaxObjects) return null;
			// "A|B|...": entry i holds class i (the game's, or a stand-in's).
			var types = part != null && part.type != null ? part.type.Split('|') : null;
			var tn = types != null ? types[Math.Min(index, types.Length - 1)] : null;
			var ct = tn != null ? TypeNamed(tn) ?? ft : ft;
			// A prefab's tween is one of NGUI's concrete tweens: an alpha tween stands for the abstract UITweener.
			if (ct == typeof(UITweener)) ct = typeof(TweenAlpha);
			if (ct.IsAbstract && ct.Assembly == GameAssembly)
			{
				// The one concrete class of the game's that the field can hold.
				var subs = GameTypes.Where(x => ct.IsAssignableFrom(x) && !x.IsAbstract && !x.ContainsGenericParameters).Take(2).ToList();
				if (subs.Count == 1) ct = subs[0];
			}
			if (ct.IsAbstract || ct.IsInterface || ct.ContainsGenericParameters) return null;
			if (ct == typeof(MonoBehaviour) || ct == typeof(Behaviour)) return null;
			// A field named like a prefab (or so marked) refers to a prefab asset (outside the scene, never awoken); others to a child.
			bool asset = part != null && part.asset || field.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
			var child = asset ? EngineHost.CreatePrefab(name) : new GameObject(name);
			if (!asset) child.transform.SetParent(p.host.transform, false);
			child.autoAddComponents = true;
			made++;
			bool hidden = part != null && part.hidden || parts.TryGetValue(ct.FullName, out var byClass) && byClass.hidden;
			if (part != null && part.parent != null && !asset)
				later.Add(() =>
				{
					var to = Resolve(part.parent, keyHost);
					if (to != null) child.transform.SetParent(to.transform, false);
					else Debug.LogWarning("Scene builder: " + field + ": no object " + part.parent);
				});
			// A GameObject field with a type holds a prefab of that component (filled as a component field's).
			if (ft == typeof(GameObject) && ct == ft || ct.IsAssignableFrom(typeof(Transform)))
			{
				if (hidden) child.SetActive(false);
				Set(child, null, part, index);
				Wire(child, null, part, keyHost, keyOwner);
				return ft == typeof(GameObject) ? (object)child : child.transform;
			}
			if (!asset)
			{
				child.SetActive(false);
				if (!hidden && held != null) held.Add(child);
			}
			var comp = child.AddComponent(ct);
			if (comp == null) return null;
			// A prefab's Animation holds its clip (scripts play anim.clip.name).
			if (comp is Animation anim && anim.clip == null) anim.clip = new AnimationClip { name = field };
			Set(child, comp, part, index);
			Wire(child, comp, part, keyHost, keyOwner);
			queue.Enqueue(new Pending { target = comp, host = child, depth = p.depth + 1, path = p.path.Append(ft).ToArray(), keys = Keys(comp, child, p.keys, field, index) });
			return ft == typeof(GameObject) ? (object)child : comp;
		}

		/// <summary>The part's values on the object (entry index): "member=v" on its component, "Class.member=v" on its
		/// component Class (added if missing).</summary>
		static void Set(GameObject go, object comp, Part part, int index)
		{
			if (part == null || part.set == null) return;
			foreach (var s in part.set)
			{
				int eq = s.IndexOf('=');
				var member = s.Substring(0, eq);
				var values = s.Substring(eq + 1).Split('|');
				if (values.Length > 1 && index >= values.Length) continue;
				var value = values[values.Length == 1 ? 0 : index];
				var target = Target(go, comp, ref member);
				for (var t = target.GetType(); t != null; t = t.BaseType)
				{
					var fi = t.GetField(member, InstanceFields);
					if (fi != null) { fi.SetValue(target, Parse(fi.FieldType, value)); break; }
					var pi = t.GetProperty(member, InstanceFields);
					if (pi != null && pi.CanWrite) { pi.SetValue(target, Parse(pi.PropertyType, value)); break; }
				}
			}
		}

		/// <summary>A class by full or simple name: the game's, else the stand-ins' (NGUI, the engine).</summary>
		static Type TypeNamed(string cn)
		{
			return GameType(cn) ?? GameTypes.FirstOrDefault(x => x.Name == cn) ?? typeof(UIRoot).Assembly.GetTypes().FirstOrDefault(x => x.Name == cn || x.FullName == cn);
		}

		/// <summary>The part's wiring, as the scene file's: "LIST=METHOD" (or "Class.LIST=METHOD" on the object's component
		/// Class) adds to the object's EventDelegate list (a button's onClick, a tween's onFinished, a loader's onLoad) a call of
		/// METHOD of the key's first object, or of the component of its object that has it; an argument is the object at the
		/// path the part names after METHOD, else a component argument is that object's own (a holder the scene keeps beside the handler).</summary>
		static void Wire(GameObject go, object comp, Part part, GameObject keyHost, object keyOwner)
		{
			if (part == null || part.on == null) return;
			const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			foreach (var w in part.on)
			{
				int eq = w.IndexOf('=');
				var args = w.Substring(eq + 1).Split(' ');
				string member = w.Substring(0, eq), method = args[0];
				var target = Target(go, comp, ref member);
				var handler = keyOwner is MonoBehaviour mb && mb.GetType().GetMethod(method, any) != null ? mb
					: (MonoBehaviour)keyHost.GetComponents(typeof(MonoBehaviour)).First(c => c.GetType().GetMethod(method, any) != null);
				var d = new EventDelegate(handler, method);
				for (int i = 0; i < d.parameters.Length; i++)
				{
					var a = d.parameters[i];
					// An argument named by path: that object (or its component of the argument's type), once every object is there.
					if (i + 1 < args.Length) { var path = args[i + 1]; later.Add(() => { var o = Resolve(path, keyHost); a.obj = o == null || a.expectedType == typeof(GameObject) ? (UnityEngine.Object)o : o.GetComponent(a.expectedType); }); }
					else if (typeof(Component).IsAssignableFrom(a.expectedType)) a.obj = keyHost.GetComponent(a.expectedType) ?? keyHost.AddComponent(a.expectedType);
				}
				((List<EventDelegate>)Member(target, member)).Add(d);
			}
		}

		/// <summary>What "member" or "Class.member" of a part names: the object's component (or the object), or its component
		/// Class, added if missing; member is left the plain member name.</summary>
		static object Target(GameObject go, object comp, ref string member)
		{
			int dot = member.LastIndexOf('.');
			if (dot <= 0) return comp ?? go;
			var type = TypeNamed(member.Substring(0, dot));
			member = member.Substring(dot + 1);
			return go.GetComponent(type) ?? go.AddComponent(type);
		}

		static object Member(object o, string member)
		{
			for (var t = o.GetType(); t != null; t = t.BaseType)
			{
				var fi = t.GetField(member, InstanceFields);
				if (fi != null) return fi.GetValue(o);
				var pi = t.GetProperty(member, InstanceFields);
				if (pi != null && pi.CanRead) return pi.GetValue(o);
			}
			return null;
		}

		static object Parse(Type t, string v)
		{
			if (t == typeof(string) || t == typeof(object)) return v;
			if (t.IsEnum) return Enum.Parse(t, v, true);
			if (t == typeof(Vector3)) { var xyz = v.Split(',').Select(n => float.Parse(n, System.Globalization.CultureInfo.InvariantCulture)).ToArray(); return new Vector3(xyz[0], xyz[1], xyz[2]); }
			return Convert.ChangeType(v, Nullable.GetUnderlyingType(t) ?? t, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>The object at PATH: "/" the scene root, "/a/b" from the scene root, "a/b" from the given object; each segment
		/// as in a typed path (PlayerHost.Child: NAME#N the Nth child of that name).</summary>
		static GameObject Resolve(string path, GameObject from)
		{
			var t = from.transform;
			if (path.StartsWith("/")) while (t.parent != null) t = t.parent;
			foreach (var seg in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
				if ((t = PlayerHost.Child(t, seg)) == null) return null;
			return t.gameObject;
		}

		/// <summary>A component of the type on the host or its parents (a reference back up the tree), not the field's owner
		/// itself, without auto-adding.</summary>
		static Component FindUp(GameObject host, Type type, object owner)
		{
			for (var t = host.transform; t != null; t = t.parent)
				foreach (var c in t.gameObject.GetComponents(typeof(Component)))
					if (type.IsInstanceOfType(c) && !ReferenceEquals(c, owner)) return c;
			return null;
		}
	}
}
