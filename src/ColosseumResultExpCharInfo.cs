/*
 * Prepares one character slot in the experience result. Init loads and builds the character's
 * spine from its mid, and when fmax is set it switches the gauge sprite and shows a "MAX" label.
 * SetAnimation later starts the looping idle motion.
 */
using UnityEngine;

public class ColosseumResultExpCharInfo : MonoBehaviour
{
    [SerializeField]
    SpineUtility charSpine;
    [SerializeField]
    AwakeMark awakeMark;
    [SerializeField]
    AttrMark attrMark;
    [SerializeField]
    UILabel nameLabel;
    [SerializeField]
    UILabel lvLabel;
    [SerializeField]
    UILabel maxLvLabel;
    [SerializeField]
    UISlider gaugeSlider;
    [SerializeField]
    UISprite gaugeSprite;
    [SerializeField]
    UILabel plusValue;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(
        AssetBundleLoader loader, ColosseumData.CharExpInfo data)
    {
        charSpine.SetAsset("char", data.mid, "motion");
        charSpine.LoadAsset(loader);
        charSpine.Create(string.Empty);
        // Each character gets its own playback speed, picked between 0.9 and 1.1.
        charSpine.timeScale = Random.Range(0.9f, 1.1f);

        if (data.fmax == true)
        {
            gaugeSprite.spriteName = "common_gauge_03_h40";
            plusValue.text = "MAX";
            plusValue.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 演出開始
    /// </summary>
    public void SetAnimation()
    {
        charSpine.SetAnimation(CHRANIM.IDLE, true);
    }
}
