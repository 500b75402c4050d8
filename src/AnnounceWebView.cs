using System;
using UnityEngine;
#if UNITY_2018_4_OR_NEWER
using UnityEngine.Networking;
#endif

/// <summary>
/// アナウンスで使う WebView の処理
/// </summary>
public class AnnounceWebView : MonoBehaviour
{
    public class BootParam
    {
        //開くURL
        public string url = null;
        //ウィンドウ閉じたタイミングで通知するアクション
        public OnClose onClose = null;
        //Announce以外のタイトルを指定したい時に設定
        public string specifiedTitle = String.Empty;
    }

    //====================================================================================================
    //Inspector
    //====================================================================================================

    /// <summary>
    /// UGUI MainObject
    /// </summary>
    [SerializeField] private GameObject main = null;
    /// <summary>
    /// WebView オブジェクト
    /// </summary>
    [SerializeField] private WebViewObject webViewObject = null;
    /// <summary>
    /// タイトル
    /// </summary>
    [SerializeField] private UILabel title = null;


    //====================================================================================================
    //Unity Lifecycle
    //====================================================================================================

    private void Awake()
    {
        this.main.gameObject.SetActive(false);
    }


    //====================================================================================================
    //Method
    //====================================================================================================

    /// <summary>
    /// 表示の瞬間の処理
    /// </summary>
    /// <param name="param">引数</param>
    public void OnStartScene(object param)
    {
        BootParam bootParam = param as BootParam;
        if (bootParam != null)
        {
            if (!String.IsNullOrEmpty(bootParam.specifiedTitle))
            {
                this.title.text = bootParam.specifiedTitle;
            }
            this.onClose = bootParam.onClose;

            //WebView初期化
            int[]margins = MonoSingleton<SystemSetting>.instance.GetWebviewMargins(this.gameObject.GetComponent<UIRoot>());
            this.webViewObject.Init(
                msg =>
            {
            },
            true,
            String.Empty,
            null,
            null,
            true
            );
            this.webViewObject.LoadURL(CommonURL.Filter(bootParam.url));
            this.webViewObject.SetMargins(margins[0], margins[1], margins[2], margins[3]);
            this.webViewObject.SetVisibility(true);
        }
        this.main.gameObject.SetActive(true);
    }


    /// <summary>
    /// 戻るボタンを押したハンドラ
    /// </summary>
    public void OnClickCancel()
    {
        SceneId sceneId = this.GetComponent<SceneRoot>().sceneId;
        MonoSingleton<SceneManager>.instance.RemoveScene(sceneId);

        if (this.onClose != null)
        {
            this.onClose.Invoke();
        }
    }

    /// <summary>
    /// 閉じた時の通達デリゲート
    /// </summary>
    public delegate void OnClose();

    /// <summary>
    /// 閉じた時の通達デリゲート
    /// </summary>
    public OnClose onClose = null;
}
