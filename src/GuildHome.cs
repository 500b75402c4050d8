/*
 * Runs the guild home scene. It sends players without a guild to the entry scene, loads assets,
 * fetches the chat log and keeps a Socket.IO chat connection. Control passes from StartScene to
 * asset loading, then to OnLoadAsset, the chat-log request and OnReceiveResponse, which reveals
 * the screen and connects the socket. On connect the client registers with its session, user and
 * guild IDs, and live messages are then appended. The messages list is shared with chatRoom, and
 * calcItem chains each message's layout offset from the one before it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class GuildHome : MonoBehaviour
{
	[SerializeField] AssetBundleLoader loader;
	[SerializeField] GameObject main;
	[SerializeField] UITexture bgTexture;
	[SerializeField] GuildHomeTop guildHomeTop;
	[SerializeField] GuildHomeMenu guildHomeMenu;
	[SerializeField] GuildHomeMemberList memberList;
	 
	[SerializeField] GuildTournamentRewardsPopup tournamentRewardPopup;
	[SerializeField] Commons.LongTap eventButton;
	[SerializeField] GuildHomeEvent eventView;
	[SerializeField] GameObject topContents;
	[SerializeField] GameObject expBar;

	BonusData.Loaders loaders;
	GuildData.GuildHomeData homeData;
	public List<GuildHomeTopMessage> topMessages;

	public GuildHomeChatRoom chatRoom;
	public UIInputEx input;
	public MessageItem calcItem;
	public SocketIO.SocketIOComponent socket;
	/// <summary>
	/// The same list instance is assigned to chatRoom.messages, so anything appended here also
	/// reaches the chat room.
	/// </summary>
	List<MessageRoomData.MessageData> messages;
	/// <summary>
	/// Set when a send is tried while disconnected. OnSocketConnected clears it and retries the
	/// send.
	/// </summary>
	bool isPending;

	// Use this for initialization
	void Awake()
	{
		main.gameObject.SetActive(false);
		guildHomeTop.gameObject.SetActive(true);
		eventButton.gameObject.SetActive(false);
		socket.url = MonoSingleton<SystemSetting>.instance.chaturl;
	}

	public void OnStartScene(object param)
	{
		StartScene(param);
	}

	void StartScene(object param)
	{
		IDictionary<string, object> results = param as IDictionary<string, object>;

		object obj;
		// A missing status key leaves 0, which this method treats as not in a guild.
		int status = 0;
		// 応募状況ステータス
		if (results.TryGetValue("status", out obj))
		{
			status = int.Parse(obj.ToString());
		}

		// ギルド未加入
		if (status == 0)
		{				
			// ギルド参加画面へ
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
			return;
		}

		// アセットクリア
		loader.Clear();

		// Loaders
		loaders = new BonusData.Loaders( loader );	

		// ギルド情報取得
		if (results.TryGetValue("guildinfo", out obj))
		{
			// If guildinfo is absent, homeData stays null, yet RequestChatLog and OnSocketOpen
			// later read homeData.gid.
			homeData = new GuildData.GuildHomeData( loaders, obj as IDictionary<string, object>);
		}

		// 累計報酬
		if( results.TryGetValue("bonus_list", out obj)) {
			tournamentRewardPopup.Init(loaders, obj);
		}

		// イベント
		if (results.TryGetValue ("event", out param)) {
			// param is reused to hold the event flag. The button appears whenever the key exists,
			// but it is enabled only when the value parses to 1.
			bool status_event = int.Parse(param.ToString()) == 1;
			eventButton.gameObject.SetActive (true);
			eventButton.isEnabled = status_event;
		}

		loader.Add("common_bg/common_bg_16");

		guildHomeTop.AddAsset(loaders, homeData);

		// SocketIO
		socket.On("connect", OnSocketOpen);
		socket.On("error", OnSocketError);
		socket.On("close", OnSocketClose);

		socket.On("g connected", OnSocketConnected);
		socket.On("g message", OnSocketMessage);

		chatRoom.loaders = loaders;
		chatRoom.homeData = homeData;
		chatRoom.onSendPatternText = OnSend;

		// Set replaces any earlier onLoad callback, so the next load completion calls OnLoadAsset.
		// OnReceiveGuildMember later re-points the same loader to its own handler.
		EventDelegate.Set(loader.onLoad, new EventDelegate.Callback(OnLoadAsset));

		// アセットロード
		loader.Load(true);
	}

	public void OnLoadAsset()
	{
		bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_16", "bg.png") as Texture2D;

		// The chat log is requested only after loading, so OnReceiveResponse reveals the screen
		// once the background is set.
		RequestChatLog();

		tournamentRewardPopup.Show(false);
	}

	public void RequestChatLog()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/chatlog/";
		service.onRecieveResponse += OnReceiveResponse;
		service.request.param.Add("gid", homeData.gid);
		service.isLoading = false;
		ProtocolManager.Request(service);
	}

	public void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> results = service.responseObject.param;

		object obj = null;
		if (results.TryGetValue("messages", out obj))
		{
			// Messages whose text contains an NG word are dropped, and MessageData objects are
			// built for the rest.
			chatRoom.messages = messages = (obj as object[])
				.Where ((object o) => {
					var m = new MessageRoomData.MessageData(o as IDictionary<string, object>);
					// NGのメッセージを弾く
					if (MonoSingleton<DataManager>.instance.FindNGWord(m.msg)) {
						return false;
					}
					return true;
				})
				.Select((object o) => {
					return new MessageRoomData.MessageData(o as IDictionary<string, object>);
				}).ToList();
		}

		// Each SetupSize call takes the running offset and returns the next one, so every position
		// depends on all earlier messages.
		var y = 0f;
		foreach (var item in messages) {
			y = calcItem.SetupSize(item, y);
		}
		main.gameObject.SetActive(true);
		UpdateMessage();

		socket.Connect();

		MonoSingleton<SceneManager>.instance.HideLoading();

		guildHomeTop.OnLoadAsset(loaders, homeData);
	}

	/// <summary>
	/// 戻るボタン
	/// </summary>
	public void OnClickReturn()
	{ 
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
	}

	/// <summary>
	/// ギルドメンバーボタン
	/// </summary>
	public void OnClickGuildMember()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/member/";
		service.request.param.Add("type", 0);
		service.onRecieveResponse += OnReceiveGuildMember;
		service.isLoading = false;
		ProtocolManager.Request(service);

		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveGuildMember(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> results = service.responseObject.param;

		object obj;
		// Here any nonzero status sends the player to guild entry, the opposite test to
		// StartScene.
		int status = 0;
		// ステータス
		if (results.TryGetValue("status", out obj))
		{
			status = int.Parse(obj.ToString());
		}

		// ギルド未加入または脱退
		if (status != 0)
		{	
			// ギルド参加画面へ
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
			return;
		}

		// アセットクリア
		loaders.loader.Clear();

		// メンバー情報読み込み
		homeData.SetGuildMemberInfo(loaders, results);

		// The assets loaded by StartScene are cleared, and the member assets load through the same
		// loader, whose onLoad now points at OnLoadGuildMemberAsset.
		EventDelegate.Set(loaders.loader.onLoad, new EventDelegate.Callback(OnLoadGuildMemberAsset));

		// アセットロード
		loaders.loader.Load(true);
	}

	void OnLoadGuildMemberAsset()
	{
		memberList.Init(loaders, homeData);

		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	/// <summary>
	/// ギルドメニュー
	/// </summary>
	public void OnClickGuildMenu()
	{
		guildHomeTop.gameObject.SetActive(false);
		guildHomeMenu.ShowAndInit(loaders, homeData);
	}

	public void OnClickEventButton ()
	{
		eventView.Show (OnEventViewEvent);
	}

	/// <summary>
	/// OPEN hides the top contents and the exp bar behind the event view. RETURN hides the view and
	/// restores both, and other events are ignored.
	/// </summary>
	void OnEventViewEvent (GuildHomeEvent.EVENT ev) {
		if (ev == GuildHomeEvent.EVENT.OPEN) {
			topContents.SetActive (false);
			expBar.SetActive (false);
		} else if (ev == GuildHomeEvent.EVENT.RETURN) {
			eventView.Hide ();
			topContents.SetActive (true);
			expBar.SetActive (true);
		}
	}

	/// <summary>
	/// 送信
	/// </summary>
	public void OnSend()
	{
		// Text with an NG word raises an alert and is neither sent nor cleared from the input.
		if (MonoSingleton<DataManager>.instance.FindNGWord(input.value)) {
			Alert.cautionDesc = "　不適切な文言があるため、" + Environment.NewLine + "発言できません";
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
			return;
		}

		string send = input.value;
		// Every line-break form becomes the [rn] token. Backslashes are escaped before quotes, so
		// the backslashes added for quotes are not doubled: a"b followed by a newline becomes
		// a\"b[rn].
		send = send.Replace(Environment.NewLine, "[rn]");
		send = send.Replace("\r\n", "[rn]").Replace("\r", "[rn]").Replace("\n", "[rn]");
		send = send.Replace("\\", "\\\\").Replace("\"", "\\\"");
		// When the socket is disconnected, the text stays in the input, isPending is set and a
		// reconnect starts. OnSocketConnected then sends it.
		if (socket.IsConnected) {
			socket.Emit("g message", new JSONObject(new Dictionary<string, string>{{"text", send}}));
			input.value = string.Empty;	
		} else {
			isPending = true;
			socket.Connect ();
		}
	}

	public void OnDestroy() {
		if (socket.IsConnected) {
			socket.Emit("g disconnect");
			socket.Close();
		}
	}

	/// <summary>
	/// SocketIO 開いた
	/// </summary>
	public void OnSocketOpen(SocketIO.SocketIOEvent e) {
		// Registers with the chat server. The server's g connected reply triggers
		// OnSocketConnected.
		socket.Emit("g connected", new JSONObject(new Dictionary<string, string>{{"sessionid", MonoSingleton<ProtocolManager>.instance.GetSessionId()}, {"uid", MonoSingleton<DataManager>.instance.playerData.uid}, {"gid", homeData.gid}}));
	}

	/// <summary>
	/// SocketIO エラー
	/// </summary>
	public void OnSocketError(SocketIO.SocketIOEvent e) {
	}

	/// <summary>
	/// SocketIO 閉じた
	/// </summary>
	public void OnSocketClose(SocketIO.SocketIOEvent e) {
		socket.Emit("g disconnect");
		socket.Close();
	}

	/// <summary>
	/// SocketIO サーバに登録
	/// </summary>
	public void OnSocketConnected(SocketIO.SocketIOEvent e) {
		MonoSingleton<SceneManager>.instance.HideLoading();
		if (isPending) {
			isPending = false;
			OnSend ();
		}
	}

	/// <summary>
	/// SocketIO メッセージ受信
	/// </summary>
	public void OnSocketMessage(SocketIO.SocketIOEvent e) {
		Debug.Log("[SocketIO] Message received: " + e.name + " " + e.data);

		// Absent fields keep these defaults: uid "0", with empty text and date. uid is parsed as a
		// long, so non-numeric text throws.
		string uid = "0";
		e.data.GetField(ref uid, "uid");
		string text = string.Empty;
		e.data.GetField(ref text, "text");
		string date = string.Empty;
		e.data.GetField(ref date, "date");

		var memberData = new MessageRoomData.MessageData();
		memberData.uid = long.Parse(uid);
		memberData.msg = text;
		memberData.date = date;

		if (MonoSingleton<DataManager>.instance.FindNGWord(text)) {
			return;
		}

		// The next offset is the last message's pos minus its size, so pos -120 and size 40 give
		// -160. A missing or empty list starts again at 0 and is re-shared with chatRoom.
		if (messages != null && messages.Count > 0) {
			var last = messages.Last();
			calcItem.SetupSize(memberData, last.pos - last.size);
			messages.Add(memberData);
		} else {
			messages = new List<MessageRoomData.MessageData>();
			chatRoom.messages = messages;
			calcItem.SetupSize(memberData, 0);
			messages.Add(memberData);
		}
		UpdateMessage();
	}

	public void OnClickGuildChat()
	{
		socket.Emit("g reset unread");
	}
}
