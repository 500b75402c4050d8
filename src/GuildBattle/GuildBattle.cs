//
// ギルドバトル画面
//
namespace GuildBattle
{
	using UnityEngine;
	using System.Collections.Generic;
	using System.Linq;
	using UniRx;

/// <summary>
/// Runs the guild battle screen. It requests entry data, loads assets and builds the icons, then
/// polls the server for status while the main panel is active. Results from the popups are turned
/// into server requests, and any non-zero result code leaves for the finish scene.
/// </summary>
public class GuildBattle : MonoBehaviour
{
	/// <summary>
	/// Pairs a source icon and a destination icon with a point value.
	/// </summary>
	public class PointInfo
	{
		public GuildIcon from;
		public GuildIcon to;
		public int point;

		public PointInfo(GuildIcon from, GuildIcon to, int point)
		{
			this.from = from;
			this.to = to;
			this.point = point;
		}
	}

	/// <summary>
	/// Selects what the log list shows; the field starts at CHAT, the first member.
	/// </summary>
	public enum LOGTYPE
	{
		CHAT,
		BATTLE,
	}

	/// <summary>
	/// Pairs an asset bundle name with the Spine animation played from it.
	/// </summary>
	public class SpineInfo
	{
		public string name;
		public string anim;

		public SpineInfo(string name, string anim)
		{
			this.name = name;
			this.anim = anim;
		}
	}

	/// <summary>
	/// Cap on kept battle log entries; OnReceiveUpdate drops the oldest entries beyond it.
	/// </summary>
	static int MAXLOG = 100;

	[SerializeField] AssetBundleLoader loader;
	[SerializeField] GameObject mainPanel;
	[SerializeField] UITexture bgTexture;
	[SerializeField] GameObject maskPanel;
	[SerializeField] GameObject container;
	[SerializeField] GameObject prefab;

	[SerializeField] GuildBattleConfirm confirmPopup;
	[SerializeField] GuildBattleSelect selectPopup;
	[SerializeField] GuildBattleChain chainPopup;
	[SerializeField] GuildBattleResult resultPopup;
	[SerializeField] GuildBattleMiracleResult miraclePopup;
	[SerializeField] GuildBattleMember memberPopup;
	[SerializeField] GuildBattleDetail deailPopup;
	[SerializeField] GuildBattleItem itemPopup;
	[SerializeField] BattleLoader battleLoader;
	[SerializeField] UILabel remainLabel;

	[SerializeField] VariableList itemList;
	[SerializeField] LogItem itemPrefab;
	[SerializeField] UISlider slider;
	[SerializeField] UILabel logLabel;
	[SerializeField] GameObject indicator;

	/// <summary>
	/// Slot 0 is treated as the player's own guild: UpdateGuildData moves the own gid to index 0 of
	/// each guild list, and the select popup gets guilds[0] as the attacker.
	/// </summary>
	[SerializeField] List<GuildIcon> guilds = new List<GuildIcon>();
	[SerializeField] List<CharaIconInfo> charIcons = new List<CharaIconInfo>();

	CharacterIconAsset iconAsset;
	/// <summary>
	/// Also acts as a busy flag: while it is non-null, Update does not poll and UpdateStatus
	/// returns false. Battles and miracles assign a placeholder service to pause polling, and their
	/// close handlers set it back to null.
	/// </summary>
	ProtocolService.DefaultService polingService;
	int groundId = 64;
	/// <summary>
	/// Polling starts once Time.time passes prevTime + updateDuration; setting prevTime to 0 makes
	/// the next Update poll at once.
	/// </summary>
	float prevTime;
	float updateDuration = 5.0f;
	LOGTYPE logType;
	/// <summary>
	/// The opponent icon picked in OnPressGuildIcon, read later when the confirm popup closes.
	/// </summary>
	GuildIcon targetIcon;
	List<SpineUtility.SpineAsset> spineAsset = new List<SpineUtility.SpineAsset>();

	[System.Serializable]
	public class CharaIconInfo
	{
		public PlainCharacterIcon icon;
		public UISlider slider;
		public GameObject battle;
	}

	BattleExecute battleData;
	[HideInInspector] public BattleEntry entryData;
	[HideInInspector] public GuildStatus guildStatus;

	/// <summary>
	/// Indexed by the integer value of GuildIcon.homeType, so the order here must match that enum;
	/// spineAsset is filled in the same order.
	/// </summary>
	List<SpineInfo> spineInfo = new List<SpineInfo>()
	{
		new SpineInfo("guild/battle/phome", "guildicon_p"),
		new SpineInfo("guild/battle/ehome", "guildicon_p"),
	};

	List<IVariableListItem> listItems = new List<IVariableListItem>();
	List<BattleLog> battleLog = new List<BattleLog>();
	/// <summary>
	/// Time.time scaled and truncated, used to throttle UpdateCoolTime and UpdateRemainTime.
	/// </summary>
	long lastUpdateCTime;
	long lastUpdateReamin;
	/// <summary>
	/// Scroll value restored when the battle log is rebuilt; 1.0 is used for a freshly loaded log.
	/// </summary>
	float lastSlider = 1.0f;

	/// <summary>
	/// The panel stays hidden until OnLoadAsset runs, and Update does nothing while it is hidden.
	/// </summary>
	void Awake()
	{
		mainPanel.SetActive(false);
		indicator.gameObject.SetActive(false);
		polingService = new ProtocolService.DefaultService();
	}

	/// <summary>
	/// Sends the entry request with pgid "0". The connect overlay stays up until OnLoadAsset or an
	/// error path hides it.
	/// </summary>
	public void OnStartScene(object param)
	{
		itemList.Reset();
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guildbattle/entry/";
		service.onRecieveResponse += OnReceiveEntry;
		service.request.param.Add("pgid", "0");
		service.isLoading = false;
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
		ProtocolManager.Request(service);
	}

	void OnReceiveEntry(ProtocolService.ProtocolServiceBase service)
	{
		entryData = new BattleEntry(service.responseObject.param);
		// A non-zero result code skips asset loading and leaves for the finish scene.
		if (entryData.rcode != 0)
		{
			SceneManager.instance.HideLoading(0.0f, false);
			FinishGuildBattle();
			return;
		}
		// The icon asset helper is created once and reused on later entries.
		if (iconAsset == null) iconAsset = new CharacterIconAsset(loader);
		// The loader is cleared, then queued with the background, icons for characters with a
		// non-zero mid, and the Spine bundles; OnLoadAsset reads the same keys back.
		loader.Clear();
		loader.Add("battle_bg/battle_bg_" + groundId.ToString());
		foreach (BattleChara chara in entryData.chara)
		{
			if (chara.mid != 0) iconAsset.AddLoadMasterId(chara.mid);
		}
		foreach (SpineInfo si in spineInfo)
		{
			loader.Add(si.name);
		}
		loader.Load();
	}

	/// <summary>
	/// Builds the screen from the loaded assets and entryData, then opens the polling gate by
	/// clearing polingService and stamping prevTime, so the first poll comes updateDuration seconds
	/// later.
	/// </summary>
	public void OnLoadAsset()
	{
		SceneManager.instance.HideLoading(0.0f, false);
		mainPanel.SetActive(true);
		foreach (SpineInfo si in spineInfo)
		{
			spineAsset.Add(new SpineUtility.SpineAssetDirect(si.name, "skeleton"));
		}
		for (int i = 0; i < guilds.Count; i++)
		{
			int home = (int)guilds[i].homeType;
			guilds[i].Init(loader, spineAsset[home], spineInfo[home].anim, 1);
		}
		bgTexture.mainTexture = loader.LoadObject("battle_bg/battle_bg_" + groundId.ToString(), "bg.png") as Texture2D;
		for (int i = 0; i < charIcons.Count; i++)
		{
			// Icon slots beyond the number of entry characters are initialised with null data.
			if (i < entryData.chara.Count)
			{
				charIcons[i].icon.Init(entryData.chara[i], iconAsset);
			}
			else
			{
				charIcons[i].icon.Init(null, iconAsset);
			}
		}
		// Both guild lists get the own guild moved to the front before icons are bound, so slot 0
		// shows the player.
		UpdateGuildData(entryData, entryData.guild);
		UpdateGuildData(entryData, entryData.status.guild);
		guildStatus = entryData.status;
		// 初回
		SetupGuildIcon(entryData.guild);
		EnableIconAllow(false);
		UpdateGuildIcon(entryData.status.guild, null);
		EnableIconAllow(true);
		lastSlider = 1.0f;
		UpdateLog();
		polingService = null;
		prevTime = Time.time;
	}

	/// <summary>
	/// Toggles the log mode and clears the list. Battle mode fetches the full log from the server
	/// before rebuilding; chat mode rebuilds at once.
	/// </summary>
	public void OnPressLogButton()
	{
		if (logType == LOGTYPE.BATTLE)
		{
			logType = LOGTYPE.CHAT;
		}
		else
		{
			logType = LOGTYPE.BATTLE;
		}
		itemList.Reset();
		if (logType == LOGTYPE.BATTLE)
		{
			RequestBattleLog();
		}
		else
		{
			UpdateLog();
		}
	}

	void RequestBattleLog()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guildbattle/log/";
		service.onRecieveResponse += OnReceiveBattleLog;
		service.isLoading = false;
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
		ProtocolManager.Request(service);
	}

	/// <summary>
	/// The "logs" value is read as an object array, and each element's string form becomes one
	/// BattleLog. If the key is missing, the log is left empty.
	/// </summary>
	void OnReceiveBattleLog(ProtocolService.ProtocolServiceBase service)
	{
		SceneManager.instance.HideLoading(0.0f, false);
		battleLog.Clear();
		object obj;
		if (service.responseObject.param.TryGetValue("logs", out obj))
		{
			foreach (object log in obj as object[])
			{
				battleLog.Add(new BattleLog(log.ToString()));
			}
		}
		lastSlider = 1.0f;
		UpdateLog();
	}

	void UpdateLog()
	{
		// The label shows the key for the other mode, the one the button switches to. Chat mode
		// rebuilds an empty list with no reset hook.
		if (logType == LOGTYPE.CHAT)
		{
			logLabel.text = Localization.Get("CMN_LOG");
			itemList.onReset = null;
			itemList.Init(new List<IVariableListItem>(), itemPrefab.gameObject, 8);
		}
		else
		{
			logLabel.text = Localization.Get("CMN_CHAT");
			listItems.Clear();
			float pos = 0.0f;
			bool first = true;
			foreach (BattleLog item in battleLog)
			{
				// Four pixels of spacing are added to each row. The first row's centre is at half
				// its height and each later row sits lower by half the previous row's height plus
				// half its own; e.g. heights 40 and 60 give positions 20 and -30.
				int height = itemPrefab.CalcHeight(item.text) + 4;
				ListItem li = new ListItem(item.time, item.text);
				if (first == true)
				{
					pos = height / 2.0f;
					first = false;
				}
				else
				{
					pos -= height / 2.0f;
				}
				li.size = height;
				li.pos = pos;
				pos -= height / 2.0f;
				listItems.Add(li);
			}
			// The slider value is set before Init so a rebuilt list keeps its scroll position.
			slider.value = lastSlider;
			itemList.onReset = OnReset;
			itemList.Init(listItems, itemPrefab.gameObject, 20);
		}
	}

	/// <summary>
	/// Reset hook for recycled rows; it blanks their time and text so old log lines do not show.
	/// </summary>
	void OnReset(GameObject go)
	{
		LogItem item = go.GetComponent<LogItem>();
		if (item != null)
		{
			item.time = string.Empty;
			item.text = string.Empty;
		}
	}

	/// <summary>
	/// Moves the entry whose gid equals the player's gid to index 0 in place and keeps the others
	/// in order; for example, [A, B, Self, C] becomes [Self, A, B, C]. With no match, the list is
	/// unchanged.
	/// </summary>
	void UpdateGuildData(BattleEntry entry, List<GuildInfo> guild)
	{
		GuildInfo selfInfo = null;
		// 自分の位置の調整
		foreach (var info in guild)
		{
			if (info.gid == entry.gid)
			{
				selfInfo = info;
				break;
			}
		}
		if (selfInfo != null)
		{
			guild.Remove(selfInfo);
			guild.Insert(0, selfInfo);
		}
	}

	/// <summary>
	/// Returns false without sending while a request is pending. In battle mode it sends log "1" so
	/// the response carries new log lines, and the indicator stays on until the response arrives.
	/// </summary>
	bool UpdateStatus()
	{
		if (polingService != null) return false;
		polingService = new ProtocolService.DefaultService();
		polingService.url = "guildbattle/status/";
		polingService.onRecieveResponse += OnReceiveUpdate;
		polingService.request.param.Add("log", logType == LOGTYPE.BATTLE ? "1" : "0");
		polingService.isLoading = false;
		ProtocolManager.Request(polingService);
		indicator.gameObject.SetActive(true);
		return true;
	}

	/// <summary>
	/// On success it replaces guildStatus, reorders the list, refreshes the icons, plays moves and
	/// appends log lines. On failure it returns before clearing polingService, so polling stays
	/// blocked while the scene changes.
	/// </summary>
	void OnReceiveUpdate(ProtocolService.ProtocolServiceBase service)
	{
		indicator.gameObject.SetActive(false);
		BattleStatus status = new BattleStatus(service.responseObject.param);
		if (status.rcode == 0)
		{
			// ギルドの順位変更の処理
			guildStatus = status.status;
			UpdateGuildData(entryData, guildStatus.guild);
			UpdateGuildIcon(guildStatus.guild, guildStatus.move);

			// バトルログがあれば出す
			if (logType == LOGTYPE.BATTLE)
			{
				if (guildStatus.log.Count > 0)
				{
					battleLog.AddRange(guildStatus.log);
					// Keeps the newest MAXLOG entries; for example, 95 existing plus 10 new makes
					// 105, so the first 5 are skipped.
					if (battleLog.Count > MAXLOG) battleLog = battleLog.Skip(battleLog.Count - MAXLOG).Take(MAXLOG).ToList();
					// Captures the current scroll value so the rebuilt list does not jump.
					lastSlider = slider.value;
					UpdateLog();
				}
			}
		}
		else
		{
			FinishGuildBattle();
			return;
		}
		polingService = null;
		prevTime = Time.time;
	}

	/// <summary>
	/// Maps slot i to ginfo[i]. A slot with no entry or with gid 0 is hidden and given gid 0.
	/// </summary>
	void SetupGuildIcon(List<GuildInfo> ginfo)
	{
		for (int i = 0; i < guilds.Count; i++)
		{
			GuildIcon icon = guilds[i];
			if (i < ginfo.Count && ginfo[i].gid != 0)
			{
				icon.gameObject.SetActive(true);
				GuildInfo info = ginfo[i];
				icon.info = info;
				icon.gid = info.gid;
				icon.name = info.name;
				icon.rank = info.rank;
				icon.miracle = info.efid != 0;
			}
			else
			{
				icon.gameObject.SetActive(false);
				icon.gid = 0;
			}
		}
	}

	/// <summary>
	/// Refreshes only slots that are already active, so a slot hidden here or in SetupGuildIcon
	/// stays hidden. Moves are played after the gids are written because MovePoint finds icons by
	/// gid.
	/// </summary>
	void UpdateGuildIcon(List<GuildInfo> ginfo, List<MoveInfo> minfo)
	{
		for (int i = 0; i < guilds.Count; i++)
		{
			GuildIcon icon = guilds[i];
			if (icon.gameObject.activeSelf == true && i < ginfo.Count && ginfo[i].gid != 0)
			{
				icon.gameObject.SetActive(true);
				GuildInfo info = ginfo[i];
				icon.info = info;
				icon.gid = info.gid;
				icon.point = info.point;
				icon.rank = info.rank;
				icon.SetAnimation(info.anim);
				icon.miracle = info.efid != 0;
				icon.chain = info.chain;
			}
			else
			{
				icon.gameObject.SetActive(false);
				icon.gid = 0;
			}
		}
		// 移動の演出
		if (minfo != null)
		{
			foreach (var move in minfo)
			{
				MovePoint(move.from, move.to);
			}
		}
	}

	void EnableIconAllow(bool enable)
	{
		foreach (var icon in guilds)
		{
			icon.enableArrow = enable;
		}
	}

	/// <summary>
	/// Cancels any pending poll, hides the overlay and switches to the finish scene.
	/// </summary>
	void FinishGuildBattle()
	{
		SceneManager.instance.HideLoading(0.0f, false);
		Clear();
		SceneManager.instance.ChangeScene(SceneId.GuildBattleFinish, null);
	}

	void Clear()
	{
		if (polingService != null) polingService.isCancel = true;
		SceneManager.instance.HideLoading(0.0f, false);
	}

	/// <summary>
	/// Dispatches on the pressed GameObject's name; unknown names are ignored.
	/// </summary>
	public void OnPressButton(GameObject go)
	{
		switch (go.name)
		{
		case "member":
			memberPopup.Show(null);
			break;
		case "item":
			itemPopup.Show(this, OnCloseItemUse);
			break;
		case "home":
			Clear();
			SceneManager.instance.ChangeScene(SceneId.MyPage, null);
			break;
		}
	}

	void OnCloseItemUse(object obj)
	{
		string ret = obj.ToString();
		if (ret == "exit")
		{
			FinishGuildBattle();
		}
	}

	/// <summary>
	/// An icon named "0" opens the detail popup. Names "1" to "4" remember the icon and open the
	/// confirm popup, and any other name does nothing.
	/// </summary>
	public void OnPressGuildIcon(GuildIcon icon)
	{
		switch (icon.gameObject.name)
		{
		case "0":
			deailPopup.Show(OnCloseDetail, icon, this);
			break;
		case "1":
		case "2":
		case "3":
		case "4":
			targetIcon = icon;
			confirmPopup.Show(OnCloseConfirm, targetIcon);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// "battle" or "chain" opens the select popup in that mode, with slot 0 against the stored
	/// target. "exit" ends the screen, and anything else is ignored.
	/// </summary>
	void OnCloseConfirm(object obj)
	{
		string command = obj.ToString();
		switch (command)
		{
		case "battle":
			if (targetIcon != null)
			{
				selectPopup.Show(GuildBattleSelect.MODE.BATTLE, OnCloseSelect, this, guilds[0], targetIcon);
			}
			break;
		case "chain":
			if (targetIcon != null)
			{
				selectPopup.Show(GuildBattleSelect.MODE.CHAIN, OnCloseSelect, this, guilds[0], targetIcon);
			}
			break;
		case "exit":
			FinishGuildBattle();
			break;
		}
	}

	/// <summary>
	/// An empty result does nothing and "exit" ends the screen. Any other string is sent as the
	/// efid of an effect start request.
	/// </summary>
	void OnCloseDetail(object obj)
	{
		string command = obj.ToString();
		if (string.IsNullOrEmpty(command) == false)
		{
			if (command != "exit")
			{
				ProtocolService.DefaultService service = new ProtocolService.DefaultService();
				service.url = "guildbattle/effect/start/";
				service.onRecieveResponse += OnReceiveMiracle;
				service.request.param.Add("efid", command);
				service.isLoading = false;
				SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
				ProtocolManager.Request(service);
			}
			else
			{
				FinishGuildBattle();
			}
		}
	}

	/// <summary>
	/// If the response has no rcode, nothing further happens. On "0", polling is paused with a
	/// placeholder service and the move particles under container are destroyed before the miracle
	/// popup opens.
	/// </summary>
	void OnReceiveMiracle(ProtocolService.ProtocolServiceBase service)
	{
		SceneManager.instance.HideLoading(0.0f, false);
		object code;
		if (service.responseObject.param.TryGetValue("rcode", out code))
		{
			if (code.ToString() != "0")
			{
				FinishGuildBattle();
			}
			else
			{
				polingService = new ProtocolService.DefaultService();
				NGUITools.DestroyChildren(container.transform);
				miraclePopup.Show(OnFinisheMiracle);
			}
		}
	}

	/// <summary>
	/// Resumes polling; prevTime 0 makes the next Update poll at once.
	/// </summary>
	void OnFinisheMiracle()
	{
		polingService = null;
		prevTime = 0.0f;
	}

	void OnCloseSelect(object obj)
	{
		string command = obj.ToString();
		switch (command)
		{
		case "battle":
			StartBattle();
			break;
		case "chain":
			StartChain();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Sends nothing unless both the confirm popup's gid and the select popup's pid are non-zero.
	/// </summary>
	void StartChain()
	{
		if (confirmPopup.selectGid != 0 && selectPopup.selectPid != 0)
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "guildbattle/chain/";
			service.onRecieveResponse += OnReceiveChain;
			service.request.param.Add("gid", confirmPopup.selectGid.ToString());
			service.request.param.Add("pid", selectPopup.selectPid.ToString());
			service.isLoading = false;
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
			ProtocolManager.Request(service);
		}
	}

	void OnReceiveChain(ProtocolService.ProtocolServiceBase service)
	{
		SceneManager.instance.HideLoading(0.0f, false);
		BattleChain chain = new BattleChain(service.responseObject.param);
		if (chain.rcode == 0)
		{
			chainPopup.Show(OnCloseSlot, chain);
		}
		else
		{
			FinishGuildBattle();
		}
	}

	void OnCloseSlot()
	{
	}

	/// <summary>
	/// Uses the same gid and pid guard as StartChain, but posts to the battle endpoint.
	/// </summary>
	void StartBattle()
	{
		if (confirmPopup.selectGid != 0 && selectPopup.selectPid != 0)
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "guildbattle/battle/";
			service.onRecieveResponse += OnReceiveBattle;
			service.request.param.Add("gid", confirmPopup.selectGid.ToString());
			service.request.param.Add("pid", selectPopup.selectPid.ToString());
			service.isLoading = false;
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
			ProtocolManager.Request(service);
		}
	}

	/// <summary>
	/// On success it pauses polling, clears the move particles and starts the battle from the
	/// response's direct data.
	/// </summary>
	void OnReceiveBattle(ProtocolService.ProtocolServiceBase service)
	{
		SceneManager.instance.HideLoading(0.0f, false);
		battleData = new BattleExecute(service.responseObject.param);
		if (battleData.rcode == 0)
		{
			polingService = new ProtocolService.DefaultService();
			NGUITools.DestroyChildren(container.transform);
			battleLoader.BattleStart(battleData.direct, 0.0f, 0.0f);
		}
		else
		{
			FinishGuildBattle();
		}
	}

	/// <summary>
	/// Raises the mask at once and opens the result popup on the next frame through UniRx.
	/// </summary>
	public void OnEndBattle()
	{
		maskPanel.SetActive(true);
		Observable.NextFrame().Subscribe(_ =>
		{
			ResultPopup();
		});
	}

	void ResultPopup()
	{
		resultPopup.Show(battleData, OnCloseResult);
	}

	/// <summary>
	/// Drops the mask and resumes polling with an immediate poll.
	/// </summary>
	void OnCloseResult()
	{
		maskPanel.SetActive(false);
		polingService = null;
		prevTime = 0.0f;
	}

	/// <summary>
	/// Truncating Time.time × 2 changes the key every half second; for example, 3.2 s and 3.4 s
	/// both give 6 and the second call returns early, while 3.5 s gives 7. A cooltime of at least 1
	/// shows the battle marker, and a lower one shows the slider with that value. Slots with mid 0
	/// hide both.
	/// </summary>
	void UpdateCoolTime()
	{
		if (guildStatus == null) return;
		// 2回/1sec
		long t = (long)(Time.time * 2);
		if (lastUpdateCTime == t) return;
		lastUpdateCTime = t;
		for (int i = 0; i < charIcons.Count; i++)
		{
			// Party entries past the icon count are ignored, and icons past the party count are
			// left as they are.
			if (i < guildStatus.party.Count)
			{
				PartyInfo info = guildStatus.party[i];
				CharaIconInfo icon = charIcons[i];
				if (icon.icon.data.mid != 0)
				{
					float ct = info.cooltime;
					if (ct >= 1.0f)
					{
						if (icon.battle.gameObject.activeSelf == false)
						{
							icon.battle.gameObject.SetActive(true);
							icon.slider.gameObject.SetActive(false);
						}
					}
					else
					{
						if (icon.slider.gameObject.activeSelf == false)
						{
							icon.battle.gameObject.SetActive(false);
							icon.slider.gameObject.SetActive(true);
						}
						icon.slider.value = ct;
					}
				}
				else
				{
					if (icon.battle.gameObject.activeSelf == true) icon.battle.gameObject.SetActive(false);
					if (icon.slider.gameObject.activeSelf == true) icon.slider.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Refreshes five times per second using the same truncation trick. For example, 90061 s uses
	/// the days format (1), 3700 s the hours format (1), and 125 s the minutes and seconds format
	/// (2, 5); zero or less shows the end text.
	/// </summary>
	void UpdateRemainTime()
	{
		if (guildStatus == null) return;
		// 5回/1sec
		long t = (long)(Time.time * 5);
		if (lastUpdateReamin == t) return;
		lastUpdateReamin = t;
		float remain = guildStatus.GetRemain();
		if (remain > 0)
		{
			System.TimeSpan time = System.TimeSpan.FromSeconds(remain);
			if (time.Days > 0)
			{
				remainLabel.text = Localization.Format("CMN_REMAIN2_DAYS_FORMAT", time.Days);
			}
			else if (time.Hours > 0)
			{
				remainLabel.text = Localization.Format("CMN_REMAIN2_HOURS_FORMAT", time.Hours);
			}
			else
			{
				remainLabel.text = Localization.Format("CMN_REMAIN2_TIME_FORMAT", time.Minutes, time.Seconds);
			}
		}
		else
		{
			remainLabel.text = Localization.Get("CMN_REMAIN_END");
		}
	}

	void Update()
	{
		if (mainPanel.activeSelf == false) return;
		UpdateRemainTime();
		UpdateCoolTime();
		// Polls only after updateDuration has elapsed and when no request or pause placeholder is
		// held.
		if (Time.time > (prevTime + updateDuration) && polingService == null)
		{
			UpdateStatus();
		}
	}

	/// <summary>
	/// Returns the first slot whose gid matches, or null if none does.
	/// </summary>
	GuildIcon GetIcon(long gid)
	{
		foreach (var icon in guilds)
		{
			if (icon.gid == gid)
			{
				return icon;
			}
		}
		return null;
	}

	/// <summary>
	/// Spawns a particle under container that leaves from the source icon. After 0.4 s it reaches a
	/// random point on a 30-unit circle around the source, then arrives at the target 0.4 to 0.6 s
	/// later. If either gid has no slot, nothing is spawned.
	/// </summary>
	void MovePoint(long fromGid, long toGid)
	{
		GuildIcon from = GetIcon(fromGid);
		GuildIcon to = GetIcon(toGid);
		if (from == null || to == null) return;

		GameObject go = NGUITools.AddChild(container, prefab);
		ParticleAnimation pa = go.GetComponent<ParticleAnimation>();

		List<ParticleAnimation.Data> path = new List<ParticleAnimation.Data>();
		float time = 0.0f;
		path.Add(new ParticleAnimation.Data(from.transform.localPosition, time));
		time += 0.4f;
		float base_r = 30.0f;
		float r = 2.0f * Mathf.PI * Random.Range(0.0f, 1.0f);
		float x = Mathf.Cos(r) * base_r + from.transform.localPosition.x;
		float y = Mathf.Sin(r) * base_r + from.transform.localPosition.y;
		path.Add(new ParticleAnimation.Data(new Vector3(x, y, 0.0f), time));

		time += Random.Range(0.4f, 0.6f);
		path.Add(new ParticleAnimation.Data(to.transform.localPosition, time));

		go.gameObject.SetActive(true);
		pa.Play(path, null);
	}
}
}
