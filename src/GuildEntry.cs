/*
 * Runs the guild entry screen. OnStartScene requests "guild/", and OnReceiveEntry either moves to
 * GuildHome or loads the background, navigator and tutorial assets, after which OnLoadAsset shows
 * the main view and plays the opening. Search, scout and guild creation each send a request whose
 * handler opens a popup over popupBase, or, on a nonzero status, passes the response to
 * JoinedGuild. reloadFlag links these steps: a successful join or create sets it, and
 * OnClickDialogOk then reruns OnStartScene.
 */
using System.Collections.Generic;
using GuildData;
using UnityEngine;
public class GuildEntry : MonoBehaviour
{
	[SerializeField]
	public AssetBundleLoader loader;

	[SerializeField]
	private GameObject main;

	[SerializeField]
	private UITexture bgTexture;

	[SerializeField]
	private GameObject popupBase;

	[SerializeField]
	private GuildNavi naviChar;

	[SerializeField]
	private GameObject mainBG;

	[SerializeField]
	private GameObject mainUI;

	[SerializeField]
	private UISprite spriteScout;

	[SerializeField]
	private GuildPopupSearch popupSaerch;

	[SerializeField]
	private GuildPopupSearchList popupSearchList;

	[SerializeField]
	private GuildPopupScoutList popupScoutList;

	[SerializeField]
	private GuildPopupDetail popupDetail;

	[SerializeField]
	public GuildPopupCreateName popupCreateName;

	[SerializeField]
	public GuildPopupCreatePolicy popupCreatePolicy;

	[SerializeField]
	public GuildPopupCreateConfirm popupCreateConfirm;

	[SerializeField]
	public GameObject guildPrefab;

	[SerializeField]
	private UIPlayAnimation openingAnim;

	[SerializeField]
	private TweenRotation gear1;

	[SerializeField]
	private TweenRotation gear2;

	[SerializeField]
	private GameObject uiMask;

	[SerializeField]
	private GuildMessageDialog msgDialog;

	[SerializeField]
	private TutorialGuide tutorialGuide;

	public BonusData.Loaders loaders;

	private GuildEntryData entryData;

	/// <summary>
	/// Set by a successful join or create, and cleared at the start of each search or create
	/// response. OnClickDialogOk reads it to decide whether to reload.
	/// </summary>
	private bool reloadFlag;

	/// <summary>
	/// The main content and the search and name popups start hidden, while uiMask stays active
	/// until EndOpening turns it off.
	/// </summary>
	private void Awake()
	{
		reloadFlag = false;
		main.gameObject.SetActive(false);
		((Component)popupSaerch).gameObject.SetActive(false);
		((Component)popupCreateName).gameObject.SetActive(false);
		uiMask.SetActive(true);
		mainBG.SetActive(true);
		mainUI.SetActive(true);
	}

	public void OnRemoveScene()
	{
		MonoSingleton<SoundManager>.instance.StopVoice();
	}

	public void OnStartScene(object param)
	{
		MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButton(Footer.TYPE.HOME);
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "guild/";
		defaultService.onRecieveResponse += OnReceiveEntry;
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading(show: true);
	}

	/// <summary>
	/// A nonzero "status" hands the whole response to the GuildHome scene, and a missing status
	/// counts as 0. Otherwise the loader is cleared before new assets are queued, and onLoad is set
	/// before Load so that OnLoadAsset runs when loading ends.
	/// </summary>
	public void OnReceiveEntry(ProtocolService.ProtocolServiceBase service)
	{
		System.Collections.Generic.IDictionary<string, object> param = service.responseObject.param;
		int num = 0;
		if (param.TryGetValue("status", out var value))
		{
			num = int.Parse(value.ToString());
		}
		if (num != 0)
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildHome, param);
			return;
		}
		loader.Clear();
		loaders = new BonusData.Loaders(loader);
		loader.Add("common_bg/common_bg_15");
		entryData = new GuildEntryData(param);
		naviChar.AddAssets(loader, entryData.naviId, entryData.naviActions);
		DispScoutCount();
		tutorialGuide.ParseFirstGuide(loader, param);
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(isErrorMessageOn: true);
	}

	public void SetActiveMain(bool bActive)
	{
		mainBG.SetActive(bActive);
		mainUI.SetActive(bActive);
	}

	/// <summary>
	/// Ignored until the entry response has built entryData.
	/// </summary>
	public void UpdateScoutCount(int iCount)
	{
		if (entryData != null)
		{
			entryData.scoutCount = iCount;
			DispScoutCount();
		}
	}

	/// <summary>
	/// A zero, negative or unknown count hides the badge. A count of 100 or more reads "99+", so
	/// 100 shows "99+" while 99 shows "99".
	/// </summary>
	public void DispScoutCount()
	{
		if (entryData == null || entryData.scoutCount <= 0)
		{
			((Component)spriteScout).gameObject.SetActive(false);
			return;
		}
		string text;
		if (entryData.scoutCount >= 100)
		{
			text = "99+";
		}
		else
		{
			text = entryData.scoutCount.ToString();
		}
		((Component)spriteScout).GetComponentInChildren<UILabel>(includeInactive: true).text = text;
		((Component)spriteScout).gameObject.SetActive(true);
	}

	/// <summary>
	/// The texture path must match the one queued in OnReceiveEntry.
	/// </summary>
	public void OnLoadAsset()
	{
		bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_15", "bg.png") as Texture2D;
		tutorialGuide.OnLoadFirstGuide(loader, false);
		main.gameObject.SetActive(true);
		naviChar.LoadAssets(loader, "001");
		openingAnim.Play(isForward: true);
		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	/// <summary>
	/// Invoke calls EndOpening by name after half a second, so renaming that method stops the
	/// opening from finishing.
	/// </summary>
	public void OnFinishedOpening()
	{
		Invoke("EndOpening", 0.5f);
	}

	public void EndOpening()
	{
		((Behaviour)gear1).enabled = true;
		((Behaviour)gear2).enabled = true;
		uiMask.SetActive(false);
		if (tutorialGuide.isFirstGuide)
		{
			tutorialGuide.StartFirstGuide(0, isReverse: false, null);
		}
	}

	public void OnClickReturn()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
	}

	public void OnClickPopupSearch()
	{
		SetActiveMain(bActive: false);
		popupBase.gameObject.SetActive(true);
		((Component)popupSaerch).gameObject.SetActive(true);
		popupSaerch.Show(this);
	}

	/// <summary>
	/// All three searches use the "guild/search/" URL. Random search sends no fav_flg, favourite
	/// search sends 1 and scout search sends 2, and only the scout search uses its own response
	/// handler.
	/// </summary>
	public void OnClickPopupRandamSearch()
	{
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "guild/search/";
		defaultService.onRecieveResponse += OnReceivePopupSearchList;
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading(show: true);
	}

	public void OnClickPopupFavoriteSearch()
	{
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "guild/search/";
		defaultService.request.param.Add("fav_flg", 1);
		defaultService.onRecieveResponse += OnReceivePopupSearchList;
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading(show: true);
	}

	public void OnClickPopupScoutSearch()
	{
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "guild/search/";
		defaultService.request.param.Add("fav_flg", 2);
		defaultService.onRecieveResponse += OnReceivePopupScoutList;
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading(show: true);
	}

	/// <summary>
	/// A nonzero status goes to JoinedGuild, which shows a dialog only when the response carries a
	/// positive gid. With status 0 and no "guild_list" key, no popup opens and the main view stays
	/// as it was.
	/// </summary>
	public void OnReceivePopupSearchList(ProtocolService.ProtocolServiceBase service)
	{
		reloadFlag = false;
		MonoSingleton<SceneManager>.instance.HideLoading();
		System.Collections.Generic.IDictionary<string, object> param = service.responseObject.param;
		int num = 0;
		if (param.TryGetValue("status", out var value))
		{
			num = int.Parse(value.ToString());
		}
		if (num != 0)
		{
			JoinedGuild(param, "ギルド検索", "OnClickDialogOk");
		}
		else if (param.TryGetValue("guild_list", out value))
		{
			SetActiveMain(bActive: false);
			popupBase.gameObject.SetActive(true);
			((Component)popupSearchList).gameObject.SetActive(true);
			popupSearchList.Show(value, this);
		}
	}

	public void OnReceivePopupScoutList(ProtocolService.ProtocolServiceBase service)
	{
		reloadFlag = false;
		MonoSingleton<SceneManager>.instance.HideLoading();
		System.Collections.Generic.IDictionary<string, object> param = service.responseObject.param;
		int num = 0;
		if (param.TryGetValue("status", out var value))
		{
			num = int.Parse(value.ToString());
		}
		if (num != 0)
		{
			JoinedGuild(param, "スカウト", "OnClickDialogOk");
		}
		else if (param.TryGetValue("guild_list", out value))
		{
			SetActiveMain(bActive: false);
			popupBase.gameObject.SetActive(true);
			((Component)popupScoutList).gameObject.SetActive(true);
			popupScoutList.Show(value, this);
		}
	}

	/// <summary>
	/// Like the other popup openers, this hides the main view so that only popupBase and its popup
	/// show.
	/// </summary>
	public void OnClickPopupCreateName()
	{
		SetActiveMain(bActive: false);
		popupBase.gameObject.SetActive(true);
		popupCreateName.Show(this);
	}

	public void OnReceivePopupCreatePolicy()
	{
		SetActiveMain(bActive: false);
		popupBase.gameObject.SetActive(true);
		popupCreatePolicy.Show(this);
	}

	/// <summary>
	/// Reads the name and policy strings back from the earlier popups, so those must be filled in
	/// before this is called.
	/// </summary>
	public void OnReceivePopupCreateConfirm()
	{
		SetActiveMain(bActive: false);
		popupBase.gameObject.SetActive(true);
		popupCreateConfirm.Show(popupCreateName.GetGuildName(), popupCreatePolicy.GetPolicyParamStr(), popupCreatePolicy.GetPolicyBattleStr(), popupCreatePolicy.GetPolicyTensionStr(), popupCreatePolicy.GetPolicyChatStr(), this);
	}

	/// <summary>
	/// Sends the policy values, not the display strings shown in the confirm popup.
	/// </summary>
	public void OnClickPopupCreateGuild()
	{
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "guild/create/";
		defaultService.request.param.Add("name", popupCreateName.GetGuildName());
		defaultService.request.param.Add("policyparam", popupCreatePolicy.GetPolicyParamValue());
		defaultService.request.param.Add("policybtl", popupCreatePolicy.GetPolicyBattleValue());
		defaultService.request.param.Add("policytens", popupCreatePolicy.GetPolicyTensionValue());
		defaultService.request.param.Add("policychat", popupCreatePolicy.GetPolicyChatValue());
		defaultService.onRecieveResponse += OnReceivePopupCreateGuild;
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading(show: true);
	}

	/// <summary>
	/// A missing "insstatus" counts as -1 and falls to the default error. Only insstatus 0 sets
	/// reloadFlag. Values 1 and 3 send OK back to the name popup through OnErrorNGWordCreateGuild,
	/// while 2 and every other value return to the main view through OnErrorCreateGuild.
	/// </summary>
	public void OnReceivePopupCreateGuild(ProtocolService.ProtocolServiceBase service)
	{
		reloadFlag = false;
		MonoSingleton<SceneManager>.instance.HideLoading();
		System.Collections.Generic.IDictionary<string, object> param = service.responseObject.param;
		int num = 0;
		if (param.TryGetValue("status", out var value))
		{
			num = int.Parse(value.ToString());
		}
		int num2 = -1;
		if (param.TryGetValue("insstatus", out value))
		{
			num2 = int.Parse(value.ToString());
		}
		if (num != 0)
		{
			JoinedGuild(param, "ギルド結成", "OnClickDialogOk");
			return;
		}
		// EventDelegate finds the OK handler by method name, so these strings must match public
		// methods of this class.
		EventDelegate eventDelegate = new EventDelegate();
		eventDelegate.target = this;
		switch (num2)
		{
		case 0:
			reloadFlag = true;
			eventDelegate.methodName = "OnClickDialogOk";
			msgDialog.Init("ギルド結成", "ギルドを結成しました");
			break;
		case 1:
			eventDelegate.methodName = "OnErrorNGWordCreateGuild";
			msgDialog.Init("ギルド結成", "不適切な語句が含まれています");
			break;
		case 2:
			eventDelegate.methodName = "OnErrorCreateGuild";
			msgDialog.Init("ギルド結成", "所持グランが不足しています");
			break;
		case 3:
			eventDelegate.methodName = "OnErrorNGWordCreateGuild";
			msgDialog.Init("ギルド結成", "そのギルド名は\n既に使用されています");
			break;
		default:
			eventDelegate.methodName = "OnErrorCreateGuild";
			msgDialog.Init("ギルド結成", "エラーが発生しました");
			break;
		}
		// Clearing first leaves exactly one OK handler, even if the dialog was set up before.
		msgDialog.onOkBtn.Clear();
		msgDialog.onOkBtn.Add(eventDelegate);
		((Component)msgDialog).gameObject.SetActive(true);
	}

	/// <summary>
	/// Reopens the name popup so that a different name can be entered.
	/// </summary>
	public void OnErrorNGWordCreateGuild()
	{
		SetActiveMain(bActive: false);
		((Component)msgDialog).gameObject.SetActive(false);
		popupBase.gameObject.SetActive(true);
		popupCreateName.Show(this);
	}

	public void OnErrorCreateGuild()
	{
		((Component)msgDialog).gameObject.SetActive(false);
		popupBase.gameObject.SetActive(false);
		SetActiveMain(bActive: true);
	}

	/// <summary>
	/// Does nothing unless "gid" parses to a value above 0. funcName names the method the OK button
	/// calls, and every caller here passes OnClickDialogOk.
	/// </summary>
	public void JoinedGuild(System.Collections.Generic.IDictionary<string, object> data, string caption, string funcName)
	{
		long result = 0L;
		string text = string.Empty;
		if (data.TryGetValue("gid", out var value))
		{
			result = long.Parse(value.ToString());
		}
		if (data.TryGetValue("gname", out value))
		{
			text = value.ToString();
		}
		if (result > 0)
		{
			reloadFlag = true;
			EventDelegate item = new EventDelegate(this, funcName);
			msgDialog.onOkBtn.Clear();
			msgDialog.onOkBtn.Add(item);
			msgDialog.Init(caption, "ギルド" + text + "に\n加入しました");
			SetActiveMain(bActive: false);
			popupBase.gameObject.SetActive(true);
			((Component)msgDialog).gameObject.SetActive(true);
		}
	}

	public void ClosePopup()
	{
		popupBase.SetActive(false);
		SetActiveMain(bActive: true);
	}

	/// <summary>
	/// With reloadFlag set, reruns the entry request, and OnReceiveEntry then moves to GuildHome if
	/// the server returns a nonzero status.
	/// </summary>
	public void OnClickDialogOk()
	{
		((Component)msgDialog).gameObject.SetActive(false);
		popupBase.gameObject.SetActive(false);
		SetActiveMain(bActive: true);
		if (reloadFlag)
		{
			OnStartScene(null);
		}
	}
}
