/*
 * Shows one chat stamp's sprite and name. On scene start it looks up the stamp's master record by
 * the id in the boot parameter and builds a ChatStampUtility over the loader for that stamp's
 * atlas. It then registers a load-complete handler that reveals the hidden body, fills the sprite
 * and label, and hides the loading indicator. Tapping close removes the scene.
 */
using UnityEngine;
using Commons;

/// <summary>
/// チャットスタンプ
/// </summary>
internal class ChatStampDetail : MonoBehaviour
{
    // ローダー
    [SerializeField] private AssetBundleLoader loader = null;
    // 本体
    [SerializeField] private GameObject main = null;
    // スプライト
    [SerializeField] private UISprite stampSprite = null;
    // 名前
    [SerializeField] private UILabel nameLabel = null;

    // 情報
    private MasterData.ChatStamp master = null;
    // スタンプ情報
    private ChatStampUtility stampUtil = null;


    private void Awake()
    {
        // The body stays hidden until the loader's completion handler fills in the sprite and
        // name.
        main.gameObject.SetActive(false);
    }

    internal class BootParam
    {
        internal long mid;

        internal BootParam(long mid)
        {
            this.mid = mid;
        }
    }

    internal void OnStartScene(object obj)
    {
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        
        // The boot object must be a BootParam; with any other type param is null and the next line
        // throws.
        BootParam param = obj as BootParam;
        // 情報取得
        master = MonoSingleton<DataManager>.instance.GetChatStamp(param.mid);
        // スタンプ情報作成
        stampUtil = new ChatStampUtility(loader, new int[] { master.atlas });
        // ローダー読み込み完了後処理
        loader.onLoad.Add(new EventDelegate(() =>
        {
            // Clearing the handler list makes this run only once, even if the loader completes
            // again.
            loader.onLoad.Clear();
            main.gameObject.SetActive(true);
            stampUtil.TryToSetStampSprite(string.Format("[stamp:{0}]", master.mid), stampSprite);
            nameLabel.text = master.name;
            MonoSingleton<SceneManager>.instance.HideLoading();
        }));
        // Loading starts only after the handler is registered, so the completion is not missed.
        loader.Load(true);
    }

    // 閉じるボタンタップ
    public void OnTapCancel()
    {
        MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.ChatStampDetail);
    }
}
