/*
 * Runs the home page. OnStartScene sends a "home/" request, and OnReceiveHome turns the reply into
 * fields, footer and badge state, and bundle names queued on the shared AssetBundleLoader. One
 * loader.Load call then hands control to OnLoadAsset, which reveals the page and starts the chain
 * of login popups. OnOpenWeeklyBonus leads to OnCloseWeeklyBonus, and OnCloseAddedScene continues
 * the chain as LoginBonus, Announce or EventPopup scenes close, ending in ShowLastPopups. The
 * isFromtitle flag, set at scene start, decides whether the title-only steps run; the remaining
 * handlers react to taps on characters, menus and contact messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class MyPage : MonoBehaviour
{
	/// <summary>
	/// Values match the integer read from "login_popup_switching". OnCloseWeeklyBonus uses it to
	/// pick Announce or EventPopup after login, and any other integer falls to that switch's
	/// default, which shows Announce.
	/// </summary>
	public enum LoginPopupSwitching : int
	{
		ACTION_ID_SHOW_PICKUP = 0x1,
		ACTION_ID_SHOW_CURRENT_EVENT = 0x2
	}

	/// <summary>
	/// Inspector-set slot for one home-page character. ChangeParty replaces chara's data from the
	/// current party and passes index and flip to its Init.
	/// </summary>
	[Serializable]
	public class CharaInfo
	{
		public int mid;
		public int index;
		public bool flip;
		public MypageCharacter chara;
		public MypageData.Char data;
	}

	public class ContactInfo
	{
		public long number;
		public string title = string.Empty;
		public string comment = string.Empty;

		/// <summary>
		/// Every key is optional and a null dictionary keeps the defaults of 0 and empty strings.
		/// Values are read through ToString, so {"number":"12"} and a boxed 12 both give number 12.
		/// </summary>
		public ContactInfo(IDictionary<string, object> data)
		{
			if (data == null)
				return;
			object obj;
			if (data.TryGetValue("number", out obj))
				number = long.Parse(obj.ToString());
			if (data.TryGetValue("title", out obj))
				title = obj.ToString();
			if (!data.TryGetValue("comment", out obj))
				return;
			comment = obj.ToString();
		}
	}

	/// <summary>
	/// Balloon notice that is built only on a boot from the title screen. Its scene is parsed from
	/// an integer, and OnPressBalloon navigates only when that integer is above zero.
	/// </summary>
	public class BalloonInfo
	{
		public string info = string.Empty;
		public string banner = string.Empty;
		public SceneId scene = SceneId.None;

		public BalloonInfo(IDictionary<string, object> data)
		{
			if (data == null)
				return;
			object obj;
			if (data.TryGetValue("info", out obj))
				info = obj.ToString();
			if (data.TryGetValue("banner", out obj))
				banner = obj.ToString();
			if (!data.TryGetValue("scene", out obj))
				return;
			scene = (SceneId)int.Parse(obj.ToString());
		}
	}

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private ImageLoader imgLoader;

	[SerializeField]
	private GameObject main;

	[SerializeField]
	public UISprite _ground;

	[SerializeField]
	private CharacterIconBase myCharIcon;

	[SerializeField]
	private GameObject lobiChatBtn;

	[SerializeField]
	private GameObject helpBtn;

	[SerializeField]
	private ReviewPopup reviewPopup;

	[SerializeField]
	private UIPopup entryConfirmPopup;

	[SerializeField]
	private UILabel entryConfirmMessage;

	[SerializeField]
	private GameObject noticePopup;

	[SerializeField]
	private UITable noticeTable;

	[SerializeField]
	private UITexture noticeTexture;

	[SerializeField]
	private UILabel noticeLabel;

	[SerializeField]
	public List<CharaInfo> characters = new List<CharaInfo>();

	/// <summary>
	/// Filled from the "parties" array in OnReceiveHome and read by index in ChangeParty.
	/// </summary>
	private MypageData.Parties parties = new MypageData.Parties();
	/// <summary>
	/// Starts at -1 so the first ChangeParty(0) differs from it and builds the characters;
	/// ChangeParty ignores any index equal to this.
	/// </summary>
	private int currentPartyIndex = -1;
	/// <summary>
	/// OnReceiveHome appends each "loginbonus" entry here. A non-empty list makes
	/// OnCloseWeeklyBonus open the LoginBonus scene.
	/// </summary>
	private List<IDictionary<string, object>> loginBonusDatas = new List<IDictionary<string, object>>();
	private bool _isProtectResult;

	[SerializeField]
	internal Home.MypageInfoChar _chardata;

	public GameObject _chara;
	public GameObject _mask;
	public MypageSubMenu _submenu;
	public GameObject _charBg;

	[SerializeField]
	private Home.MyPageSubHeader _subHeader;

	[SerializeField]
	private MyPageShareEventInfo shareEventInfo;

	public GameObject _charInfo;

	[SerializeField]
	private Home.MyPageBanners mypageBanners;

	/// <summary>
	/// Guards ShowCharacterInfo and HideCharacterInfo so each toggles the panels only on a real
	/// state change.
	/// </summary>
	private bool showchar;
	private MypageCharacter activeChar;
	private CharacterIconAsset iconAsset;
	private MypageData.FavCharData favCharData;

	/// <summary>
	/// Taken from the title boot parameter in OnStartScene. When true, the refresh token, campaign
	/// present, balloon and comeback-quest steps run.
	/// </summary>
	private bool isFromtitle;
	private bool isFirstAccess;

	[SerializeField]
	private NoticeNumPrefab menuButtonNoticeNumPrefab;

	[SerializeField]
	private NoticeNumPrefab unreadAnnounceNoticeNumPrefab;

	[SerializeField]
	private NoticeNumPrefab presentNoticeNumPrefab;

	[SerializeField]
	private NoticeNumPrefab clearedMissionNoticeNumPrefab;

	[SerializeField]
	private NoticeNumPrefab guildNoticeNumPrefab;

	[SerializeField]
	private NoticeNumPrefab mikoPresentNoticeNumPrefab;

	[SerializeField]
	private UILabel guildNameLabel;

	[SerializeField]
	private MyPageShopDarknessEntrance shopEntrance;

	[SerializeField]
	private MyPageBattleShipEntrance battleShipBack;

	[SerializeField]
	private MyPageBattleShipEntrance battleShipFront;

	[SerializeField]
	private UIPopup exitPopup;

	[SerializeField]
	private GameObject contactButton;

	[SerializeField]
	private ContactPopup contactPopup;

	[SerializeField]
	private MyPageComebackQuestPopup comebackQuestPopup;

	[SerializeField]
	private MyPageBgObjeSetting bgSetting;

	[SerializeField]
	private GameObject loginBonusClickMask;

	[SerializeField]
	private Home.EventPopupHomeView eventPopupView;

	private IDictionary<string, object> weeklyBonusDatas;
	private bool isShowSpecialLoginBonus;
	private IDictionary<string, object> evInfo;
	private AudioClip dranonexVoice;
	private string bagID;
	private ShareEvent.ShareInfo shareEventInfoData;
	private bool isActivateInvitation;
	/// <summary>
	/// Unread contact messages in server order; only index 0 is ever shown or marked read.
	/// </summary>
	private List<ContactInfo> contactInfo = new List<ContactInfo>();
	private CampaignVoice campaignVoice;
	private CampaignVoice campaignVoiceAnnounce;
	private MyPage.LoginPopupSwitching currentAction = MyPage.LoginPopupSwitching.ACTION_ID_SHOW_PICKUP;
	private MypageSubMenu.NoticeNumData noticeNumData;

	private BalloonInfo balloonInfo;

	private MypageData.bootFromGachaAfterActionParam paramFromGachaAfterAction;

	/// <summary>
	/// Reading the flag also resets it, so several checks in OnCloseWeeklyBonus and
	/// OnCloseAddedScene add the protect-result popup at most once per true value. For example,
	/// protect_result 1 makes the first read return true and every later read return false.
	/// </summary>
	private bool isProtectResult
	{
		get
		{
			var result = _isProtectResult;
			_isProtectResult = false;
			return result;
		}
		set
		{
			_isProtectResult = value;
		}
	}

	private void Awake()
	{
		// iconAsset wraps the same loader, so favourite-icon bundles load together with the page's
		// other assets. main stays hidden until OnLoadAsset.
		iconAsset = new CharacterIconAsset(loader);
		main.gameObject.SetActive(false);
	}

	/// <summary>
	/// param may be a title boot parameter, a gacha-after-action parameter or something else; each
	/// `as` cast leaves the types that do not match null. The loading screen shown here is hidden
	/// in OnLoadAsset after the assets arrive.
	/// </summary>
	private void OnStartScene(object param)
	{
		ApplicationManager.instance.SendAppsFlyerConvesionData();
		ApplicationManager.instance.SendAdvertisementID();
		var bootParam = param as MypageData.bootFromTitleParam;
		if (bootParam != null)
		{
			isFromtitle = true;
			isFirstAccess = bootParam.isFirstAccess;
		}

		paramFromGachaAfterAction = param as MypageData.bootFromGachaAfterActionParam;

		SceneManager.instance.GetFooter().SetActiveButton(Footer.TYPE.HOME);

		var service = new ProtocolService.DefaultService();
		service.url = "home/";
		// Sends the BGM id the SoundManager resolves for this scene's SceneRoot.
		service.request.param.Add("bgm", SoundManager.instance.GetActualSceneBgmId(gameObject.GetComponent<SceneRoot>()));
		service.onRecieveResponse += OnReceiveHome;
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	/// <summary>
	/// Every response key is optional, and numeric values that are present go through int.Parse.
	/// Each section only queues bundle names on the loader, so all Add calls must come before the
	/// single Load at the end, which leads to OnLoadAsset.
	/// </summary>
	public void OnReceiveHome(ProtocolService.ProtocolServiceBase service)
	{
		var response = service.responseObject.param;
		// Clears previously queued bundles so this load holds only what this response asks for.
		loader.Clear();

		object param;
		if (response.TryGetValue("parties", out param))
		{
			foreach (var a in (param as object[]))
			{
				// Each array element becomes one party; parties.Add also receives the loader so it
				// can queue that party's assets.
				parties.Add(loader, a as IDictionary<string, object>);
			}
		}

		mypageBanners.Init(imgLoader, response);

		if (response.TryGetValue("favchar", out param))
		{
			favCharData = new MypageData.FavCharData(iconAsset, param as IDictionary<string, object>);
		}
		var noticeFriend = 0;
		if (response.TryGetValue("friend_approval_num", out param))
		{
			noticeFriend = int.Parse(param.ToString());
		}
		var noticeMessage = 0;
		if (response.TryGetValue("message_unread_num", out param))
		{
			noticeMessage = int.Parse(param.ToString());
		}
		// Friend approvals plus unread messages make up the menu badge total that OnLoadAsset and
		// UpdateMenuNoticeNum display.
		noticeNumData = new MypageSubMenu.NoticeNumData(noticeFriend, noticeMessage);
		if (response.TryGetValue("debug", out param))
		{
			ProtocolManager.instance.debugMode = int.Parse(param.ToString()) == 1;
		}
		// needWins is parsed before lockstatus because only the lockstatus 2 case uses it, to show
		// how many wins remain.
		var needWins = 0;
		if (response.TryGetValue("needwins", out param))
		{
			needWins = int.Parse(param.ToString());
		}

		// When "lockstatus" is missing, the footer's battle button and next mark are left as they
		// were.
		if (response.TryGetValue("lockstatus", out param))
		{
			var lockstatus = int.Parse(param.ToString());


			var footer = SceneManager.instance.GetFooter();
			switch (lockstatus)
			{
				case 1: // バトル機能だけ利用不可
					footer.EnableBattleButton(false);
					footer.EnableBattleNextMark(false, 0);
					break;

				case 2: // 初勝利をしていない
					footer.EnableBattleButton(true);
					footer.EnableBattleNextMark(true, needWins);
					break;

				case 0: // 特に機能制限なし
				default: // 不正な値
					footer.EnableBattleButton(true);
					footer.EnableBattleNextMark(false, 0);
					break;
			}
		}

		if (response.TryGetValue("battle_event", out param))
		{
			SceneManager.instance.GetFooter().EnableBattleEventMark(int.Parse(param.ToString()) == 1);
		}
		if(response.TryGetValue("tournament_battle", out param))
		{
			SceneManager.instance.GetFooter().tournamentBattleCount(param.ToString());
		}

		// Reset so an earlier response's bag id does not carry over. A missing or empty "lid"
		// makes the MysteryBag menu case do nothing.
		bagID = null;
		if (response.TryGetValue("lid", out param))
		{
			bagID = param.ToString();
		}
		if (!string.IsNullOrEmpty(bagID))
		{
			loader.Add("mbag/" + bagID);
		}

		if (response.TryGetValue("guildname", out param))
		{
			var guildNameText = param.ToString();
			if (string.IsNullOrEmpty(guildNameText))
			{
                guildNameText = Localization.Get("GLD_NOT_BELONG");
			}
			guildNameLabel.text = guildNameText;
		}
		// Pending guild applications take priority over chat. With applycnt 2 and unreadcnt 5 the
		// badge shows "!"; with applycnt 0 and unreadcnt 5 it shows 5.
		if (response.TryGetValue("applycnt", out param) && 0 < int.Parse(param.ToString()))
		{
            guildNoticeNumPrefab.Init("!");
        }
        else
		{
			var guildChatNoticeNum = 0;
			if (response.TryGetValue("unreadcnt", out param))
			{
				guildChatNoticeNum = int.Parse(param.ToString());
			}
            guildNoticeNumPrefab.Init(guildChatNoticeNum);
        }

        if (response.TryGetValue("announce_cnt", out param))
		{
			unreadAnnounceNoticeNumPrefab.Init(int.Parse(param.ToString()));
		}

		if (response.TryGetValue("miko_present_cnt", out param))
		{
			mikoPresentNoticeNumPrefab.Init(int.Parse(param.ToString()));
		}

		if (response.TryGetValue("loginbonus", out param))
		{
			foreach (var data in (param as object[]))
			{
				loginBonusDatas.Add(data as IDictionary<string, object>);
			}
		}
		if (response.TryGetValue("weeklogin", out param))
		{
			weeklyBonusDatas = param as Dictionary<string, object>;
		}

		if (response.TryGetValue("sp_loginbonus", out param))
		{
			isShowSpecialLoginBonus = int.Parse(param.ToString()) == 1;
		}

		// Stored for OnCloseWeeklyBonus and ShowLastPopups, which decide when the review popup may
		// appear.
		if (response.TryGetValue("reviewpop", out param))
		{
			isReviewPopup = int.Parse(param.ToString()) == 1;
		}
		if (response.TryGetValue("firstreview", out param))
		{
			isFirstReviewPopup = int.Parse(param.ToString()) == 1;
		}

		if (response.TryGetValue("qpt_rec_sec", out param))
		{
			SceneManager.instance.GetHeader().qpt_rec_sec = int.Parse(param.ToString());
		}

		if (response.TryGetValue("event_info", out param))
		{
			evInfo = param as IDictionary<string, object>;

			var evid = String.Empty;
			if (evInfo.TryGetValue("eventid", out param))
			{
				evid = param.ToString();
				// The event's large banner bundle is queued only when the event data has no
				// "banner_url" key.
				if (!evInfo.ContainsKey("banner_url"))
				{
					loader.Add(Commons.AssetBundleNameUtility.GetEventLargeBanner(int.Parse(evid)));
				}
			}
		}

		_subHeader.Init(loader, response);

		if (response.TryGetValue("protect_result", out param))
		{
			isProtectResult = int.Parse(param.ToString()) == 1;
		}

		// Queues the navigator voice bundle ending in "_710". OnLoadAsset builds the same name to
		// pull the clip out, so the two formats must stay equal.
		loader.Add(string.Format("voice/{0}_710", MonoSingleton<DataManager>.instance.playerData.naviid));

		shareEventInfoData = null;
		if (response.TryGetValue("share_info", out param))
		{
			shareEventInfoData = new ShareEvent.ShareInfo(param as IDictionary<string, object>);

			// A small-banner bundle is queued only when the share info has no image URL.
			if (string.IsNullOrEmpty(shareEventInfoData.imgurl))
			{
				loader.Add(Commons.AssetBundleNameUtility.GetEventSmallBanner(shareEventInfoData.evid));
			}
		}

		if (response.TryGetValue("is_invitateble", out param))
		{
			isActivateInvitation = int.Parse(param.ToString()) == 1;
		}

		if(response.TryGetValue("cpvoice", out param))
		{
            campaignVoice = new CampaignVoice(Footer.TYPE.HOME, param as IDictionary<string, object>, loader);
        }

		if(response.TryGetValue("cpvoice_announce", out param))
		{
			campaignVoiceAnnounce = new CampaignVoice(param as IDictionary<string, object>, loader);
		}

		var yamiBanner = string.Empty;
		var yamiPurchaseArea = 0;
		if (response.TryGetValue("yami_banner", out param))
		{
			yamiBanner = param.ToString();
		}
		if (response.TryGetValue("yami_spine", out param))
		{
			yamiPurchaseArea = int.Parse(param.ToString());
		}
		shopEntrance.Init(loader, imgLoader, yamiBanner, yamiPurchaseArea);

		if (response.TryGetValue("bs_data", out param))
		{
			// Both entrances share one data object. Tapping the back entrance plays the front
			// one's effect, and the front one's callback changes to the BattleShip scene in NORMAL
			// mode.
			var battleShip = new MyPageBattleShipEntrance.Data(param as IDictionary<string, object>);
			battleShipBack.AddAsset(loader, battleShip, delegate()
			{
				battleShipFront.ExecuteGotoBattleShipEffect();
			});
			battleShipFront.AddAsset(loader, battleShip, delegate ()
			{
				SceneManager.instance.ChangeScene(SceneId.BattleShip, BattleShip.BattleShip.BattleShipType.NORMAL);
			});
		}

		{
			// The list is rebuilt on every home response, and the contact button is visible only
			// while at least one message is queued.
			contactInfo.Clear();

			if (response.TryGetValue("contact_list", out param))
			{
				foreach (var contactData in param as object[])
				{
					contactInfo.Add(new ContactInfo(contactData as IDictionary<string, object>));
				}
			}
			contactButton.gameObject.SetActive(contactInfo.Count > 0);
		}

		// The comeback-quest popup is prepared only on a title boot; OnCloseAddedScene shows it in
		// that same case.
		if (isFromtitle)
		{
			if (response.TryGetValue("comeback_quest", out param))
			{
				comebackQuestPopup.Init(loader, param as IDictionary<string, object>);
			}
		}
		{
			// A missing "bg_setting" hands bgSetting an empty dictionary rather than null.
			IDictionary<string, object> bgData = new Dictionary<string, object>();
			if (response.TryGetValue("bg_setting", out param))
			{
				bgData = param as IDictionary<string, object>;
			}
			bgSetting.Init(loader, bgData);
		}

		var events = new List<Home.EventSummary>();
		{
			var expireSeconds = 0f;

			if (response.TryGetValue("events", out param))
			{
				foreach (var a in (param as object[]))
				{
					events.Add(new Home.EventSummary(a as IDictionary<string, object>));
				}
			}
			if (response.TryGetValue("expire", out param))
			{
				expireSeconds = float.Parse(param.ToString());
			}

			// Outside a title boot the balloon is cleared, so OnLoadAsset starts no balloon
			// download.
			if (isFromtitle && response.TryGetValue("balloon", out param))
			{
				balloonInfo = new BalloonInfo(param as IDictionary<string, object>);
			}
			else
			{
				balloonInfo = null;
			}

			// Without this key currentAction keeps its previous value, which starts as
			// ACTION_ID_SHOW_PICKUP.
			if (response.TryGetValue("login_popup_switching", out param))
			{
				currentAction = (MyPage.LoginPopupSwitching)int.Parse(param.ToString());
			}

			eventPopupView.Setup(events, loader, expireSeconds);
		}

		// Set replaces any earlier onLoad handler, such as OnLoadFavCharIcon, so this load ends in
		// OnLoadAsset.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

	/// <summary>
	/// Shows only the oldest message. After a "yes", OnReceiveContact removes it, so the next tap
	/// shows the following one.
	/// </summary>
	public void OnTapContact()
	{
		if (contactInfo.Count > 0)
		{
			contactPopup.Show(contactInfo[0].title, contactInfo[0].comment, OnContactClosed);
		}
	}

	/// <summary>
	/// Any answer other than "yes" keeps the message queued. The count check covers a list that
	/// emptied while the popup was open.
	/// </summary>
	private void OnContactClosed(object obj)
	{
		if (obj.ToString() != "yes")
			return;
		if (contactInfo.Count == 0)
			return;

		SceneManager.instance.GetFooter().SetActiveButton(Footer.TYPE.HOME);

		var service = new ProtocolService.DefaultService();
		service.url = "home/contact/read/";
		service.onRecieveResponse += OnReceiveContact;
		service.request.param.Add("number", contactInfo[0].number.ToString());
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	/// <summary>
	/// Drops the head of the list whatever the reply holds, and hides the button once none remain.
	/// </summary>
	public void OnReceiveContact(ProtocolService.ProtocolServiceBase service)
	{
		SceneManager.instance.HideLoading();

		if (contactInfo.Count == 0) return;

		contactInfo.RemoveAt(0);
		if (contactInfo.Count == 0)
		{
			contactButton.gameObject.SetActive(false);
		}
	}

	public void OnLoadAsset()
	{
		var voicename = string.Format("{0}_710", MonoSingleton<DataManager>.instance.playerData.naviid);
		// Uses the same "{naviid}_710" name queued in OnReceiveHome; the clip is played by the
		// "Dranonex" menu case.
		dranonexVoice = loader.LoadObject("voice/" + voicename, voicename) as AudioClip;

		// reviewMode 0 shows lobiChatBtn; any other value shows helpBtn instead.
		if (MonoSingleton<ProtocolManager>.instance.reviewMode == 0)
		{
			lobiChatBtn.SetActive(true);
			helpBtn.SetActive(false);
		}
		else
		{
			lobiChatBtn.SetActive(false);
			helpBtn.SetActive(true);
		}

		main.gameObject.SetActive(true);

		bgSetting.Show();

		// The entrances run OnLoadAsset before the sub-header checks below, because the darkness
		// banner check reads whether shopEntrance ended up active.
		shopEntrance.OnLoadAsset();
		battleShipBack.OnLoadAsset();
		battleShipFront.OnLoadAsset();

		// When the shop entrance is visible, the darkness banner is hidden as redundant; otherwise
		// the banner becomes the way into ShopDarkness.
		if (_subHeader.usingDarknessBanner)
		{
			if (shopEntrance.gameObject.activeSelf)
			{
				_subHeader.HideDarknessBanner();
			}
			else
			{
				_subHeader.onTapDarknessBanner = new EventDelegate(delegate ()
					{
						SceneManager.instance.ChangeScene(SceneId.ShopDarkness, null);
					});
			}
		}
		// A battleship banner replaces the back entrance, and its tap reuses the front entrance's
		// scene-change effect.
		if (_subHeader.usingBattleshipBanner)
		{
			battleShipBack.gameObject.SetActive(false);
			_subHeader.onTapBattleshipBanner = new EventDelegate(delegate ()
				{
					battleShipFront.ExecuteGotoBattleShipEffect();
				});
		}

		_subHeader.OnLoadAsset(loader, imgLoader);
		shareEventInfo.Init(loader, shareEventInfoData);

		if (favCharData != null)
		{
			myCharIcon.Init(favCharData, iconAsset);
		}
		// Shows the first party; on the first load currentPartyIndex is -1, so the characters are
		// built.
		ChangeParty(0);

		menuButtonNoticeNumPrefab.Init(noticeNumData.GetTotalNum());

		SceneManager.instance.HideLoading();

		//ボイス
		if (campaignVoiceAnnounce != null)
		{
			campaignVoiceAnnounce.OnLoadAsset(loader, false);
		}
		if (campaignVoice != null)
		{
			campaignVoice.OnLoadAsset(loader, true);
		}

		// The special login bonus scene receives OnOpenWeeklyBonus as its callback, so the weekly
		// bonus follows it; otherwise the weekly bonus step starts at once.
		if (isShowSpecialLoginBonus)
		{
			SceneManager.instance.AddScene(SceneId.SpecialLoginBonus, new SpecialLoginBonus.BootParam(OnOpenWeeklyBonus));
		}
		else
		{
			OnOpenWeeklyBonus();
		}

		eventPopupView.Init();

		noticePopup.SetActive(false);

		if (paramFromGachaAfterAction != null)
		{
			// Of the gacha-after-action kinds, only MISSION opens a scene, using the category
			// carried in the parameter.
			switch (paramFromGachaAfterAction.action)
			{
				case MypageData.bootFromGachaAfterActionParam.ActionKind.MISSION:
					SceneManager.instance.AddScene(SceneId.Mission, new Mission.BootParam(paramFromGachaAfterAction.missionCategory));
					break;

				default:
					break;
			}
		}

		if (balloonInfo != null)
		{
			StartCoroutine(DownloadBalloonImage());
		}
	}

	public void OnCloseNoticePopup()
	{
		noticePopup.SetActive(false);
	}

	/// <summary>
	/// Scene values of zero or below do nothing, so a balloon without a target scene can still be
	/// shown.
	/// </summary>
	public void OnPressBalloon()
	{
		if (balloonInfo != null &&
			(int)balloonInfo.scene > 0)
		{
			SceneManager.instance.ChangeScene(balloonInfo.scene);
		}
	}

	/// <summary>
	/// Shows the balloon text and fetches its banner from the server domain plus the filtered
	/// banner path. On a network or HTTP error it logs, sets a null texture and leaves the texture
	/// object active. Without a banner it hides the texture and sets the label height to 170.
	/// Reposition runs last so the table lays out after these size changes.
	/// </summary>
	private IEnumerator DownloadBalloonImage()
	{
		if (balloonInfo == null)
		{
			noticePopup.SetActive(false);
			yield break;
		}

		noticePopup.SetActive(true);
		noticeLabel.text = balloonInfo.info;

		if (!string.IsNullOrEmpty(balloonInfo.banner))
		{
			noticeTexture.gameObject.SetActive(true);
			Texture2D tex = null;
			using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(MonoSingleton<ProtocolManager>.instance.GetDomain() + CommonURL.Filter(balloonInfo.banner)))
			{
				yield return www.SendWebRequest();

				if (www.isNetworkError || www.isHttpError)
				{
					Debug.LogError("www Error:" + www.error);
				}
				else
				{
					tex = ImageLoader.GetTexture2DFromBytes(www.downloadHandler.data);
				}
			}
			noticeTexture.mainTexture = tex;
		}
		else
		{
			noticeTexture.mainTexture = null;
			noticeTexture.gameObject.SetActive(false);
			noticeLabel.height = 170;
		}

		noticeTable.Reposition();
	}

	private void OnOpenWeeklyBonus()
	{
		// The click mask blocks taps while the login popups chain. It is cleared in
		// OnCloseWeeklyBonus, or in OnCloseAddedScene when Announce or EventPopup closes.
		loginBonusClickMask.SetActive(true);
		if (weeklyBonusDatas != null)
		{
			SceneManager.instance.AddScene(SceneId.WeeklyBonus, weeklyBonusDatas);
		}
		else
		{
			OnCloseWeeklyBonus();
		}
	}

	private bool isReviewPopup;
	private bool isFirstReviewPopup;

	/// <summary>
	/// On a title boot with no login bonuses, it adds Announce or EventPopup according to
	/// currentAction. Whenever bonuses exist, the LoginBonus scene gets currentAction to run
	/// afterwards. Otherwise a non-title boot may add the protect-result popup, which leaves
	/// isPopupShown false. So with reviewpop 1, a non-title boot without bonuses still shows the
	/// review popup.
	/// </summary>
	private void OnCloseWeeklyBonus()
	{
		bool isPopupShown = false;

		if (isFromtitle)
		{
			ApplicationManager.instance.RequestRefreshToken();

			if (DataManager.instance.campaignData != null)
			{
				SceneManager.instance.AddScene(SceneId.CampaignPresent, null);
			}

			if (loginBonusDatas.Count == 0)
			{
				loginBonusClickMask.SetActive(false);

				switch (currentAction)
				{
					case LoginPopupSwitching.ACTION_ID_SHOW_PICKUP:
						SceneManager.instance.AddScene(SceneId.Announce, unreadAnnounceNoticeNumPrefab);
						break;

					case LoginPopupSwitching.ACTION_ID_SHOW_CURRENT_EVENT:
						SceneManager.instance.AddScene(SceneId.EventPopup, null);
						break;

					default:
						SceneManager.instance.AddScene(SceneId.Announce, unreadAnnounceNoticeNumPrefab);
						break;
				}

				isPopupShown = true;
			}
		}

		if (loginBonusDatas.Count > 0)
		{
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			SceneManager.instance.AddScene(SceneId.LoginBonus, new LoginBonus.BootParam
				{
					loginBonusDatas = loginBonusDatas,
					unreadAnnounceNoticeNumPrefab = unreadAnnounceNoticeNumPrefab,
					afterLoginAction = currentAction,
				});

			isPopupShown = true;
		}
		else
		{
			loginBonusClickMask.SetActive(false);

			if (!isFromtitle)
			{
				if (isProtectResult)
				{
					SceneManager.instance.AddScene(SceneId.ProtectResultPopup, new ProtectEvent.ProtectResultPopup.BootParam(null));
				}
			}
		}

		if (!isPopupShown)
		{
			if (isReviewPopup)
			{
				reviewPopup.Show(isFirstReviewPopup);
			}
		}
	}

	/// <summary>
	/// Only the closing of LoginBonus, Announce or EventPopup continues the chain. On a title boot,
	/// the comeback-quest popup closes into either the protect-result popup, with ShowLastPopups as
	/// its callback, or ShowLastPopups directly. Otherwise only the protect-result popup may be
	/// added.
	/// </summary>
	public void OnCloseAddedScene(object param)
	{
		var scene = param as SceneRoot;
		if (scene != null)
		{
			bool isWait = false;
			switch (scene.sceneId)
			{
				case SceneId.LoginBonus:
					isWait = true;
					break;

				case SceneId.Announce:
					isWait = true;
					loginBonusClickMask.SetActive(false);
					break;

				case SceneId.EventPopup:
					isWait = true;
					loginBonusClickMask.SetActive(false);
					break;

				default:
					break;
			}

			if (isWait)
			{
				if (isFromtitle)
				{
					comebackQuestPopup.Show(delegate (object dummy)
						{
							if (isProtectResult)
							{
								SceneManager.instance.AddScene(SceneId.ProtectResultPopup, new ProtectEvent.ProtectResultPopup.BootParam(ShowLastPopups));
							}
							else
							{
								ShowLastPopups();
							}
						});
				}
				else
				{
					if (isProtectResult)
					{
						SceneManager.instance.AddScene(SceneId.ProtectResultPopup, new ProtectEvent.ProtectResultPopup.BootParam(null));
					}
				}
			}
		}
	}

    /// <summary>
    /// Review and invitation are exclusive here: the invitation check runs only when no review
    /// popup is due.
    /// </summary>
    private void ShowLastPopups()
	{
		if (isReviewPopup)
		{
			reviewPopup.Show(isFirstReviewPopup);
		}
		else
		{
			InvitationCheck();
		}
	}

	/// <summary>
	/// Repeating the current index does nothing. An empty party hides the whole character root.
	/// Otherwise slots fill in order; with 3 slots and a 2-character party, slots 0 and 1 are
	/// initialised and slot 2 is hidden.
	/// </summary>
	internal void ChangeParty(int idx)
	{
		if (currentPartyIndex != idx)
		{
			currentPartyIndex = idx;

			var party = parties.Get(idx);
			if (party.is_empty)
			{
				_chara.SetActive(false);
			}
			else
			{
				for (var i = 0; i < characters.Count; i++)
				{
					var chara = characters[i];
					if (i < party.chars.Count)
					{
						chara.chara.gameObject.SetActive(true);
						chara.chara.data = party.chars[i];
						chara.chara.Init(loader, chara.index, chara.flip);
					}
					else
					{
						chara.chara.gameObject.SetActive(false);
					}
				}
				_chara.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Changes only the object itself and its direct children, and only those on layer `from`;
	/// deeper descendants keep their layer.
	/// </summary>
	private void SetCharacterLayer(GameObject go, int from, int to)
	{
		if (go.layer == from)
		{
			go.layer = to;
		}
		foreach (Transform child in go.transform)
		{
			if (child.gameObject.layer == from)
			{
				child.gameObject.layer = to;
			}
		}
	}

	/// <summary>
	/// A target without master data returns true without selecting anything. While a different
	/// character is active, compared by GameObject name, it returns false, so selecting another
	/// requires DeselectCharacter first.
	/// </summary>
	public bool SelectCharacter(MypageCharacter target)
	{
		if (target.data.master == null)
		{
			return true;
		}
		if (activeChar != null && activeChar.gameObject.name != target.gameObject.name)
		{
			return false;
		}

		if (activeChar != null && activeChar.gameObject.name != target.gameObject.name)
		{
			activeChar = null;
		}

		// Fills the info panel, darkens the ground behind the mask and leaves only the target
		// highlighted before recording it as active.
		_chardata.Set(loader, target.data);
		ShowCharacterInfo();
		_mask.SetActive(true);
		_ground.color = Color.gray;
		SetActiveCharacter(target);
		activeChar = target;

		return true;
	}

	/// <summary>
	/// With a target, every other character turns gray and loses its collider, so only the target
	/// takes taps; null restores all of them.
	/// </summary>
	private void SetActiveCharacter(MypageCharacter active)
	{
		foreach (var c in characters)
		{
			if (active != null)
			{
				if (active == c.chara)
				{
					c.chara.widget.color = Color.white;
					c.chara.collider.enabled = true;
				}
				else
				{
					c.chara.widget.color = Color.gray;
					c.chara.collider.enabled = false;
				}
			}
			else
			{
				c.chara.widget.color = Color.white;
				c.chara.collider.enabled = true;
			}
		}
	}

	public void DeselectCharacter()
	{
		if (activeChar != null) activeChar = null;
		SetActiveCharacter(null);
		_mask.SetActive(false);
		_ground.color = Color.white;
		HideCharacterInfo();
	}

	/// <summary>
	/// The sub-header, shop entrance and back battleship entrance are hidden while the info panel
	/// covers the page.
	/// </summary>
	public void ShowCharacterInfo()
	{
		if (!showchar)
		{
			_charBg.SetActive(true);
			_charInfo.SetActive(true);
			_subHeader.gameObject.SetActive(false);

			shopEntrance.gameObject.SetActive(false);
			battleShipBack.gameObject.SetActive(false);

			showchar = true;
		}
	}

	public void HideCharacterInfo()
	{
		if (showchar)
		{
			_charBg.SetActive(false);
			_charInfo.SetActive(false);
			_subHeader.gameObject.SetActive(true);

			shopEntrance.ReShow();
			battleShipBack.ReShow();
			// Repeats the rule from OnLoadAsset so ReShow does not bring back the entrance that
			// the battleship banner replaces.
			if (_subHeader.usingBattleshipBanner)
			{
				battleShipBack.gameObject.SetActive(false);
			}

			showchar = false;
		}
	}

	public void OnOpenSubMenu()
	{
		// The submenu calls back into UpdateMenuNoticeNum so the menu badge follows counts read
		// there.
		_submenu.callbackChangeNoticeNum = UpdateMenuNoticeNum;
		_submenu.Show(noticeNumData, isActivateInvitation);
	}

	/// <summary>
	/// Unlike the "Dranonex" case in OnPressMenu, this path plays no voice clip.
	/// </summary>
	public void OnPressDranonex(GameObject go)
	{
		SceneManager.instance.ChangeScene(SceneId.Dranonex);
	}

	public void OnPressNews(GameObject go)
	{
		// Plays the announcement campaign voice only when the home response provided one.
		if (campaignVoiceAnnounce != null)
		{
			campaignVoiceAnnounce.Play();
		}
		SceneManager.instance.AddScene(SceneId.Announce, unreadAnnounceNoticeNumPrefab);
	}

	public void OnPressBox(GameObject go)
	{
		SceneManager.instance.AddScene(SceneId.Present);
	}

	public void OnPressEvent(GameObject go)
	{
		SceneManager.instance.AddScene(SceneId.EventPopup);
	}

	public void OnPressDetail()
	{
		// Does nothing until a character has been selected through SelectCharacter.
		if (activeChar != null)
		{
			SceneManager.instance.AddScene(SceneId.CharacterDetail, new CharacterDetailData.BootParam
				{
					parent = null,
					mid = activeChar.data.mid,
					cid = activeChar.data.cid
				});
		}
	}

	/// <summary>
	/// Builds the debug runtime URL from the server domain, the session id and the escaped
	/// simulator path, logs it and opens it outside the app. OnClickBanner sends every banner tap
	/// here whatever the banner is.
	/// </summary>
	public void OnOpenSimulatorWindow()
	{
		var domain = MonoSingleton<ProtocolManager>.instance.GetDomain();
		var sessionId = MonoSingleton<ProtocolManager>.instance.GetSessionId();
		var simulatorUrl = domain + "debug/runtime/?session=" + sessionId + "&url=" + WWW.EscapeURL("debug/runtime/simulator/");
		Debug.Log(simulatorUrl);
		Application.OpenURL(simulatorUrl);
	}

	public void OnClickBanner(Banner banner)
	{
		OnOpenSimulatorWindow();
	}

	public void OnPressMenu(GameObject obj)
	{
		var name = obj.name;
		// Dispatches on the tapped GameObject's name; unknown names are ignored.
		switch (name)
		{
			case "MyChar":
				SceneManager.instance.AddScene(SceneId.CharacterProfile);
				break;

			case "Guild":
				SceneManager.instance.ChangeScene(SceneId.GuildEntry);
				break;

			case "Ranking":
				SceneManager.instance.AddScene(SceneId.Ranking);
				break;

			case "Dranonex":
				SoundManager.instance.PlayVoice(dranonexVoice);
				SceneManager.instance.ChangeScene(SceneId.Dranonex);
				break;

			case "LobiChat":
				CommunityBridge.officialCommunityHandler();
				break;

			case "Mission":
				SceneManager.instance.AddScene(SceneId.Mission);
				break;

			case "MysteryBag":
				if (!string.IsNullOrEmpty(bagID))
				{
					SceneManager.instance.AddScene(SceneId.MysteryBag, bagID);
				}
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// Acts only when there is no favourite yet or the card id changed. A new master id needs new
	/// icon bundles, so the loader is cleared and reloaded with OnLoadFavCharIcon as the only
	/// onLoad handler; the same master id just re-initialises the icon.
	/// </summary>
	public void OnCloseCharacterProfile(object obj)
	{
		var data = obj as CharacterIconBase.Data;
		if (favCharData == null ||
			favCharData.cid != data.cid)
		{
			if (favCharData == null)
			{
				favCharData = new MypageData.FavCharData();
			}

			var currentMId = favCharData.mid;
			favCharData.cid = data.cid;
			favCharData.mid = data.mid;
			favCharData.rare = data.rare;
			favCharData.attr = data.attr;
			favCharData.awake = data.awake;
			if (currentMId != data.mid)
			{
				loader.Clear();
				iconAsset.AddLoadMasterId(favCharData.mid);
				EventDelegate.Set(loader.onLoad, OnLoadFavCharIcon);
				SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
				loader.Load(true);
			}
			else
			{
				myCharIcon.Init(favCharData, iconAsset);
			}
		}
	}

	private void OnLoadFavCharIcon()
	{
		myCharIcon.Init(favCharData, iconAsset);
		SceneManager.instance.HideLoading();
	}

	public void UpdateMenuNoticeNum()
	{
		menuButtonNoticeNumPrefab.Init(noticeNumData.GetTotalNum());
	}

	/// <summary>
	/// Parts are split on "_": position 0 sets the present badge and position 1 the cleared-mission
	/// badge. Non-numeric or extra parts are skipped, so "3_x_7" sets presents to 3, leaves
	/// missions alone and ignores 7.
	/// </summary>
	public void RenewHomeNumNoticeBadge(string noticeStr)
	{
		var numStrArray = noticeStr.Split(new string[] { "_" }, StringSplitOptions.None);
		var noticeNumPrefabsArray = new NoticeNumPrefab[]
		{
			presentNoticeNumPrefab,
			clearedMissionNoticeNumPrefab,
		};
		for (int i = 0; i < numStrArray.Length; ++i)
		{
			int number;
			if (int.TryParse(numStrArray[i], out number) && noticeNumPrefabsArray.Length > i)
			{
				noticeNumPrefabsArray[i].Init(number);
			}
		}
	}

	public void OnPressExit()
	{
		exitPopup.Show(OnExitCallback);
	}

	private void OnExitCallback(object obj)
	{
		// Only a "yes" answer quits the application.
		if (obj.ToString() == "yes")
		{
			Application.Quit();
		}
	}

	/// <summary>
	/// Called directly from ShowLastPopups or as a popup callback whose argument is ignored. The
	/// reply's "format" string gets a newline as its {0} argument and is shown through the Alert
	/// scene.
	/// </summary>
	public void InvitationCheck(object dummy = null)
	{
		// The invitation request is sent only while an inviter id is stored. It is cleared once the
		// server answers, with or without an alert, so the alert appears once.
		if (string.IsNullOrEmpty(DataManager.instance.invitaterHoid)) return;

		var service = new ProtocolService.DefaultService();
		service.url = "invitation/access/";
		service.request.param.Add("hoid", DataManager.instance.invitaterHoid);
		service.onRecieveResponse += (response) =>
		{
			var resultParams = response.responseObject.param;
			object work;
			SceneManager.instance.HideLoading();
			if (resultParams.TryGetValue("format", out work))
			{
				Alert.cautionDesc = string.Format(work.ToString(), Environment.NewLine);
				SceneManager.instance.AddScene(SceneId.Alert);
			}
			DataManager.instance.invitaterHoid = null;
		};
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}
}
