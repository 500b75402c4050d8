/*
 * Shows the result of a multi-battle. IsReady queues icons, the navigator voice and the win or
 * lose effect, and reads bonus lists from resultData; OnActive then fills the player and enemy
 * slots and plays the effect and the voice. A touch switches to a second panel, where bonus and
 * total rows are built once per result. The ok button continues to the lobby or home, and the
 * leave button quits the room while staying on this screen. Friend requests and replays start from
 * the slots, and OnInActive releases slot data, rows and asset helpers.
 */
using UnityEngine;
using System.Collections.Generic;
using MultiBattle;

namespace MultiBattle
{
	public class MultiBattleBattleResult : MultiBattlePanel
	{
		[SerializeField] AssetBundleLoader	loader				= null;
		[SerializeField] GameObject			panel1				= null;
		[SerializeField] GameObject			panel2				= null;
		[SerializeField] UILabel			areaNameLabel		= null;
		[SerializeField] UISprite			areaLevelSprite		= null;
		[SerializeField] List<PlayerResult>	players				= new List<PlayerResult>();	//味方
		[SerializeField] List<EnemyResult>	enemies				= new List<EnemyResult>();	//敵
		[SerializeField] UIScrollView		scrollView			= null;
		[SerializeField] UITable			table				= null;
		[SerializeField] GameObject			itemPrefab			= null;
		[SerializeField] GameObject			userItemPrefab		= null;
		[SerializeField] UISlider			slider				= null;

		[SerializeField] UIScrollView		totalScrollView		= null;
		[SerializeField] GameObject			totalItemPrefab		= null;
		[SerializeField] UIGrid				totalGrid			= null;
		[SerializeField] UISlider			totalSlider			= null;

		[SerializeField] SpineUtility		spineEffect			= null;
		[SerializeField] GameObject			maskPanel			= null;

		[SerializeField] Commons.LongTap	leaveRoomButton		= null;
		[SerializeField] GameObject			leaveRoomDesc		= null;

		List<BattleBonus> bonuses = new List<BattleBonus>();
		List<UserBonus> user_bonuses = new List<UserBonus>();
		List<BonusData.Item> totals = new List<BonusData.Item>();

		BonusData.Loaders loaders;
		CharacterIconAsset charaAsset;
		MonsterIconAsset monsterAsset;

		/// <summary>
		/// Makes InitBonusItem build its rows once per result; IsReady resets it.
		/// </summary>
		bool bonusInit;

		public override bool IsFooter() { return false; }
		public override bool IsReady()
		{
			// Always returns false; display waits for the queued assets through OnLoadAsset.
			bonusInit = false;
			panel1.SetActive(true);
			panel2.SetActive(false);
			bonuses.Clear();
			user_bonuses.Clear();
			totals.Clear();

			loader.Clear();
			// The helpers are created on first use against the shared loader and kept until
			// OnInActive drops them.
			if(loaders == null) {
				loaders = new BonusData.Loaders(loader);
			}
			if (charaAsset == null) 
			{
				charaAsset = new CharacterIconAsset(loader);
			}
			if (monsterAsset == null) 
			{
				monsterAsset = new MonsterIconAsset(loader);
			}
			// Each result holds both a user and an npc. The npc favorite goes to the monster or
			// the character icon loader according to isMonster, and a zero id loads nothing.
			foreach(ResultData result in resultData.results)
			{
				//味方のモデルをロード
				if(result.user.favorite.mid != 0) {
					charaAsset.AddLoadMasterId(result.user.favorite.mid);
				}
				//敵のモデルをロード
				if (result.npc.favorite.mid != 0)
				{
					if (result.npc.favorite.isMonster)
					{
						monsterAsset.AddLoadMasterId(result.npc.favorite.mid);
					}
					else
					{
						charaAsset.AddLoadMasterId(result.npc.favorite.mid);
					}
				}
			}
			//ナビ音
			if(resultData.e_voice != 0) {
				// A naviid of 5 with voice 7 gives 5_007; a zero voice queues nothing.
				string voiceFile = string.Format("{0}_{1:000}", resultData.naviid, resultData.e_voice);
				loader.Add("voice/" + voiceFile);
			}

			//ボーナス情報取得
			{
				object data;
				// Bonus data is read from a bonus dictionary with optional bonuses, user_bonuses
				// and totals arrays. A missing key leaves that list empty, and a bonus value that
				// is not a dictionary leaves all three empty.
				if(resultData.data.TryGetValue("bonus", out data))
				{
					var dict = data as IDictionary<string, object>;
					if(dict != null)
					{
						if(dict.TryGetValue("bonuses", out data))
						{
							foreach(var bonus in data as object[])
							{
								bonuses.Add(new BattleBonus(loaders, bonus as IDictionary<string, object>));
							}
						}
						if(dict.TryGetValue("user_bonuses", out data))
						{
							foreach(var bonus in data as object[])
							{
								user_bonuses.Add(new UserBonus(loaders, bonus as IDictionary<string, object>));
							}
						}
						if(dict.TryGetValue("totals", out data))
						{
							foreach(var bonus in data as object[])
							{
								totals.Add(new BonusData.Item(loaders, bonus as IDictionary<string, object>));
							}
						}
					}
				}
			}

			// The effect file queued here must match the one that OnActive opens.
			loader.Add("battle/result/" + (resultData.win ? "win_2" : "lose_2"));
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			loader.Load();
			return false;
		}
		public override void OnLoadAsset()
		{
			OnShowReady();
		}
		public override void OnActive()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

			//戦場情報見出し
			this.areaNameLabel.text = roomStatus.areaName;
			// Unlike in the lobby, the sprite is always resized; level 12 gives multi_imgtxt_12.
			this.areaLevelSprite.spriteName = string.Format("multi_imgtxt_{0:00}", roomStatus.level);
			this.areaLevelSprite.MakePixelPerfect();

			//プレイヤー結果セット
			for(int i = 0 ; i < players.Count ; i ++)
			{
				PlayerResult player = players[i];
				player.myUID = DataManager.instance.playerData.uid;
				// Player slot i and enemy slot i both read result i; slots past the result count
				// are emptied and lose their callbacks.
				if(i < resultData.results.Count)
				{
					player.onPressFriend = OnPressFriend;
					player.asset = charaAsset;
					player.data = resultData.results[i];
				}
				else
				{
					player.onPressFriend = null;
					player.data = null;
				}
			}

			//敵結果セット
			for(int i = 0 ; i < enemies.Count ; i ++)
			{
				EnemyResult enemy = enemies[i];
				if(i < resultData.results.Count)
				{
					enemy.onPressReplay = OnPressReplay;
					enemy.chAsset = charaAsset;
					enemy.mnAsset = monsterAsset;
					enemy.data = resultData.results[i];
				}
				else
				{
					enemy.onPressReplay = null;
					enemy.data = null;
				}
			}

			//リザルトエフェクト
			string file;
			string anim;
			if(resultData.win) {
				file = "battle/result/win_2";
				// A win plays win04_loop and a loss plays lose01_loop, from the skeleton in the
				// file queued in IsReady.
				anim = string.Format("win{0:00}", 4);
			} else {
				file = "battle/result/lose_2";
				anim = string.Format("lose01");
			}
			SpineUtility.SpineAssetDirect asset = new SpineUtility.SpineAssetDirect(file, "skeleton");
			spineEffect.Create(SpineUtility.Load(asset, loader), string.Empty);
			spineEffect.sortingOrder = 1;
			spineEffect.SetAnimation(anim+"_loop");

			//ナビ音
			if(resultData.e_voice != 0) {
				string voiceFile = string.Format("{0}_{1:000}", resultData.naviid, resultData.e_voice);
				AudioClip voice = loader.LoadObject("voice/" + voiceFile, voiceFile) as AudioClip;
				// The voice plays only if the clip loaded, which depends on the name built the
				// same way as in IsReady.
				if(voice != null) {
					MonoSingleton<SoundManager>.instance.PlayMultiVoice(voice);
				}
			}

			// Enabled again on each activation because OnLeaveRoomButton disables it.
			leaveRoomButton.isEnabled = true;
			leaveRoomDesc.SetActive(true);
		}
		void NextFrame()
		{
			maskPanel.SetActive(false);
		}

		public void OnPressFriend(PlayerResult item)
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "friend/appreq/";
			service.request.param.Add("friendid", item.data.user.uid);
			// The reply's status picks the message. A missing status counts as 0, which shows the
			// applied message with the friend's name, and any value outside 0 to 4 shows the
			// generic error.
			service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response) => {
				var param = response.responseObject.param;
				int status = 0;
				object obj;
				if (param.TryGetValue("status", out obj))
				{
					status = int.Parse(obj.ToString ());
				}
				switch (status) {
				case 0:
					Alert.cautionDesc = Localization.Format("FRND_APPLY_FORMAT", item.data.user.uname, System.Environment.NewLine);
					break;
				case 1:
					Alert.cautionDesc = Localization.Get ("FRND_REGISTER_ALREADY");
					break;
				case 2:
					Alert.cautionDesc = Localization.Get ("FRND_MAX_MYSELF");
					break;
				case 3:
					Alert.cautionDesc = Localization.Get ("FRND_MAX_OTHER");
					break;
				case 4:
					Alert.cautionDesc = Localization.Get ("FRND_APPLY_PERIOD");
					break;
				default:
					Alert.cautionDesc = Localization.Get ("FRND_APPLY_ERROR");
					break;
				}
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
			};
			ProtocolManager.Request(service);
		}
		public void OnPressReplay(EnemyResult item)
		{
			// A replay starts only when the enemy's result carries direct battle data.
			if(item.data.direct != null) {
				ExecuteBattle(item.data.direct);
			}
		}
		/// <summary>
		/// Overridden with no body, so nothing runs here when a battle finishes.
		/// </summary>
		public override void OnBattleFinished()
		{
		}
		public void OnPressButton(GameObject go)
		{
			switch(go.name)
			{
				// touch opens the bonus panel and hides chat; return goes back and shows chat
				// again.
				case "touch":
					panel1.SetActive(false);
					panel2.SetActive(true);
					InitBonusItem();
					SetChatUIActive(false);
					break;
				case "return":
					panel1.SetActive(true);
					panel2.SetActive(false);
					SetChatUIActive(true);
					break;
				
				case "ok":
					// With enough tickets, an existing chat UI answers yes and leads back to the
					// lobby, and a missing one leads home. Without enough tickets, the server
					// message is shown and the flow goes home.
					if (resultData.is_enough)
					{
						OnCloseTicketConfirm(chatUI != null ? "yes" : "no");
					}
					else
					{
						MultiBattlePopup.ShowAlert(resultData.message, OnCloseAlert);
					}
					break;
			}
		}
		void OnCloseAlert(object o)
		{
			OnCloseTicketConfirm("no");
		}
		void OnCloseTicketConfirm(object obj)
		{
			// The header is hidden and StopCheck is called before the content switches; yes opens
			// BATTLEREADY, and any other answer reloads HOME.
			MonoSingleton<SceneManager>.instance.ShowHeader(false);
			StopCheck();
			if(obj.ToString() == "yes") {
				SetContent(CONTENT.BATTLEREADY);
			} else {
				SetContent(CONTENT.HOME, "reload");
			}
		}
		void InitBonusItem()
		{
			if(bonusInit) {
				return;
			}
			bonusInit = true;

			//==================================

			NGUITools.DestroyChildren(table.transform);	//一応全部破棄
			// Battle bonuses come first, then user bonuses, in the same table but with different
			// prefabs.
			foreach(var bonus in bonuses)
			{
				GameObject obj = NGUITools.AddChild(table.gameObject, itemPrefab);
				MultiBattleBonusItem script = obj.GetComponent<MultiBattleBonusItem>();
				script.loaders = loaders;
				script.data = bonus;
			}
			foreach(var bonus in user_bonuses)
			{
				GameObject obj = NGUITools.AddChild(table.gameObject, userItemPrefab);
				MultiBattleUserBonusItem script = obj.GetComponent<MultiBattleUserBonusItem>();
				script.loaders = loaders;
				script.data = bonus;
			}
			// After the rows are added, the table is laid out again and the scroll view and slider
			// return to their start.
			table.Reposition();
			scrollView.ResetPosition();
			slider.value = 0f;

			//==================================

			NGUITools.DestroyChildren(totalGrid.transform);	//一応全部破棄
			foreach(var total in totals)
			{
				GameObject obj = NGUITools.AddChild(totalGrid.gameObject, totalItemPrefab);
				MultiBattleTotalItem script = obj.GetComponent<MultiBattleTotalItem>();
				script.loaders = loaders;
				script.data = total;
			}
			totalGrid.Reposition();
			totalScrollView.ResetPosition();
			totalSlider.value = 0f;
		}
		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			// Indexes only the battle bonus list, by realIdx.
			obj.GetComponent<MultiBattleBonusItem>().data = bonuses[realIdx];
		}

		public override void OnInActive()
		{
			spineEffect.Reset();

			foreach(PlayerResult player in players)
			{
				player.asset = null;
				player.data = null;
			}
			foreach(EnemyResult enemy in enemies)
			{
				enemy.chAsset = null;
				enemy.mnAsset = null;
				enemy.data = null;
			}
			NGUITools.DestroyChildren(table.transform);
			NGUITools.DestroyChildren(totalGrid.transform);

			// Dropping the helpers makes the next IsReady create them again.
			loaders = null;
			charaAsset = null;
			monsterAsset = null;
		}

		public void OnLeaveRoomButton()
		{
			// Disabled right away so that one press sends one leave request; OnActive enables it
			// again.
			leaveRoomButton.isEnabled = false;
			leaveRoomDesc.SetActive(false);

			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "multibattle/room/leave/";
			// When the reply arrives, the chat UI is destroyed and a notice alert is shown, while
			// this screen stays in place.
			service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response) => {
				DestroyChatUI();
				Alert.cautionTitle = Localization.Get("CMN_CONFIRMATION");
				Alert.cautionDesc = Localization.Get("MULTI_BTL_RESULT_LEAVED_NOTICE");
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
			};
			ProtocolManager.Request(service);
		}
	}
}
