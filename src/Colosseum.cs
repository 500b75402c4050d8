/*
 * Runs the colosseum top screen. On scene start it requests colosseum/top/, builds the player's
 * data (plus event data in SHINOU mode) from the reply, queues background, navigator, popup and
 * tutorial assets on one shared loader, and fills the normal, special or SHINOU panel once they
 * have loaded. Button handlers then read that data to choose between entering a battle, showing a
 * notice or opening the ticket-buy popup. The battle-record popups reuse the same loader, clearing
 * it and swapping its onLoad handler each time. The boot parameters live on the DataManager
 * singleton, so every handler reads them through the static bootParam property.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Ranking;

public class Colosseum : MonoBehaviour
{
	[SerializeField] private AssetBundleLoader loader;
	[SerializeField]	private GameObject main;
	[SerializeField] private ColosseumClassInfo classInfo;
	[SerializeField] private ColosseumItemInfo itemInfo;
	[SerializeField] private ColosseumNavi naviChar;
	[SerializeField] private UITexture bgTexture;
	[SerializeField] private GameObject popupBase;
	[SerializeField] private ColosseumPopupRecord recordPopup;
	[SerializeField] private ColosseumShinouRecord shinouRecordPopup;
	[SerializeField] private ColosseumPopupBuyConfirm buyConfirmPopup;
	[SerializeField] private UIPopup ticketInfoPopup;
	[SerializeField] private UIAnimation openingAnim;
	[SerializeField] private TweenRotation gear1;
	[SerializeField] private TweenRotation gear2;
	[SerializeField] private GameObject uiMask;
	[SerializeField] private Commons.LongTap randomButton;
	[SerializeField] private UILabel randomButtonLabel;
	[SerializeField] private UIPanel bgPanel;
	[SerializeField] private UIPanel uiPanel;
	[SerializeField] private ColosseumBattleList battleList;
	[SerializeField] private UILabel winsLabel;
	[SerializeField] private GameObject normalPanel;
	[SerializeField] private GameObject specialPanel;
	[SerializeField] private GameObject shinouPanel;
	[SerializeField] private UIGrid menuGrid;
	[SerializeField] private Commons.LongTap rewardBtn;
	[SerializeField] private Commons.LongTap ruledBtn;
	[SerializeField] private TutorialGuide tutorialGuide;
	[SerializeField] private SpecialClassInfo specInfo;
	[SerializeField] private ShinouPanelInfo shinouInfo;
	[SerializeField] private UIPopup noticePopup;
	[SerializeField] private Commons.LongTap bonusInfoBtn;
	[SerializeField] private HelpButton helpButton;
	[SerializeField] private ColosseumTicketInfo ticketInfo;
	[SerializeField] private UILabel energyLabel;
	[SerializeField] private UITexture treasureDrawBanner;
	[SerializeField] private ImageLoader imageLoader;

	/// <summary>
	/// Fallback used by the bootParam getter whenever DataManager holds no parameters: normal mode,
	/// event 0, returning to BattleTop.
	/// </summary>
	private static ColosseumData.ColosseumBootParam defaultParam = new ColosseumData.ColosseumBootParam(ColosseumData.MODE.NORMAL, 0, SceneId.BattleTop);
	public static int defaultBackgroundID = 7;
	public static int shinouBackgroundID = 17;
	/// <summary>
	/// Background bundle number. OnReceiveColosseum resets it to 7 or 17 by mode and lets a server
	/// "bgid" override it. Entry handlers forward it into the battle boot parameters.
	/// </summary>
	private int backgroundID = defaultBackgroundID;
	private ColosseumData.MyData myData;
	private ColosseumData.ShinouData shinouData;
	private BonusData.Loaders loaders;
	private BonusData.Item presents;
	/// <summary>
	/// Chooses between the special and normal layouts in OnLoadAsset, but only in non-SHINOU mode.
	/// </summary>
	private bool special;

	/// <summary>
	/// Stored on the DataManager singleton rather than on this component. When the stored value is
	/// null the getter returns the shared defaultParam, so writes through the getter (such as uid)
	/// then land on that default object.
	/// </summary>
	public static ColosseumData.ColosseumBootParam bootParam
	{
		get
		{
			return MonoSingleton<DataManager>.instance.colosseumParam ?? defaultParam;
		}
		private set
		{
			MonoSingleton<DataManager>.instance.colosseumParam = value;
		}
	}

	/// <summary>
	/// Inspector bindings for the special-class panel, filled by SetParam_Special.
	/// </summary>
	[System.Serializable]
	public class SpecialClassInfo
	{
		public UISprite floorBase;
		public List<UISprite> floor = new List<UISprite>();
		public UISprite classSprite;
		public UILabel groupLabel;
		public UISprite towerSprite;
		public UILabel rankLabel;
		public UILabel pointLabel;
		public UILabel totalPointLabel;
		public UILabel winsLabel;
		public UILabel wstreakLabel;
	}

	/// <summary>
	/// Inspector bindings for the top-ranked player card on the SHINOU panel, filled by SetTopUser.
	/// </summary>
	[System.Serializable]
	public class ShinouCharaInfo
	{
		public CharacterIconBase icon;
		public UILabel pointLabel;
		// Assemblyにアクセスがとられたのでinternel相当の修飾を調整
		[SerializeField] internal Commons.UserTitlePrefab titlePrefab;
		public UILabel nameLabel;
		public UILabel rankLabel;
		public UILabel guildnameLabel;
		public Commons.LongTap challengeButton;
		public UILabel buttonLabel;
		public UILabel countLabel;
		public Commons.LongTap historyButton;
	}

	/// <summary>
	/// Inspector bindings for the SHINOU event panel. The panel has its own ticket display,
	/// separate from the normal panel's ticketInfo.
	/// </summary>
	[System.Serializable]
	public class ShinouPanelInfo
	{
		public UILabel roundLabel;
		public UILabel termLabel;
		public UILabel winsLabel;
		public UILabel rateLabel;
		public UILabel rankLabel;
		public UILabel pointLabel;
		public UITexture classTexture;
		public ShinouCharaInfo top;
		public ColosseumTicketInfo ticketInfo;
	}

	/// <summary>
	/// Keeps the main UI hidden until OnLoadAsset has the assets it needs. The battle list starts
	/// closed and both panels start visible.
	/// </summary>
	private void Awake()
	{
		main.gameObject.SetActive(false);
		loaders = new BonusData.Loaders(loader);
		bgPanel.gameObject.SetActive(true);
		uiPanel.gameObject.SetActive(true);
		battleList.gameObject.SetActive(false);
	}

	public void OnStartScene(System.Object param)
	{
		// The cast yields null for any other type. The setter then stores null and the getter
		// falls back to defaultParam. uid is cleared so a top player from an earlier visit cannot
		// enable select entry before SetTopUser runs again.
		bootParam = param as ColosseumData.ColosseumBootParam;
		bootParam.uid = 0;

		MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButton(Footer.TYPE.BATTLE);

		// The reply is handled by OnReceiveColosseum. The connect spinner shown below is hidden in
		// OnLoadAsset.
		var protocol = new ProtocolService.DefaultService();
		protocol.url = "colosseum/top/";
		protocol.onRecieveResponse += OnReceiveColosseum;
		protocol.request.param.Add("evid", bootParam.eventID.ToString());
		protocol.isLoading = false;

		ProtocolManager.Request(protocol);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	/// <summary>
	/// Rebuilds all screen state from the colosseum/top/ reply, then queues every asset needed for
	/// display and hands control to OnLoadAsset when loading ends. The loader is cleared first so
	/// earlier requests are not loaded again.
	/// </summary>
	public void OnReceiveColosseum(ProtocolService.ProtocolServiceBase service)
	{
		loader.Clear();
		var param = service.responseObject.param;

		myData = new ColosseumData.MyData(loaders, param);

		if(bootParam.mode == ColosseumData.MODE.SHINOU)
		{
			shinouData = new ColosseumData.ShinouData(loaders, param);
			backgroundID = shinouBackgroundID;
			// Rank emblems for SetParam_Shinou, which loads "<evgname>.png" from this bundle.
			loader.Add("colosseum/shinou/rank");
		}
		else
		{
			shinouData = null;
			backgroundID = defaultBackgroundID;
		}
		System.Object backgroundid;
		if(param.TryGetValue("bgid", out backgroundid))
		{
			// The server value wins over the mode default, e.g. bgid "12" loads common_bg_12 in
			// either mode. int.Parse throws on a non-numeric value.
			backgroundID = int.Parse(backgroundid.ToString());
		}

		// バトル記録
		battleList.Init(myData);

		loader.Add("common_bg/common_bg_" + backgroundID.ToString());

		// navi_pos only sets the vertical offset; x stays at -160.
		if(!string.IsNullOrEmpty(myData.navi_pos)) naviChar.transform.localPosition = new Vector3(-160, int.Parse(myData.navi_pos), 0);
		naviChar.AddAssets(loader, myData.navi_id, myData.naviActions);
		buyConfirmPopup.AddAssets(loader);
		tutorialGuide.ParseFirstGuide(loader, param);
		// Set replaces any earlier onLoad handlers, so only OnLoadAsset runs for this load.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load();
	}

	/// <summary>
	/// Runs after the assets queued in OnReceiveColosseum have loaded. It picks the mode-specific
	/// panel and opening animation, and leaves uiMask blocking input until OnFinishedOpening.
	/// </summary>
	public void OnLoadAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading();

		bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_" + backgroundID.ToString(), "bg.png") as Texture2D;

		tutorialGuide.OnLoadFirstGuide(loader);

		main.gameObject.SetActive(true);

		//バナー設定
		if (!string.IsNullOrEmpty(myData.treasureBannerUrl))
		{
			treasureDrawBanner.gameObject.SetActive(true);
			this.imageLoader.LoadTexture(treasureDrawBanner, myData.treasureBannerUrl);
		}

		naviChar.LoadAssets(loader, "001");
		myData.LoadVoiceData(loader);

		// Streak label appears from 2 wins on; a single win or none hides it.
		if(myData.swins > 1)
		{
			winsLabel.gameObject.SetActive(true);
			winsLabel.text = Localization.Format("BTL_HOT_STRAIGH_FORMAT", myData.swins);
		}
		else
		{
			winsLabel.gameObject.SetActive(false);
		}

		string openingAnimName;
		ColosseumData.MODE mode = bootParam.mode;
		if(mode != ColosseumData.MODE.SHINOU)
		{
			helpButton.helpID = HelpButton.HelpId.COLOSSEUM;

			// A cost of 0 or less shows the plain caption; a positive cost shows it with points,
			// e.g. 5 gives the PT format with 5.
			randomButtonLabel.text = myData.random_pt <= 0 ? Localization.Get("CLSM_RANDOM_MATCH") : Localization.Format("CLSM_RANDOM_MATCH_PT_FORMAT", myData.random_pt);
			randomButton.isEnabled = true;

			ruledBtn.gameObject.SetActive(false);
			if(special)
			{
				normalPanel.SetActive(false);
				specialPanel.SetActive(true);
				shinouPanel.SetActive(false);

				rewardBtn.gameObject.SetActive(true);
				SetParam_Special();

				openingAnimName = "Top_opening_spec";
			}
			else
			{
				normalPanel.SetActive(true);
				specialPanel.SetActive(false);
				shinouPanel.SetActive(false);

				rewardBtn.gameObject.SetActive(false);
				SetParam_Normal();

				openingAnimName = "Top_opening";
			}
		}
		else
		{
			helpButton.helpID = HelpButton.HelpId.SHINOU;

			// SHINOU mode uses the EP caption variant for the same cost field.
			randomButtonLabel.text = myData.random_pt <= 0 ? Localization.Get("CLSM_RANDOM_MATCH") : Localization.Format("CLSM_RANDOM_MATCH_EP_FORMAT", myData.random_pt);
			normalPanel.SetActive(false);
			specialPanel.SetActive(false);
			shinouPanel.SetActive(true);

			ruledBtn.gameObject.SetActive(true);
			rewardBtn.gameObject.SetActive(false);

			SetParam_Shinou();
			// In SHINOU mode random entry needs a ticket. There is no energy or purchase path,
			// matching OnClickRandomEntry.
			randomButton.isEnabled = (myData.ticket_num > 0);
			openingAnimName = "Top_opening_shinou";
		}

		menuGrid.gameObject.SetActive(true);
		// Repositioning happens after the reward and rule buttons are toggled, so the grid closes
		// the gaps they leave.
		menuGrid.Reposition();

		uiMask.SetActive(true);
		openingAnim.Play(openingAnimName, true);
	}

	/// <summary>
	/// Energy is shown against a fixed cap of 100. The gradient turns on at 100 or more, e.g. 100
	/// shows "100/100" with the gradient and 99 without. The bonus button is only ever switched on
	/// here.
	/// </summary>
	private void SetParam_Normal()
	{
		classInfo.Init(myData);
		itemInfo.Init(loaders, myData.rankup_bonus);

		energyLabel.text = string.Format("{0}/100", myData.energy);
		energyLabel.applyGradient = (myData.energy >= 100);
		ticketInfo.Init(myData.ticket_num);

		if(myData.bonusListInfo != null)
		{
			// ボーナスお知らせボタンの有効化
			bonusInfoBtn.gameObject.SetActive(true);
		}
	}

	// ボーナスお知らせボタンのタップ
	public void OnTapBonusInfo()
	{
		// Guarded because the button may be wired even when the server sent no bonus info.
		if(myData.bonusListInfo == null) return;

		if(myData.bonusListInfo.browser)
		{
			// ブラウザで開く
			Application.OpenURL(CommonURL.Filter(myData.bonusListInfo.url));
		}
		else
		{
			// アプリ内で開く
			AnnounceWebView.BootParam globalbonus_param = new AnnounceWebView.BootParam();
			globalbonus_param.url = myData.bonusListInfo.url;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.AnnounceWebView, globalbonus_param);
		}
	}

	/// <summary>
	/// Fills the special panel with fixed literal values; nothing here reads myData.
	/// </summary>
	private void SetParam_Special()
	{
		specInfo.classSprite.spriteName = string.Format("rank_{0}", "S");
		specInfo.groupLabel.text = Localization.Format("CMN_GROUP_NO_FORMAT", "S");
		specInfo.towerSprite.spriteName = string.Format("text_tower_{0}", "s");
		specInfo.rankLabel.text = "123456789";
		specInfo.pointLabel.text = "123";
		specInfo.totalPointLabel.text = Localization.Format("CLSM_TOTALPOINT_FORMAT", 9999999);
		specInfo.winsLabel.text = Localization.Format("CLSM_VICTORY_WINRATE_FORMAT", 987, 99.8f);
		specInfo.wstreakLabel.text = Localization.Format("CLSM_MAX_STRAIGH_FORMAT", 99998);
	}

	/// <summary>
	/// Player stats always come from myData. Event round, period, points, rank and top player come
	/// from shinouData, with "--" or empty placeholders when there is none.
	/// </summary>
	private void SetParam_Shinou()
	{
		shinouInfo.ticketInfo.Init(myData.ticket_num);
		shinouInfo.winsLabel.text = Localization.Format("CLSM_VICTORY_FORMAT", myData.win);
		shinouInfo.rateLabel.text = Localization.Format("CLSM_WINRATE_FORMAT", myData.win_rate);
		shinouInfo.top.buttonLabel.text = myData.select_pt <= 0 ? Localization.Get("CLSM_TOP_CHALLENGE") : Localization.Format("CLSM_TOP_CHALLENGE_EP_FORMAT", myData.select_pt);

		if(shinouData != null)
		{
			shinouInfo.roundLabel.text = Localization.Format("CMN_ORDINAL_TIMES_FORMAT", shinouData.ev_num);
			shinouInfo.termLabel.text = shinouData.ev_period;
			shinouInfo.pointLabel.text = shinouData.ev_point.ToString();
			// A rank of 0 or below means unranked and shows "--".
			shinouInfo.rankLabel.text = (shinouData.ev_rank <= 0) ? "--" : shinouData.ev_rank.ToString();
			if(!string.IsNullOrEmpty(shinouData.evgname))
			{
				// The emblem is drawn at 40% of its native pixel size. Scaling is skipped when the
				// texture is missing from the bundle.
				shinouInfo.classTexture.mainTexture = loader.LoadObject("colosseum/shinou/rank", shinouData.evgname + ".png") as Texture2D;
				if(shinouInfo.classTexture.mainTexture != null)
				{
					shinouInfo.classTexture.MakePixelPerfect();
					shinouInfo.classTexture.transform.localScale = new Vector3(0.4f, 0.4f, 1);
				}
			}
			SetTopUser(shinouData.top_user);
		}
		else
		{
			shinouInfo.roundLabel.text = string.Empty;
			shinouInfo.termLabel.text = string.Empty;
			shinouInfo.pointLabel.text = "--";
			shinouInfo.rankLabel.text = "--";
			shinouInfo.classTexture.mainTexture = null;
			SetTopUser(null);
		}
	}

	/// <summary>
	/// Besides filling the card, this sets bootParam.uid, which is the condition OnClickSelectEntry
	/// checks before allowing a SHINOU select battle. An empty or "0" uid counts as no top player,
	/// and that path leaves uid at the 0 set in OnStartScene.
	/// </summary>
	private void SetTopUser(ColosseumData.TopUser top)
	{
		if(top != null && (!string.IsNullOrEmpty(top.uid) && top.uid != "0"))
		{
			// long.Parse throws if the server sends a non-numeric uid.
			bootParam.uid = long.Parse(top.uid);
			shinouInfo.top.icon.Init(top.favcard, loaders.iconAsset);
			shinouInfo.top.icon.profile = CharacterIconBase.PROFILE.TAP;
			shinouInfo.top.icon.userID = top.uid;
			shinouInfo.top.pointLabel.text = top.point.ToString();
			shinouInfo.top.titlePrefab.Init(top.title1, top.title2);
			shinouInfo.top.nameLabel.text = top.name;
			shinouInfo.top.rankLabel.text = top.rank.ToString();
			shinouInfo.top.guildnameLabel.text = string.IsNullOrEmpty(top.gname) ? Localization.Get("GLD_NOT_BELONG") : top.gname;
			// Challenging is blocked when no attempts remain, when player data is absent, or when
			// the top player is the current player.
			if(top.count <= 0 || (MonoSingleton<DataManager>.instance.playerData == null) || (top.uid == MonoSingleton<DataManager>.instance.playerData.uid))
			{
				// トップが0回なら挑戦不可
				shinouInfo.top.challengeButton.isEnabled = false;
				shinouInfo.top.countLabel.gameObject.SetActive(false);
			}
			else
			{
				shinouInfo.top.challengeButton.isEnabled = true;
				shinouInfo.top.countLabel.gameObject.SetActive(top.count > 0);
				shinouInfo.top.countLabel.text = Localization.Format("CMN_MORE_TIMES_FORMAT", top.count.ToString());
			}
		}
		else
		{
			shinouInfo.top.icon.Init(null, loaders.iconAsset);
			shinouInfo.top.icon.profile = CharacterIconBase.PROFILE.NONE;
			shinouInfo.top.pointLabel.text = "--";
			shinouInfo.top.titlePrefab.Init(0, 0);
			shinouInfo.top.nameLabel.text = string.Empty;
			shinouInfo.top.rankLabel.text = "--";
			shinouInfo.top.guildnameLabel.text = string.Empty;
			shinouInfo.top.challengeButton.isEnabled = false;
			shinouInfo.top.countLabel.gameObject.SetActive(false);
		}
	}

	#region Event
	/// <summary>
	/// Releases the input mask, starts both gear tweens, and begins the first-time tutorial from
	/// step 0 if ParseFirstGuide found one.
	/// </summary>
	public void OnFinishedOpening()
	{
		uiMask.SetActive(false);
		gear1.enabled = true;
		gear2.enabled = true;

		if(tutorialGuide.isFirstGuide)
		{
			tutorialGuide.StartFirstGuide(0);
		}
	}

	public void OnPressReward()
	{
		// Opens the help web view with urlid 1 in place of the NONE type given to the constructor.
		CommonWebView.BootParam type = new CommonWebView.BootParam(CommonWebView.TYPE.NONE, 0, 0, null, null);
		type.type = CommonWebView.TYPE.HELP;
		type.urlid = 1;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CommonWebView, type);
	}

	public void OnPressRule()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Tips, new Tips.BootParam(Tips.CONTENT.SHINOU));
	}

	public void OnPressBattleButton()
	{
		// Shares the random-entry rules, including the ticket and energy checks.
		OnClickRandomEntry();
	}

	public void OnPressTicket()
	{
		ticketInfoPopup.Show(null);
	}

	public void OnPressChara()
	{
	}
	#endregion

	#region SceneInterface
	public void OnClickReturn()
	{
		// Returns to the scene named in the boot parameters, which is BattleTop under the default.
		MonoSingleton<SceneManager>.instance.ChangeScene(bootParam.sceneID);
	}

	/// <summary>
	/// SHINOU mode needs a top player recorded by SetTopUser. Otherwise a select cost of exactly 0
	/// shows the notice, and a ticket or available energy is needed to enter. Failing that, the buy
	/// popup opens.
	/// </summary>
	public void OnClickSelectEntry()
	{
		if(bootParam.mode == ColosseumData.MODE.SHINOU)
		{
			if(bootParam.uid != 0)
			{
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleMulti, new ColosseumData.EntryBootParam(ColosseumData.ENTRYTYPE.SELECT, false, 1, backgroundID));
			}
		}
		else
		{
			if(myData.select_pt == 0)
			{
				noticePopup.Show();
			}
			else if(myData.ticket_num > 0 || (myData.energy_flg && myData.energy > 0))
			{
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleMulti, new ColosseumData.EntryBootParam(ColosseumData.ENTRYTYPE.SELECT, false, 1, backgroundID));
			}
			else
			{
				ShowBuyConfirmPopup();
			}
		}
	}

	/// <summary>
	/// Same entry rules as select entry without the cost check. In SHINOU mode, having no ticket
	/// does nothing rather than offering a purchase.
	/// </summary>
	public void OnClickRandomEntry()
	{
		if(bootParam.mode == ColosseumData.MODE.SHINOU)
		{
			if(myData.ticket_num > 0)
			{
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleMulti, new ColosseumData.EntryBootParam(ColosseumData.ENTRYTYPE.RANDOM, false, 1, backgroundID));
			}
		}
		else
		{
			if(myData.ticket_num > 0 || (myData.energy_flg && myData.energy > 0))
			{
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleMulti, new ColosseumData.EntryBootParam(ColosseumData.ENTRYTYPE.RANDOM, false, 1, backgroundID));
			}
			else
			{
				ShowBuyConfirmPopup();
			}
		}
	}
	#endregion

	#region Popup
	/// <summary>
	/// Passes the price and current coin to the popup. Yes buys, while No and Cancel both close it.
	/// playerData must be non-null here.
	/// </summary>
	public void ShowBuyConfirmPopup()
	{
		buyConfirmPopup.IconInitPopup(loaders.itemAsset, myData.ticket_price, MonoSingleton<DataManager>.instance.playerData.coin);
		buyConfirmPopup.onClickYes = OnClickBuyTicket;
		buyConfirmPopup.onClickNo = ClosePopup;
		buyConfirmPopup.onClickCancel = ClosePopup;
		popupBase.SetActive(true);
		buyConfirmPopup.gameObject.SetActive(true);
	}

	/// <summary>
	/// The result arrives in OnReceiveColosseumBuyTicket, which also hides the spinner.
	/// </summary>
	public void OnClickBuyTicket()
	{
		var protocol = new ProtocolService.DefaultService();
		protocol.url = "colosseum/buy_ticket/";
		protocol.onRecieveResponse += OnReceiveColosseumBuyTicket;
		protocol.isLoading = false;

		ProtocolManager.Request(protocol);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	/// <summary>
	/// A missing status is treated as 1, i.e. failure; only 0 counts as success. On success the
	/// ticket count comes from the reply when present, and only the normal panel's ticket display
	/// is refreshed.
	/// </summary>
	public void OnReceiveColosseumBuyTicket(ProtocolService.ProtocolServiceBase service)
	{
		var param = service.responseObject.param;

		System.Object status;
		int status_val = 1;
		if(param.TryGetValue("status", out status))
		{
			status_val = int.Parse(status.ToString());
		}

		if(status_val == 0)
		{
			// 成功
			System.Object ticket_num;
			if(param.TryGetValue("ticket_num", out ticket_num))
			{
				myData.ticket_num = int.Parse(ticket_num.ToString());
			}
			ticketInfo.Init(myData.ticket_num);

			ClosePopup();
		}
		else
		{
			// 失敗
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.Show(string.Empty);
			// Closing the shop popup brings the buy popup back. Reloading currency redraws it with
			// the updated coin balance.
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.onFinish = delegate { buyConfirmPopup.gameObject.SetActive(true); };
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.onReloadStone = delegate { buyConfirmPopup.IconInitPopup(loaders.itemAsset, myData.ticket_price, MonoSingleton<DataManager>.instance.playerData.coin); };

			buyConfirmPopup.gameObject.SetActive(false);
		}

		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	/// <summary>
	/// In SHINOU mode the ranking uses the event type from the reply when available, else from the
	/// boot parameters. Other modes open the monthly colosseum ranking.
	/// </summary>
	public void OnClickRanking()
	{
		PlayVoice("ranking");

		if(bootParam.mode == ColosseumData.MODE.SHINOU)
		{
			if(shinouData != null)
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, new CommonRanking.Param(AddSceneParam.EVENT_PERSONAL, shinouData.ev_type, shinouData.ev_subtype));
			}
			else
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, new CommonRanking.Param(AddSceneParam.EVENT_PERSONAL, bootParam.eventType, bootParam.eventSubtype));
			}
		}
		else
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, new CommonRanking.Param(AddSceneParam.COLOSSEUM_MONTHLY));
		}
	}

	/// <summary>
	/// Both record popups follow the same steps: request, clear the shared loader, queue assets
	/// from the reply, then show on load. The spinner shown at the end is hidden by
	/// OnLoadRecordAsset or OnLoadShinouRecordAsset.
	/// </summary>
	public void OnClickRecord()
	{
		PlayVoice("record");

		ProtocolService.DefaultService request;

		if(bootParam.mode == ColosseumData.MODE.SHINOU)
		{
			request = shinouRecordPopup.CreateRequest();
			request.onRecieveResponse += OnReceiveShinouRecord;
		}
		else
		{
			request = recordPopup.CreateRequest();
			// Set after Clear replaces OnLoadAsset as the loader callback, so the top screen is
			// not set up again when record assets finish loading.
			request.onRecieveResponse += response =>
			{
				loader.Clear();
				popupBase.SetActive(true);
				recordPopup.AddAssets(loader, response.responseObject.param);
				EventDelegate.Set(loader.onLoad, OnLoadRecordAsset);
				loader.Load();
			};
		}

		request.isLoading = false;
		ProtocolManager.Request(request);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}
	#endregion

	#region 戦績情報

	public void OnLoadRecordAsset()
	{
		recordPopup.Show(this);
		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	public void OnReceiveShinouRecord(ProtocolService.ProtocolServiceBase service)
	{
		loader.Clear();
		popupBase.SetActive(true);
		var param = service.responseObject.param;
		shinouRecordPopup.AddAssets(loader, param);
		EventDelegate.Set(loader.onLoad, OnLoadShinouRecordAsset);
		loader.Load();
	}

	public void OnLoadShinouRecordAsset()
	{
		shinouRecordPopup.Show(this);
		MonoSingleton<SceneManager>.instance.HideLoading();
	}
	#endregion

	/// <summary>
	/// Slides two popup pages 640 units in 0.3 s. With next true the old page exits left (to -640)
	/// and the new one enters from the right (from 640); with next false both run the other way.
	/// </summary>
	public void ChangePopup(TweenPosition hide, TweenPosition show, bool next)
	{
		float hideX;
		float showX;
		if(next)
		{
			hideX = -640;
			showX = 640;
		}
		else
		{
			hideX = 640;
			showX = -640;
		}

		show.from = new Vector3(showX, 0, 0);
		show.to = Vector3.zero;
		show.duration = 0.3f;
		show.gameObject.transform.localPosition = show.from;
		// The incoming page may still carry an OnFinishedHide hook from an earlier exit. Without
		// this removal it would deactivate itself right after sliding in.
		show.onFinished.RemoveAll(d => d.target == this && d.methodName == "OnFinishedHide");
		show.gameObject.SetActive(true);

		hide.from = Vector3.zero;
		hide.to = new Vector3(hideX, 0, 0);
		hide.duration = 0.3f;
		// Passes the outgoing tween to OnFinishedHide by name, so that method's name and signature
		// must stay as they are.
		EventDelegate del = new EventDelegate();
		del.target = this;
		del.methodName = "OnFinishedHide";
		del.parameters[0].obj = hide;
		EventDelegate.Add(hide.onFinished, del);
		hide.ResetToBeginning();
		hide.PlayForward();
		show.ResetToBeginning();
		show.PlayForward();
	}

	/// <summary>
	/// Also hides the spinner, so a page switch that started loading ends it when the slide
	/// completes.
	/// </summary>
	public void OnFinishedHide(TweenPosition hide)
	{
		hide.gameObject.SetActive(false);
		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	public void ClosePopup()
	{
		popupBase.SetActive(false);
		buyConfirmPopup.gameObject.SetActive(false);
	}

	#region シャインオーブ対戦履歴
	/// <summary>
	/// Same as OnPressHistory except for the true flag passed to the list. The top-screen panels
	/// stay hidden until OnCloseBattleList runs.
	/// </summary>
	public void OnClickShinouHistory()
	{
		bgPanel.gameObject.SetActive(false);
		uiPanel.gameObject.SetActive(false);
		battleList.Show(ColosseumBattleList.TYPE.HISTORY, bootParam.eventID ,true, OnCloseBattleList);
	}

	public void OnPressHistory()
	{
		bgPanel.gameObject.SetActive(false);
		uiPanel.gameObject.SetActive(false);
		battleList.Show(ColosseumBattleList.TYPE.HISTORY, bootParam.eventID, false, OnCloseBattleList);
	}

	/// <summary>
	/// The movie list is opened with id 0 instead of the event id.
	/// </summary>
	public void OnPressMovie()
	{
		bgPanel.gameObject.SetActive(false);
		uiPanel.gameObject.SetActive(false);
		battleList.Show(ColosseumBattleList.TYPE.MOVIE, 0, false, OnCloseBattleList);
	}

	private void OnCloseBattleList()
	{
		bgPanel.gameObject.SetActive(true);
		uiPanel.gameObject.SetActive(true);
	}
	#endregion

	/// <summary>
	/// Plays only when the key exists and its clip has loaded through LoadVoiceData in OnLoadAsset.
	/// Unknown keys are ignored.
	/// </summary>
	private void PlayVoice(string key)
	{
		if(myData.voice.ContainsKey(key))
		{
			var voice = myData.voice[key];
			if(voice.clip != null)
			{
				MonoSingleton<SoundManager>.instance.PlayVoice(voice.clip);
			}
		}
	}

	public void OnRemoveScene()
	{
		MonoSingleton<SoundManager>.instance.StopVoice();
	}

	/// <summary>
	/// Steps a copy of the player's data through the class ladder: 7 groups of 5 classes, 35
	/// positions in all.
	/// </summary>
	private class TowerDebug : ColosseumData.MyData
	{
		/// <summary>
		/// Indexed by group, 0 being "F" and 6 being "S".
		/// </summary>
		static readonly List<string> groupNameTable = new List<string>(){ "F", "E", "D", "C", "B", "A", "S" };
		int current;

		/// <summary>
		/// Maps ids to a position, e.g. group_id 102 and class_id 1013 give group 1 and class
		/// (1013-1)%5 = 2, so current = 7.
		/// </summary>
		public TowerDebug(ColosseumData.MyData data)
		{
			var group = data.group_id - 101;
			var class_num = (data.class_id - 1) % 5;
			current = (group * 5) + class_num;
			this.class_id = data.class_id;
			this.group_name = data.group_name;
			this.class_name = data.class_name;
			this.win = data.win;
			this.now_pt = data.now_pt;
			this.need_pt = data.need_pt;
		}

		/// <summary>
		/// Advances and wraps at 35. From 7 it goes to 8: group 1, class 3, class_id 4 + 102*10 =
		/// 1024, name "E4". From 34 it wraps to 0: class_id 1011, "F1".
		/// </summary>
		public void Next()
		{
			current = (current + 1) % 35;
			var group = current / 5;
			var class_num = current % 5;
			this.class_id = class_num + 1 + (101 + group) * 10;
			this.group_name = groupNameTable[group];
			this.class_name = group_name + (class_num + 1);
		}
	}

	private TowerDebug towerDebug;

	/// <summary>
	/// Each call schedules the next one 3 s later, so once started it keeps cycling the class
	/// display.
	/// </summary>
	public void TowerDebugInvoke()
	{
		towerDebug.Next();
		classInfo.Init(towerDebug);
		this.Invoke("TowerDebugInvoke", 3f);
	}

	public void OnTapBanner()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.TreasureDraw);
	}
}
