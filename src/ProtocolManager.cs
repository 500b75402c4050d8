/*
 * Runs the client side of a message-packed HTTP protocol as a singleton: it creates or switches a
 * user, authenticates, logs in and loads master data, and sends every request through CoRequest.
 * Requests made through Request are held in _requestList until an auth/version/ check succeeds.
 * The first held request starts that check, and its response drains the list through ExecRequest.
 * CoRequest serializes sending with a ticket queue, so requests go out one at a time in the order
 * CoRequest was started; it also applies a timeout and maps the server status to
 * ProtocolResultCode. A failure other than timeout, cancel or confirm, or a throwing callback,
 * sets disableAllRequest, which stops later requests until EnableAllRequest or Reset clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MsgPack;
using System;

//
// 通信プロトコルマネージャ
//
public class ProtocolManager : MonoSingleton<ProtocolManager>
{
    //
    // 状態コード
    //
    private Queue<object>                   _waitQueue;
    /// <summary>
    /// Requests held while the version check is pending. While this list is not empty a check is
    /// already running, so AddRequest does not start a second one.
    /// </summary>
    private List<ProtocolService.ProtocolServiceBase>   _requestList;
    private NetworkReachability             internetReachability = NetworkReachability.NotReachable;
    private string                          token = string.Empty;
    /// <summary>
    /// Receives the service that failed the reachability check in CoRequest.
    /// </summary>
    private ErrorRequest                    errorRequest = new ErrorRequest();

    /// <summary>
    /// Session id from auth/login/. Once it is set, CoRequest appends it to every URL as ?session=.
    /// </summary>
    private string                          sessionid;
    /// <summary>
    /// Filtered asset root taken from the version response; Reset clears it.
    /// </summary>
    private string                          _assetRootUrl;


    /// <summary>
    /// バージョン番号取得(システム設定優先）
    /// </summary>
    private string version
    {
        get
        {
            // An empty or null system version becomes null, so CoRequest leaves "version" out of
            // the shared header rather than sending an empty value.
            string sysSetting = MonoSingleton<SystemSetting>.instance.version;
            return string.IsNullOrEmpty(sysSetting) ? null : sysSetting;
        }
    }

    //
    // getter setter
    //
    public int requestTimeout = 60;
    /// <summary>
    /// One header dictionary shared by all requests. CoRequest fills it on first use, then only
    /// refreshes filelist and counter, and adds this same instance under "_header_" to each
    /// request.
    /// </summary>
    private Dictionary<string, string> requestHeader = new Dictionary<string, string>();
    /// <summary>
    /// Sequence number sent as "counter". It rises by one per header attached and, since Reset does
    /// not touch it, keeps rising across resets.
    /// </summary>
    private uint counter = 0U;

    private bool _debugMode;
    /// <summary>
    /// Debug Mode.
    /// </summary>
    public bool debugMode
    {
        get { return _debugMode; }
        // Stores the flag first, then asks the debug window to apply it.
        set { _debugMode = value;  MonoSingleton<CommonDebugWindow>.instance.DebugModeSetting();  }
    }

    /// <summary>
    /// While set, waiting and in-flight requests are skipped and no callbacks run.
    /// </summary>
    private bool disableAllRequest = false;
    public bool isLoggedIn = false;
    public bool isVersionChecked = false;
    public int reviewMode = 0;
    public Tutorial.PHASE tutorial = Tutorial.PHASE.DONE;
    public bool isTutorial { get { return tutorial != Tutorial.PHASE.DONE; } }

    public string assetRootUrl { get { return _assetRootUrl; } }

    public GameObject uiroot;
    public GameObject confirmPrefab;

    //
    // Member
    //
    public void Reset()
    {
        disableAllRequest = false;                  // リクエスト処理のキャンセル要求フラグ
        token = string.Empty;
        sessionid       = null;
        _assetRootUrl   = null;

        MonoSingleton<SystemSetting>.instance.Restore();

        isLoggedIn            = false;
        isVersionChecked      = false;
        reviewMode            = 0;
        tutorial              = Tutorial.PHASE.DONE;

        // Emptying the shared header makes the next request rebuild it, which reads version and
        // platform again.
        requestHeader.Clear();

        // Both collections are created in OnInitialize, so Reset must not run before it.
        _waitQueue.Clear();
        _requestList.Clear();
        MonoSingleton<DataManager>.instance.Reset();

        ApplicationManager.Reset();
    }

    public void SetAcc(string acc)
    {
        MonoSingleton<DataManager>.instance.acc = acc;
    }
    public void SetPassword(string password)
    {
        MonoSingleton<DataManager>.instance.password = password;
    }
    public void SetToken(string token)
    {
        this.token = token;
    }

    /// <summary>
    /// ドメインを返す
    /// </summary>
    /// <returns></returns>
    public string GetDomain()
    {
        return MonoSingleton<SystemSetting>.instance.domain;
    }

    /// <summary>
    /// リソースドメインを返す
    /// </summary>
    /// <returns></returns>
    public string GetImageDomain()
    {
        return MonoSingleton<SystemSetting>.instance.imgDomain;
    }

    /// <summary>
    /// Creates the ticket queue and held-request list that CoRequest, AddRequest and Reset rely on.
    /// </summary>
    public override void OnInitialize()
    {
        _waitQueue      = new Queue<object>();
        _requestList    = new List<ProtocolService.ProtocolServiceBase>();
    }

    public string GetSessionId()
    {
        return sessionid;
    }

    /// <summary>
    /// 増量キャッシュ機能の動作設定取得/設定
    /// </summary>
    public static bool activeExtCache
    {
        // Stored in PlayerPrefs under "activeExtCache" as 1 or 0; an absent key means off.
        get { return PlayerPrefs.GetInt("activeExtCache", 0) == 1; }
        set
        {
            // Writes and saves only when the value actually changes.
            if (value != activeExtCache)
            {
                PlayerPrefs.SetInt("activeExtCache", value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
    }

    /// <summary>
    /// Login
    /// </summary>
    public void Login(string hoId = null, string hoPass = null)
    {
        // The requests below set isLoading false, so CoRequest does not toggle this indicator. It
        // stays up until CoInitialize or the cache prompt hides it.
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);

        // With no stored account, both hoId and hoPass given takes over an existing account
        // through change_user; otherwise a new account is created. Either response continues into
        // RequestAuth. With an account, authentication starts at once.
        if (string.IsNullOrEmpty(MonoSingleton<DataManager>.instance.acc))
        {

            activeExtCache = true;      // 初回起動時は動作設定ON

            if (!string.IsNullOrEmpty(hoId) && !string.IsNullOrEmpty(hoPass))
            {
                RequestChangeUser(hoId, hoPass);
            }
            else
            {
                RequestCreateUser();
            }

        }
        else
        {
            RequestAuth();
        }
    }

    /// <summary>
    /// ユーザー作成/認証リクエスト
    /// </summary>
    public void RequestCreateUser()
    {
        var service     = new ProtocolService.DefaultService();
        service.url     = "auth/create_user/";
        // A fresh random GUID is sent on each call.
        service.request.param.Add("uuid", System.Guid.NewGuid().ToString());
        // Added with +=, so this handler runs after the default receive callback assigned in
        // ProtocolServiceBase.
        service.onRecieveResponse   += OnRecieveResponseForCreateUser;
        service.isLoading           = false;
        Request(service);
    }

    /// <summary>
    /// ユーザー作成/認証レスポンス
    /// </summary>
    /// <param name="service"></param>
    public void OnRecieveResponseForCreateUser(ProtocolService.ProtocolServiceBase service)
    {
        object aobj = string.Empty;

        // acc
        if (service.responseObject.param.TryGetValue("acc", out aobj))
        {
            // A non-string acc becomes null through as, and that null is stored.
            SetAcc(aobj as string);
        }

        // password
        if (service.responseObject.param.TryGetValue("password", out aobj))
        {
            SetPassword(aobj as string);
        }

        // A nosave of 1 skips PlayerPrefs.Save, although acc and password were already set on
        // DataManager. int.Parse throws on a non-numeric value.
        bool nosave = false;
        if (service.responseObject.param.TryGetValue("nosave", out aobj))
        {
            nosave = int.Parse(aobj.ToString()) == 1;
        }

        if (!nosave)
        {
            PlayerPrefs.Save();
        }

        // Authentication follows at once with the credentials just stored.
        RequestAuth();
    }

    /// <summary>
    /// 認証ユーザーを変更
    /// </summary>
    public void RequestChangeUser(string hoId, string hoPass)
    {
        var service = new ProtocolService.DefaultService();
        service.url     = "auth/change_user/";
        service.request.param.Add("uuid", System.Guid.NewGuid().ToString());
        service.request.param.Add("hoid", hoId);
        service.request.param.Add("hopass", hoPass);
        service.onRecieveResponse   += OnRecieveResponseForChangeUser;
        service.isLoading           = false;
        Request(service);
    }

    /// <summary>
    /// 認証ユーザーを変更
    /// </summary>
    /// <param name="service"></param>
    public void OnRecieveResponseForChangeUser(ProtocolService.ProtocolServiceBase service)
    {
        // ステータス確認
        object aobj = string.Empty;
        // A nonzero status marks the manager logged in and returns without storing credentials or
        // authenticating. A missing or zero status continues like the create-user response.
        if (service.responseObject.param.TryGetValue("status", out aobj))
        {
            int status = int.Parse(aobj.ToString());
            if (status != 0) {
                isLoggedIn = true;
                return;
            }
        }

        // acc
        if (service.responseObject.param.TryGetValue("acc", out aobj))
        {
            SetAcc(aobj as string);
        }

        // password
        if (service.responseObject.param.TryGetValue("password", out aobj))
        {
            SetPassword(aobj as string);
        }

        bool nosave = false;
        if (service.responseObject.param.TryGetValue("nosave", out aobj))
        {
            nosave = int.Parse(aobj.ToString()) == 1;
        }

        if (!nosave)
        {
            PlayerPrefs.Save();
        }

        RequestAuth();
    }

    /// <summary>
    /// 認証リクエスト
    /// </summary>
    public void RequestAuth()
    {
        try
        {
            var service     = new ProtocolService.DefaultService();
            service.url     = "auth/direct_auth/";
            // Sends whatever acc and password DataManager holds, whether loaded from storage or
            // just set by a create or change response.
            service.request.param.Add("acc"     , MonoSingleton<DataManager>.instance.acc);
            service.request.param.Add("password", MonoSingleton<DataManager>.instance.password);
            service.onRecieveResponse   += OnRecieveResponseForAuth;
            service.isLoading           = false;
            Request(service);
        }
        catch (Exception ) { }
    }

    /// <summary>
    /// 認証コールバック
    /// </summary>
    /// <param name="service"></param>
    public void OnRecieveResponseForAuth(ProtocolService.ProtocolServiceBase service)
    {
        object aobj = string.Empty;

        // acc
        if (service.responseObject.param.TryGetValue("acc", out aobj))
        {
            SetAcc(aobj as string);
        }

        // token
        if (service.responseObject.param.TryGetValue("token", out aobj))
        {
            // The token lives only in memory, is sent by RequestLogin and is cleared by Reset.
            SetToken(aobj as string);
        }


        // ログインへ
        RequestLogin(string.Empty);
    }

    /// <summary>
    /// ログインリクエスト
    /// </summary>
    /// <param name="dummy"></param>
    public void RequestLogin(string dummy)
    {
        try
        {
            var service                 = new ProtocolService.DefaultService();
            service.url                 = "auth/login/";
            service.request.param.Add("acc", MonoSingleton<DataManager>.instance.acc);
            service.request.param.Add("token", token);
            // Reports the local extended-cache setting, e.g. "1" after a first launch has forced
            // it on.
            service.request.param.Add("extcache", activeExtCache ? "1" : "0");
            service.onRecieveResponse   += OnRecieveResponseForLogin;
            service.isLoading           = false;
            // Starts CoRequest directly rather than through Request, so login is not held behind
            // the version check. It still waits its turn in the ticket queue.
            StartCoroutine(CoRequest(service));
        }
        catch (Exception) { }
    }

    /// <summary>
    /// ログイン応答
    /// </summary>
    /// <param name="service"></param>
    public void OnRecieveResponseForLogin(ProtocolService.ProtocolServiceBase service)
    {
        object aobj = string.Empty;

        // gsessionid
        if (service.responseObject.param.TryGetValue("gsessionid", out aobj))
        {
            // Appended to the URL of every later request.
            sessionid = aobj as string;
        }

        // ユーザー名
        if (service.responseObject.param.TryGetValue("name", out aobj))
        {
            MonoSingleton<DataManager>.instance.userName = aobj.ToString();
        }

        // ナビテキスト
        if (service.responseObject.param.TryGetValue("navitext", out aobj))
        {
            Dictionary<string, object> td = aobj as Dictionary<string, object>;
            MonoSingleton<DataManager>.instance.navitext = td;
        }

        // 効果音スイッチ非表示フラグ
        if (service.responseObject.param.TryGetValue("hide_efswitch", out aobj))
        {
            ConfigMenu.hideEffectSwitch = (aobj.ToString() == "1");
        }

        // 音量設定
        if (service.responseObject.param.TryGetValue("sndconf", out aobj))
        {
            MonoSingleton<SoundManager>.instance.SetConfig(aobj as object[]);
        }

        // Setting DONE first means a missing, non-int or zero value leaves the tutorial off.
        tutorial = Tutorial.PHASE.DONE;
        if (service.responseObject.param.TryGetValue("tutorial", out aobj))
        {
            // Only a boxed int passes this cast; other numeric types leave DONE. Example: 5 gives
            // phase 5, 0 stays DONE, and 14 or more gives ENDPHASE.
            int? workInt = aobj as int?;

            if (workInt != null)
            {
                if (workInt != 0)
                {
                    if (workInt < 14)
                    {
                        tutorial = (Tutorial.PHASE)workInt.Value;
                    }
                    else
                    {
                        tutorial = Tutorial.PHASE.ENDPHASE;
                    }
                }
            }
        }

        // レビュー中： 1
        if (service.responseObject.param.TryGetValue("review", out aobj))
        {
            reviewMode = int.Parse(aobj.ToString());
        }

        if (service.responseObject.param.TryGetValue("extcache", out aobj))
        {
            // The server's extended-cache flag is kept apart from the local activeExtCache, and
            // CoInitialize compares the two.
            enableExtraCache = (int.Parse(aobj.ToString()) == 1);
        }

        // Login completes in CoInitialize, which may wait on the user before master data loads.
        StartCoroutine(CoInitialize());
    }

    //
    // 初期化
    //
    private IEnumerator CoInitialize()
    {
        // Runs only when the server enables the extra cache but the local setting is off. If
        // uiroot, the prefab or its CacheConfirm component is missing, the prompt is skipped and
        // login continues.
        if (enableExtraCache && !activeExtCache)
        {
            CacheConfirm confirm = null;
            if (uiroot != null && confirmPrefab != null)
            {
                GameObject prefab = GameObject.Instantiate(confirmPrefab);
                if (prefab != null)
                {
                    prefab.transform.parent = uiroot.transform;
                    prefab.transform.localPosition = Vector3.zero;
                    prefab.transform.localRotation = Quaternion.identity;
                    prefab.transform.localScale = Vector3.one;

                    confirm = prefab.GetComponent<CacheConfirm>();
                    if (confirm != null)
                    {
                        confirm.Hide();
                    }
                    else
                    {
                        // A prefab without CacheConfirm is destroyed at once, leaving confirm
                        // null.
                        UnityEngine.Object.DestroyImmediate(prefab);
                    }
                }
            }

            if (confirm != null)
            {
                // Hides the connect indicator left by Login so the dialog can be used.
                MonoSingleton<SceneManager>.instance.HideLoading(0.0f);

                confirm.Show(CacheConfirm.MODE.FORCEUPDATE);
                // Polls once per frame until the dialog reports a choice.
                while (confirm.status == CacheConfirm.STATUS.NONE)
                {
                    yield return 0;
                }

                // Only YES clears the asset bundle cache, with short waits around the clearing
                // while the progress mode shows. activeExtCache itself is not changed here.
                if (confirm.status == CacheConfirm.STATUS.YES)
                {
                    confirm.Show(CacheConfirm.MODE.PROGRESS);
                    yield return new WaitForSeconds(0.2f);
                    MonoSingleton<AssetBundleManager>.instance.CleanCache();
                    yield return new WaitForSeconds(1.0f);
                }

                confirm.Hide();
                UnityEngine.Object.DestroyImmediate(confirm.gameObject);
            }
        }

        // The download layer follows the locally stored setting, not the server flag.
        WWWEx.isUseExtraCache = activeExtCache;

        // マスターデータ更新
        yield return MonoSingleton<DataManager>.instance.InitDataManager();

        // ログイン完了
        isLoggedIn = true;
        // The manager counts as logged in only after master data has loaded.
        MonoSingleton<SceneManager>.instance.HideLoading(0.0f);

        // Starts any requests still held in _requestList.
        ExecRequest();
    }

    #region リソースサーバーのバージョンチェック

    /// <summary>
    /// バージョンチェック・リクエスト追加
    /// </summary>
    private void AddRequest(ProtocolService.ProtocolServiceBase service)
    {
        // リクエストが無い = Queueにバージョンチェックを追加する必要がある、と判断
        if (_requestList.Count <= 0)
        {
            // バージョンチェック
            var verCheck = new ProtocolService.DefaultService();
            // The check goes straight to CoRequest, so it is not held behind itself.
            verCheck.url = "auth/version/";
            verCheck.request.param.Add("lang", ApplicationManager.language);
            verCheck.onRecieveResponse += OnRecieveResponseCheckVersion;
            verCheck.isLoading = false; // ロードはOnStartAppで管理するので、ここでは無効にする
            StartCoroutine(CoRequest(verCheck));
        }

        // Every service is held, including the one that triggered the check. It is sent when the
        // check's response calls ExecRequest.
        _requestList.Add(service);
    }

    /// <summary>
    /// バージョンチェック・レスポンス
    /// </summary>
    private void OnRecieveResponseCheckVersion(ProtocolService.ProtocolServiceBase service)
    {
        object mtobj = string.Empty;

        // bagger stays -1 when status is missing, so a response without a status also fails.
        int bagger = -1;

        // マスターステータス
        if (service.responseObject.param.TryGetValue("status", out mtobj))
        {
            bagger = int.Parse(mtobj.ToString());
        }

        if (bagger != 0)
        {
            // The exception escapes the callback, and CoRequest then sets disableAllRequest and
            // rethrows. Held requests are therefore not sent, and isVersionChecked stays false.
            throw new Exception("バージョンエラー:" + bagger);
        }

        // ドメイン
        if (service.responseObject.param.TryGetValue("domain", out mtobj))
        {
            // CoRequest prefixes this domain to every later request, including the held ones
            // drained below.
            MonoSingleton<SystemSetting>.instance.ReplaceDomain(mtobj.ToString());
        }

        // ドメイン画像
        if (service.responseObject.param.TryGetValue("imgdomain", out mtobj))
        {
            MonoSingleton<SystemSetting>.instance.ReplaceImgDomain(mtobj.ToString());
        }

        if (service.responseObject.param.TryGetValue("chaturl", out mtobj))
        {
            MonoSingleton<SystemSetting>.instance.ReplaceChatUrl(mtobj.ToString());
        }

        // アセットルートアドレス
        if (service.responseObject.param.TryGetValue("asset", out mtobj))
        {
            _assetRootUrl = CommonURL.Filter(mtobj.ToString());
        }

        isVersionChecked = true;

        // Held requests start only after all settings above have been applied.
        ExecRequest();
    }

    /// <summary>
    /// Starts all held requests at once. They still go out one by one, because each CoRequest waits
    /// for its ticket to reach the head of _waitQueue; the list is cleared after the loop.
    /// </summary>
    private void ExecRequest()
    {
        // バージョンチェックOK：積んでいたリクエストを処理する
        foreach (var item in _requestList)
        {
            StartCoroutine(CoRequest(item));
        }
        _requestList.Clear();
    }

    /// <summary>
    /// チュートリアル完了リクエスト
    /// </summary>
    public void TutorialDoneRequest()
    {
        var service = new ProtocolService.DefaultService();
        service.url     = "tutorial/done";
        service.onRecieveResponse += OnRecieveResponseTutorialDone;
        service.isLoading = false;
        Request(service);
    }

    /// <summary>
    /// Empty, so only the default callbacks from ProtocolServiceBase react to this response.
    /// </summary>
    private void OnRecieveResponseTutorialDone(ProtocolService.ProtocolServiceBase service) { }
    #endregion

    /// <summary>
    /// リクエストを送信（Public）
    /// </summary>
    public static void RawRequest(ProtocolService.ProtocolServiceBase srv)
    {
        // Unity's bool conversion on the instance skips the call when none is alive. Unlike
        // Request, this bypasses the version hold and leaves isRawRequest unchanged.
        if (MonoSingleton<ProtocolManager>.instance)
        {
            MonoSingleton<ProtocolManager>.instance.StartCoroutine(MonoSingleton<ProtocolManager>.instance.CoRequest(srv));
        }
    }

    /// <summary>
    /// リクエストを送信（Public）
    /// </summary>
    public static Coroutine Request(ProtocolService.ProtocolServiceBase service)
    {
        // Returns a Coroutine only when the request is sent at once. It returns null when the
        // request is held or no instance exists.
        service.isRawRequest = false;
        if (MonoSingleton<ProtocolManager>.instance)
        {
            if (MonoSingleton<ProtocolManager>.instance.isVersionChecked)
            {
                return MonoSingleton<ProtocolManager>.instance.StartCoroutine(MonoSingleton<ProtocolManager>.instance.CoRequest(service));
            }
            else
            {
                MonoSingleton<ProtocolManager>.instance.AddRequest(service);
            }
        }

        return null;
    }

    /// <summary>
    /// レスポンスCodeの取得
    /// </summary>
    /// <param name="response"></param>
    /// <returns></returns>
    private ProtocolResultCode GetResultCode(Dictionary<string, object> response)
    {
        // The ServerError default covers a missing header, a missing status or an unlisted value
        // such as "10". Example: header status "100" yields Maintenance.
        ProtocolResultCode result  = ProtocolResultCode.ServerError;

        object work = string.Empty;

        // System settings carried in any response are applied before the status is read, failing
        // responses included.
        if (response.TryGetValue("_syssetting_", out work))
        {
            LoadSystemSetting(work as Dictionary<string, object>);
        }

        if (response.TryGetValue("header", out work))
        {
            // Exceptions here, such as from a header that is not a dictionary, reach CoRequest's
            // catch and become FailedParseResponse.
            var header = work as Dictionary<string, object>;
            if (header.TryGetValue("status", out work))
            {
                switch (work.ToString())
                {
                    case "0":
                        result = ProtocolResultCode.None;
                        break;
                    case "1":
                        result = ProtocolResultCode.ServerError;
                        break;
                    case "2":
                        result = ProtocolResultCode.SessionTimeout;
                        break;
                    case "3":
                        result = ProtocolResultCode.InvalidVersion;
                        break;
                    case "4":
                        result = ProtocolResultCode.PlatformError;
                        break;
                    case "5":
                        result = ProtocolResultCode.AuthError;
                        break;
                    case "6":
                        result = ProtocolResultCode.InvalidDataVersion;
                        break;
                    case "7":
                        result = ProtocolResultCode.Busy;
                        break;
                    case "8":
                        result = ProtocolResultCode.Cancel;
                        break;
                    case "9":
                        result = ProtocolResultCode.Confirm;
                        break;
                    case "100":
                        result = ProtocolResultCode.Maintenance;
                        break;

                }
            }
        }

        return result;
    }

    /// <summary>
    /// レスポンスに含まれるシステム設定を適用
    /// </summary>
    /// <param name="data"></param>
    private void LoadSystemSetting(Dictionary<string, object> data)
    {
        object work;

        // Android市場URL
        if (data.TryGetValue("andmkt", out work))
        {
            MonoSingleton<SystemSetting>.instance.androidMarketUrl = work.ToString();
        }

        // iOS市場URL
        if (data.TryGetValue("iosmkt", out work))
        {
            MonoSingleton<SystemSetting>.instance.iOSMarketUrl = work.ToString();
        }

        // Androidレビュー市場URL
        if (data.TryGetValue("andrev", out work))
        {
            MonoSingleton<SystemSetting>.instance.androidReviewUrl = work.ToString();
        }

        // iOSレビュー市場URL
        if (data.TryGetValue("iosrev", out work))
        {
            MonoSingleton<SystemSetting>.instance.iOSReviewUrl = work.ToString();
        }

        // WebViewのオフセット
        if (data.TryGetValue("wvoffsets", out work))
        {
            // Expects left,top,right,bottom separated by commas, e.g. "0,10,0,20". Fewer than four
            // parts leaves the offsets unchanged, parts past the fourth are ignored, and
            // float.Parse throws on a non-number.
            string graffiti = work.ToString();
            string[] words = graffiti.Split(new[] { ',' });
            if (words.Length >= 4)
            {
                MonoSingleton<SystemSetting>.instance.webViewOffsetLeft     = float.Parse(words[0]);
                MonoSingleton<SystemSetting>.instance.webViewOffsetTop      = float.Parse(words[1]);
                MonoSingleton<SystemSetting>.instance.webViewOffsetRight    = float.Parse(words[2]);
                MonoSingleton<SystemSetting>.instance.webViewOffsetBottom   = float.Parse(words[3]);
            }
        }

        // ストップウォッチ利用可能フラグ
        if (data.TryGetValue("enblsw", out work))
        {
            MonoSingleton<CommonDebugWindow>.instance.enableStopWatch = (int.Parse(work.ToString()) == 1);
        }

        // ログ開示要求フラグ
        if (data.TryGetValue("nextflush", out work))
        {
            // Attaches the debug log once to the next packed request; CoRequest clears the flag
            // afterwards.
            flushDebugMessage = (int.Parse(work.ToString()) == 1);
        }

        // マスターデータ生成エラーを検知するフラグ
        if (data.TryGetValue("catchdataerr", out work))
        {
            MonoSingleton<DataManager>.instance.enableCatchDataException = (int.Parse(work.ToString()) == 1);
        }

        // アセットのロードエラーを検知するフラグ
        if (data.TryGetValue("catchloaderr", out work))
        {
            MonoSingleton<AssetBundleManager>.instance.enableCatchLoadError = (int.Parse(work.ToString()) == 1);
        }

        // チャットAPI＆チャットウィンドウを使用するかどうか
        if (data.TryGetValue("usechatapi", out work))
        {
            MonoSingleton<SystemSetting>.instance.isUseChatAPI = (int.Parse(work.ToString()) == 1);
        }
    }

    /// <summary>
    /// リクエストの成否か
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    private bool IsResultOk(ProtocolResultCode code)
    {
        // Only None and StatusError reach the success callback; every other code goes to the error
        // callback.
        switch (code)
        {
            case ProtocolResultCode.None:
            case ProtocolResultCode.StatusError:
                return true;

            default:
                return false;
        }
    }

    private bool flushDebugMessage;
    /// <summary>
    /// Server-side extended-cache flag from the login response, read by CoInitialize.
    /// </summary>
    private bool enableExtraCache;

    /// <summary>
    /// リクエストを送信
    /// </summary>
    private IEnumerator CoRequest(ProtocolService.ProtocolServiceBase service)
    {
        // Steps run as a chain of flag checks instead of early exits. Apart from the no-network
        // and ticket-removal paths, every request therefore ends in OnFinishRequest, which
        // releases the head ticket and hides loading.
        WWW www = null;
        bool skipRequest = false;   // 送信処理を打ち切って結果処理へ進む
        bool cancelled   = false;   // リクエストがキャンセルされた

        if (service.isLoading)
        {
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
        }

        //
        // ネットワーク疎通確認
        //
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Without network the request ends here before taking a ticket, so no queue entry
            // needs removing and no callback runs.
            service.resultCode = ProtocolResultCode.FailedCommunication;
            errorRequest.service = service;
            if (service.isLoading)
            {
                MonoSingleton<SceneManager>.instance.HideLoading(0.0f);
            }
            yield break;
        }

        internetReachability = Application.internetReachability;

        //
        // リクエスト順序を保証するための待機
        //
        object taskKey = new object();
        // taskKey is a new object compared by reference, marking this request's place in line.
        _waitQueue.Enqueue(taskKey);
        // A request cancelled or skipped while still waiting removes only its own ticket; every
        // other exit path reaches OnFinishRequest, which dequeues the head.
        while (_waitQueue.Peek() != taskKey)
        {
            if (disableAllRequest)
            {
                skipRequest = true;
                break;
            }

            // 待機
            yield return 0;

            // リクエストキャンセルの確認

            if (service.isCancel)
            {
                cancelled = true;
                break;
            }
        }
        if ((skipRequest || cancelled) && _waitQueue.Peek() != taskKey)
        {
            RemoveWaitTicket(taskKey);
            if (service.isLoading)
            {
                MonoSingleton<SceneManager>.instance.HideLoading(0.0f);
            }
            yield break;
        }
        // Only the local is cleared; the ticket stays at the head until OnFinishRequest dequeues
        // it.
        taskKey = null;

        //
        // リクエスト準備
        //
        string          url         = service.url;
        ProtocolRequest request     = service.requestObject;
        byte[]          request_msg = null;

        MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
        if (!skipRequest && !cancelled)
        {
            try
            {
                // リクエストヘッダーに存在しなかったら付与しちゃう、ことで全コマンドで共通の情報を簡単に付与する
                if (!request.param.ContainsKey("_header_"))
                {
                    // The first request builds the shared header, and later ones only refresh
                    // filelist and counter. Example: the first request sends counter "0" and
                    // leaves counter at 1.
                    if (requestHeader.Count == 0)
                    {
                        // バージョン
                        if (version != null)
                        {
                            requestHeader.Add("version", version);
                        }
                        requestHeader.Add("platform",   ApplicationManager.platform);
                        requestHeader.Add("filelist",   MonoSingleton<AssetBundleManager>.instance.fileListVersion);
                        requestHeader.Add("counter",    counter.ToString());
                    }
                    else
                    {
                        requestHeader["filelist"] = MonoSingleton<AssetBundleManager>.instance.fileListVersion;
                        requestHeader["counter"]  = counter.ToString();
                    }
                    counter++;
                    // The shared instance is added by reference. Requests that already carry
                    // "_header_" keep their own and do not advance counter.
                    request.param.Add("_header_", requestHeader);
                }

                // デバッグログの送信
                if (flushDebugMessage)
                {
                    request.param.Add("_debug_", MonoSingleton<CommonDebugWindow>.instance.FlushLogText());
                    flushDebugMessage = false;
                }

                // An exception while building the header or packing skips sending and reports
                // FailedParseRequest through the error callback.
                request_msg = packer.Pack(request.param);
            }
            catch (Exception e)
            {
                service.resultCode      = ProtocolResultCode.FailedParseRequest;
                service.errorMessage    = e.ToString();
                service.errorCode       = ErrorCode.SERVER_FAILED_PARSE_REQUEST.ToText();
                skipRequest = true;
            }
        }

        if (!skipRequest && !cancelled)
        {
            // One frame passes before sending, so a cancel set right after the request started can
            // still stop it.
            yield return 0;
            if (service.isCancel)
            {
                cancelled = true;
            }
        }

        if (!skipRequest && !cancelled)
        {
            Dictionary<string, string> headers  = new Dictionary<string, string>();
            headers["Content-Type"]             = "application/x-msgpack";
            // The path is appended to the SystemSetting domain, e.g. domain + "auth/login/"; the
            // version check may have replaced that domain.
            url                                 = MonoSingleton<SystemSetting>.instance.domain + url;
            if (!string.IsNullOrEmpty(sessionid))
            {
                url += "?session=" + sessionid;
            }

            //
            // リクエスト送信
            //
            try
            {
                www     = new WWW(url, request_msg, headers);
            }
            catch (Exception e)
            {
                service.resultCode      = ProtocolResultCode.FailedConnection;
                service.errorMessage    = e.ToString();
                service.errorCode       = ErrorCode.SERVER_FAILED_CONNECTION.ToText();
                skipRequest = true;
            }
        }

        if (!skipRequest && !cancelled)
        {
            // レスポンス待ち
            float endtime = Time.realtimeSinceStartup + requestTimeout;
            while (www.isDone == false)
            {
                // A request disabled while waiting keeps its earlier result code and runs no
                // callbacks.
                if (disableAllRequest)
                {
                    skipRequest = true;
                    break;
                }
                // リクエストタイムアウト
                if (Time.realtimeSinceStartup > endtime)
                {
                    service.resultCode      = ProtocolResultCode.RequestTimeout;
                    service.errorMessage    = new System.TimeoutException().ToString();
                    service.errorCode       = ErrorCode.SERVER_REQUEST_TIMEOUT.ToText();
                    skipRequest = true;
                    break;
                }

                // 待機
                yield return 0;

                if (service.isCancel)
                {
                    cancelled = true;
                    break;
                }
            }
        }

        if (!skipRequest && !cancelled)
        {
            //
            // 接続エラー
            //
            if (www.error != null)
            {
                service.resultCode = ProtocolResultCode.FailedCommunication;

                string s;
                // A STATUS header containing "302" turns the failure into a session timeout; any
                // other failure stays FailedCommunication.
                if (www.responseHeaders.TryGetValue("STATUS", out s))
                {
                    if (s.IndexOf("302") != -1)
                    {
                        service.resultCode = ProtocolResultCode.SessionTimeout;   // セッションタイムアウトに302が渡されている
                        service.errorCode = ErrorCode.SERVER_SESSION_TIMEOUT.ToText();
                    }
                }

                service.errorMessage = www.error;
            }
            else
            {
                //
                // レスポンス成功
                //
                try
                {
                    // Unpacks into the type of the existing param dictionary and replaces it.
                    service.responseObject.param    = (Dictionary<string, object>)packer.Unpack(service.responseObject.param.GetType(), www.bytes);
                    service.resultCode              = GetResultCode(service.responseObject.param);
                }
                catch (Exception e)
                {
                    service.resultCode = ProtocolResultCode.FailedParseResponse;
                    service.errorMessage = e.ToString();
                    service.errorCode = ErrorCode.SERVER_FAILED_PARSE_RESPONSE.ToText();
                }
            }
        }

        // A cancelled request skips this block and runs no callbacks.
        if (!cancelled)
        {
            if (www != null)
            {
                www.Dispose();
            }
            // One more frame passes, giving isCancel a last chance to suppress the callbacks.
            yield return 0;

            if (!service.isCancel)
            {
                try
                {
                    if (!disableAllRequest)
                    {
                        if (IsResultOk(service.resultCode))
                        {
                            service.RecieveResponse();
                        }
                        else
                        {
                            // Timeout, Cancel and Confirm leave other requests running. Any other
                            // failure sets disableAllRequest, so later and waiting requests are
                            // skipped until EnableAllRequest or Reset.
                            if (service.resultCode != ProtocolResultCode.RequestTimeout &&
                                service.resultCode != ProtocolResultCode.Cancel &&
                                service.resultCode != ProtocolResultCode.Confirm)
                            {
                                disableAllRequest = true;
                            }

                            service.RecieveResponseError();
                        }
                    }
                }
                catch (Exception e)
                {
                    // A throwing callback also disables all requests. The ticket is released
                    // before rethrowing because the rethrow ends this coroutine, so the final
                    // OnFinishRequest would not run.
                    disableAllRequest = true;
                    OnFinishRequest(service);
                    throw e;
                }
            }
        }

        OnFinishRequest(service);
    }

    /// <summary>
    /// リクエストカウンター無効化対策処理
    /// </summary>
    /// <param name="service"></param>
    public void IncRequestCounter(ProtocolService.ProtocolServiceBase service)
    {
        // Only a request whose "_header_" already holds a counter entry is changed: it gets the
        // current counter, and counter then advances by one.
        ProtocolRequest request = service.requestObject;
        if (request.param.ContainsKey("_header_"))
        {
            var header = request.param["_header_"] as Dictionary<string, string>;
            if (header.ContainsKey("counter"))
            {
                header["counter"] = counter.ToString();
                ++counter;
            }
        }
    }

    /// <summary>
    /// リクエストの処理終了
    /// </summary>
    /// <param name="service"></param>
    private void OnFinishRequest(ProtocolService.ProtocolServiceBase service)
    {
        // ローディング終了
        if (service.isLoading)
        {
            MonoSingleton<SceneManager>.instance.HideLoading(0.0f);
        }
        // The head ticket is this request's own, since it reaches this point only after getting to
        // the head. Removing it lets the next waiting request proceed.
        _waitQueue.Dequeue();
    }

    private void RemoveWaitTicket(object key)
    {
        // Rotates the queue once and drops only the matching ticket, so the other tickets keep
        // their order.
        int count = _waitQueue.Count;
        for (int i = 0; i < count; i++)
        {
            object item = _waitQueue.Dequeue();
            if (item != key)
            {
                _waitQueue.Enqueue(item);
            }
        }
    }

    /// <summary>
    /// After a failure, this or Reset must run before any request can proceed again.
    /// </summary>
    public void EnableAllRequest()
    {
        disableAllRequest = false;
    }

    public bool IsDisabled()
    {
        return disableAllRequest;
    }
}
