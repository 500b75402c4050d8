/*
 * Shows a popup for a first-time bonus reward, with the reward's icon, count, name and comment, a
 * looping back-light animation and an optional sound effect. A caller uses it in three steps:
 * AddAssets queues the bundles, OnLoadAssets fills the widgets once loading is done, and Show
 * displays the popup. AddAssets must run before OnLoadAssets, because it creates the shared
 * loaders field that the icon receives. The popup closes on a tap only after the touch sprite has
 * appeared, and then it runs the callback given to Show.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///    コロシアムリザルト演出
///  初回チケット取得ボーナス  
/// </summary>
public class ColosseumResultEventPopup : MonoBehaviour
{
    //**************** var ****************

    public delegate void OnFinishedCallback();

    [SerializeField] MultiTypeIcon icon;
    [SerializeField] UILabel numLabel;
    [SerializeField] UILabel bonusNameLabel;
    [SerializeField] UILabel commentLabel;

    [SerializeField] SpineUtility spineBackLight;
    [SerializeField] UISprite touchSprite;

    OnFinishedCallback onFinished = null;
    BonusData.Loaders loaders = null;
    AudioClip seClip = null;

    //**************** function ****************


    //アセット追加
    public void AddAssets(AssetBundleLoader loader, Data data)
    {
        // The loaders are created on the first call and reused on later calls, and OnLoadAssets
        // hands this same instance to the icon.
        if (loaders == null) loaders = new BonusData.Loaders(loader);

        data.bonus.AddAssets(loaders);

        // OnLoadAssets loads the "radiation" spine animation from this path, so the bundle must be
        // queued here.
        loader.Add("quest/result/first_bonus");
        if (!string.IsNullOrEmpty(data.seid)) loader.Add("se/" + data.seid);
    }

    //アセットのロード
    public void OnLoadAssets(AssetBundleLoader loader, Data data)
    {
        icon.Init(loaders, data.bonus, false);
        numLabel.text = Localization.Format("CMN_NO_NAME_COUNT_FORMAT", data.bonus.num);
        bonusNameLabel.text = Localization.Format("CMN_ITEMS_FORMAT", data.bonus.name, data.bonus.num);
        commentLabel.text = data.bonus.comment;

        SpineUtility.SpineAssetDirect asset = new SpineUtility.SpineAssetDirect("quest/result/first_bonus", "radiation");
        SpineUtility.SpineAsset spineAsset = SpineUtility.Load(asset, loader);
        spineBackLight.Create(spineAsset, string.Empty, null, -1);

        // The sound effect is loaded only when seid is non-empty, using the same "se/" + seid path
        // that AddAssets queued.
        if (!string.IsNullOrEmpty(data.seid)) seClip = loader.LoadObject("se/" + data.seid, data.seid) as AudioClip;
    }

    //表示
    public void Show(OnFinishedCallback callback, Data data)
    {
        onFinished = callback;

        gameObject.SetActive(true);

        spineBackLight.SetAnimation("radiation", true);

        // With a positive delay, ShowTouch runs after that many seconds. With zero or a negative
        // value, the touch sprite's alpha tween is turned off and the sprite is shown at once.
        if (0 < data.delayTime)
        {
            Invoke("ShowTouch", data.delayTime);
        }
        else
        {
            touchSprite.gameObject.GetComponent<TweenAlpha>().enabled = false;
            ShowTouch();
        }

        if (seClip != null) MonoSingleton<SoundManager>.instance.PlaySE(seClip);
    }

    void ShowTouch()
    {
        touchSprite.gameObject.SetActive(true);
    }

    public void OnTap()
    {
        // The touch sprite's active state gates closing, so taps made during the delay are
        // ignored.
        if (touchSprite.gameObject.activeSelf)
        {
            gameObject.SetActive(false);
            if (onFinished != null) onFinished();
        }
    }

    public class Data
    {
        // 初回ランキングボーナス
        public BonusData.Item bonus;
        // タッチ表示までの遅延時間
        public float delayTime;
        // se
        public string seid;

        /// <summary>
        /// A missing key leaves its default value: bonus stays null, delayTime stays 0 so the touch
        /// appears at once, and seid stays null so no sound plays. For example, "delay" = "1.5"
        /// parses to 1.5 seconds, while a non-numeric value makes float.Parse throw.
        /// </summary>
        public Data(IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("bonus", out obj))
            {
                // ローダー無しでデータを作成しておく
                bonus = new BonusData.Item(null, obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("delay", out obj))
            {
                delayTime = float.Parse(obj.ToString());
            }
            if (data.TryGetValue("seid", out obj))
            {
                seid = obj.ToString();
            }
        }
    }
}
