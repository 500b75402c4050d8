/*
 * Drives the guild management menu. It gates each action by the viewer's guild-master or
 * sub-master role and opens the matching popup or member list. SetActiveMasterMenu must be called
 * with home data and loaders first, because every click handler reads the role flags and the list
 * flows reuse the stored loader. Three of the list actions (sub master, approval, delegate master)
 * post "guild/member/" with a fixed type, and invite-user posts it with the type and level bounds
 * given to OnRequestInviteUser. Each response either shows a removed-from-guild dialog or refills
 * the shared loader through homeData and, once assets load, opens memberList or userList in a mode
 * chosen by the calling flow.
 */
using UnityEngine;

/// <summary>
/// ギルドメインメニュー
/// </summary>
public class GuildHomeMasterMenu : MonoBehaviour {
	[SerializeField]
	GameObject	normalMenu;

	[SerializeField]
	GuildHomeMemberList			memberList;

	[SerializeField]
	GuildHomeUserList			userList;

	[SerializeField]
	GuildHomeSearchInviteUser	searchUser;

	[SerializeField]
	GuildHomeNameSettingPopup	nameSetting;

	[SerializeField]
	GuildHomePolicySettingPopup	policySetting;

	[SerializeField]
	GuildHomeNoticeSettingPopup	noticeSetting;

	[SerializeField]
	GuildHomeBreakup			guildBreakup;
	
	[SerializeField]
	UISprite	subMasterBtn;

	[SerializeField]
	UISprite	inviteUserBtn;

	[SerializeField]
	UISprite	approvalBtn;

	[SerializeField]
	UISprite	nameSettingBtn;

	[SerializeField]
	UISprite	policySettingBtn;

	[SerializeField]
	UISprite	noticeSettingBtn;

	[SerializeField]
	UISprite	delegateMasterBtn;

	[SerializeField]
	UISprite	battleSettingBtn;

	[SerializeField]
	UISprite	breakUpBtn;

	[SerializeField]
	NoticeNumPrefab	menuApplyNoticeNumPrefab;

	[SerializeField]
	GuildMessageDialog	msgDialog;


	/// <summary>
	/// Keeps the last non-null value passed in, and each list flow clears and refills its loader
	/// before loading.
	/// </summary>
	BonusData.Loaders	loaders;
	/// <summary>
	/// Holds the role flags and the apply count, and each list response writes member data into it.
	/// The click handlers read it without a null check.
	/// </summary>
	GuildData.GuildHomeData	homeData;

	/*
	 * public
	 */
	public void SetActiveMasterMenu(bool actFlag, BonusData.Loaders loaders = null, GuildData.GuildHomeData data = null) {
		// Activation happens even when loaders or data are null, and in that case the previously
		// stored values stay in use.
		this.gameObject.SetActive(actFlag);

		if (loaders != null) {
			this.loaders = loaders;
		}

		if (data != null) {
			homeData = data;

			// These buttons are master-only, so a sub master also loses their long tap.
			if (!data.isGuildMaster) {
				subMasterBtn.gameObject.GetComponent<Commons.LongTap>().isEnabled = false;
				delegateMasterBtn.gameObject.GetComponent<Commons.LongTap>().isEnabled = false;
				breakUpBtn.gameObject.GetComponent<Commons.LongTap>().isEnabled = false;
				nameSettingBtn.gameObject.GetComponent<Commons.LongTap>().isEnabled = false;
			}

			// These buttons need master or sub-master rights, so they lose their long tap only for
			// ordinary members.
			if (!data.isGuildMaster && !data.isGuildMasterSub) {
				inviteUserBtn.gameObject.GetComponent<Commons.LongTap>().isEnabled = false;
				approvalBtn.gameObject.GetComponent<Commons.LongTap>().isEnabled = false;
				policySettingBtn.gameObject.GetComponent<Commons.LongTap>().isEnabled = false;
				noticeSettingBtn.gameObject.GetComponent<Commons.LongTap>().isEnabled = false;
				battleSettingBtn.gameObject.GetComponent<Commons.LongTap>().isEnabled = false;
			}
			
			// 通知数表示
			if (data != null) {
				// The menu's notice badge shows the count returned by GetApplyCount.
				menuApplyNoticeNumPrefab.Init(data.GetApplyCount());
			}
		}
	}

	/*
	 * events
	 */
	public void OnClickMasterMenuSubMaster() {
		// 権限がない
		if (!homeData.isGuildMaster) {
			return;
		}

		// The member list is fetched with type 0. The delegate-master flow sends the same request
		// but handles the response differently.
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/member/";
		service.request.param.Add("type", 0);
		service.onRecieveResponse += OnReceiveMasterMenuSubMaster;
		service.isLoading = false;  // インディケータは出さない
		
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}
	
	public void OnClickMasterMenuInviteUser() {
		// 権限がない
		if (!homeData.isGuildMaster && !homeData.isGuildMasterSub) {
			return;
		}

		// 検索フォームを表示する
		this.gameObject.SetActive(false);
		// The menu hides itself and passes this instance to the search form.
		searchUser.Show(this);
	}

	/// <summary>
	/// Sends the given type and level bounds as is. When no bounds are given, both are sent as 0.
	/// </summary>
	public void OnRequestInviteUser(int type, int lvMin = 0, int lvMax = 0) {
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/member/";
		service.request.param.Add("type", type);
		service.request.param.Add("lvmin", lvMin);
		service.request.param.Add("lvmax", lvMax);
		service.onRecieveResponse += OnReceiveMasterMenuInviteUser;
		service.isLoading = false;  // インディケータは出さない
		
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnClickMasterMenuApproval() {
		// 権限がない
		if (!homeData.isGuildMaster && !homeData.isGuildMasterSub) {
			return;
		}
		
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/member/";
		// Type 2 fetches the list used for approval.
		service.request.param.Add("type", 2);
		service.onRecieveResponse += OnReceiveMasterMenuApproval;
		service.isLoading = false;  // インディケータは出さない
		
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnClickMasterMenuNameSetting() {
		// ギルド名を変えられるのはマスターだけ
		if (!homeData.isGuildMaster) {
			return;
		}

		// The popup receives the shared home data directly.
		nameSetting.Show(homeData);
	}

	public void OnClickMasterMenuPolicySetting() {
		// 権限がない（サブまでOK）
		if (!homeData.isGuildMaster && !homeData.isGuildMasterSub) {
			return;
		}

		policySetting.Show(homeData);
	}

	public void OnClickMasterMenuNoticeSetting() {
		// 権限がない（サブまでOK）
		if (!homeData.isGuildMaster && !homeData.isGuildMasterSub) {
			return;
		}

		noticeSetting.Show(homeData);
	}

	public void OnClickMasterDelegateMaster() {
		// 権限がない（マスターのみOK）
		if (!homeData.isGuildMaster) {
			return;
		}
		
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/member/";
		service.request.param.Add("type", 0);
		service.onRecieveResponse += OnReceiveMasterMenuDelegateMaster;
		service.isLoading = false;  // インディケータは出さない
		
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnClickMasterMenuBattleSetting() {
		// 権限がない（サブまでOK）
		if (!homeData.isGuildMaster && !homeData.isGuildMasterSub) {
			return;
		}
	}

	public void OnClickMasterMenuBreakup() {
		// 権限がない（マスターOK）
		if (!homeData.isGuildMaster) {
			return;
		}

		// Breakup needs master rights, matching the long tap disabled in SetActiveMasterMenu.
		guildBreakup.Show();
	}

	public void OnClickReturn() {
		// The normal menu is reactivated before this menu hides.
		normalMenu.SetActive(true);
		this.gameObject.SetActive(false);
	}

	public void OnReceiveMasterMenuSubMaster(ProtocolService.ProtocolServiceBase service) {
		// Old OK handlers are cleared so that only the handler added for this response runs.
		msgDialog.onOkBtn.Clear();

		var parameters = service.responseObject.param;
		
		object val;
		EventDelegate ed;
		int retcode = 0;
		if (parameters.TryGetValue("status", out val)) {
			retcode = int.Parse(val.ToString());
		}

		// The loading screen is hidden here, because this branch returns without starting the
		// asset load that would otherwise hide it.
		if (retcode != 0) {
			// ギルドより除名通知
			ed = new EventDelegate(this, "OnClickDialogOkToEntry");
			msgDialog.onOkBtn.Add(ed);

			msgDialog.Init("サブマスター任命", "ギルドより除名されました");
			msgDialog.gameObject.SetActive(true);

			// ロード表示を切る
			MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
			return;
		}

		// The shared loader is emptied, and then SetGuildMemberInfo fills homeData and queues what
		// the response needs.
		loaders.loader.Clear();
		homeData.SetGuildMemberInfo(loaders, parameters);

		// EventDelegate.Set replaces any callback left by an earlier flow, so only this flow's
		// list opens when loading ends.
		EventDelegate.Set(loaders.loader.onLoad, this.OnLoadMasterMenuSubMaster);
		loaders.loader.Load(true);
	}

	void OnLoadMasterMenuSubMaster() {
		// The loading screen stays visible across the asset load and is hidden only once the list
		// has been set up.
		memberList.Init(loaders, homeData, 5);

		// ロード表示を切る
		MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
	}

	public void OnReceiveMasterMenuInviteUser(ProtocolService.ProtocolServiceBase service) {
		msgDialog.onOkBtn.Clear();
		
		var parameters = service.responseObject.param;
		
		object val;
		EventDelegate ed;
		int retcode = 0;
		if (parameters.TryGetValue("status", out val)) {
			retcode = int.Parse(val.ToString());
		}

		if (retcode != 0) {
			// ギルドより除名通知
			ed = new EventDelegate(this, "OnClickDialogOkToEntry");
			msgDialog.onOkBtn.Add(ed);

			msgDialog.Init("メンバー勧誘", "ギルドより除名されました");
			msgDialog.gameObject.SetActive(true);

			// ロード表示を切る
			MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
			return;
		}
		
		loaders.loader.Clear();
		homeData.SetGuildMemberInfo(loaders, parameters);
		
		EventDelegate.Set(loaders.loader.onLoad, this.OnLoadMasterMenuInviteUser);
		loaders.loader.Load(true);		
	}
	
	void OnLoadMasterMenuInviteUser() {
		// The invite flow opens userList instead of memberList.
		userList.Init(loaders, homeData, 4);
		
		// ロード表示を切る
		MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
	}

	public void OnReceiveMasterMenuApproval(ProtocolService.ProtocolServiceBase service) {
		msgDialog.onOkBtn.Clear();
		
		var parameters = service.responseObject.param;
		
		object val;
		EventDelegate ed;
		int retcode = 0;
		if (parameters.TryGetValue("status", out val)) {
			retcode = int.Parse(val.ToString());
		}

		if (retcode != 0) {
			// ギルドより除名通知
			ed = new EventDelegate(this, "OnClickDialogOkToEntry");
			msgDialog.onOkBtn.Add(ed);
			
			msgDialog.Init("メンバー承認", "ギルドより除名されました");
			msgDialog.gameObject.SetActive(true);

			// ロード表示を切る
			MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
			return;
		}
		
		loaders.loader.Clear();
		homeData.SetGuildMemberInfo(loaders, parameters);
		
		EventDelegate.Set(loaders.loader.onLoad, this.OnLoadMasterMenuApproval);
		loaders.loader.Load(true);
	}

	public void OnReceiveMasterMenuDelegateMaster(ProtocolService.ProtocolServiceBase service) {
		msgDialog.onOkBtn.Clear();
		
		var parameters = service.responseObject.param;
		
		object val;
		EventDelegate ed;
		int retcode = 0;
		if (parameters.TryGetValue("status", out val)) {
			retcode = int.Parse(val.ToString());
		}

		if (retcode != 0) {
			// ギルドより除名通知
			ed = new EventDelegate(this, "OnClickDialogOkToEntry");
			msgDialog.onOkBtn.Add(ed);

			msgDialog.Init("マスター権委譲", "ギルドより除名されました");
			msgDialog.gameObject.SetActive(true);

			// ロード表示を切る
			MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
			return;
		}
		
		loaders.loader.Clear();
		homeData.SetGuildMemberInfo(loaders, parameters);
		
		EventDelegate.Set(loaders.loader.onLoad, this.OnLoadMasterMenuDelegateMaster);
		loaders.loader.Load(true);
	}

	void OnLoadMasterMenuApproval() {
		// Opens the approval list in its own mode.
		memberList.Init(loaders, homeData, 2);
		
		// ロード表示を切る
		MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
	}

	void OnLoadMasterMenuDelegateMaster() {
		// The delegate flow uses the same request as sub master but opens the list in its own
		// mode.
		memberList.Init(loaders, homeData, 6);
		
		// ロード表示を切る
		MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
	}

	public void OnClickDialogOkToEntry() {
		// The dialog is hidden before the scene change.
		msgDialog.gameObject.SetActive(false);
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry, null);
	}

	void OnEnable() {
		// Each time the menu is activated, every long-tap button's scale is reset to one.
		foreach (var lt in this.GetComponentsInChildren<Commons.LongTap>()) {
			lt.transform.localScale = Vector3.one;
		}
	}
}
