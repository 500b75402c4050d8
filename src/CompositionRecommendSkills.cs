/*
 * Popup that recommends skill books for a character attribute. Show fills the title, message and
 * colour from the attribute and sets the "do not show again" toggle from a per-scene PlayerPrefs
 * flag. It then queues the icon assets and the navigator Spine asset, shows a loading indicator
 * and starts loading. OnLoadAsset hides the indicator, fills the book rows and starts the
 * animation. Hide, also run by any press, saves the toggle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CompositionRecommendSkills : PopupParentInterface {
  private static Color SkillColor1   = new Color32(0x0a, 0xff, 0x55, 0xff);
  private static Color SkillColor2   = new Color32(0x0e, 0x90, 0x00, 0xff);
  private static Color AbilityColor1 = new Color32(0xe0, 0x0e, 0xb0, 0xff);
  private static Color AbilityColor2 = new Color32(0x97, 0x00, 0x6E, 0xff);

  [SerializeField] private AssetBundleLoader loader;
  [SerializeField] private UISprite bgSprite;
  [SerializeField] private UILabel titleLabel;
  [SerializeField] private UILabel msgLabel;
  [SerializeField] private List<CompositionBook> books = new List<CompositionBook>();
  [SerializeField] private SpineUtility spine;
  [SerializeField] private UIToggle check;
  [SerializeField] private UITweener tween;

  /// <summary>
  /// The key is the scene id's text plus ":Recommend", so each scene keeps its own flag.
  /// </summary>
  private string recommendKey {get{return GetComponentInParent<SceneRoot>().sceneId.ToString()+ ":Recommend";}}

  private CharacterIconAsset charAsset;
  private List<CompositionData.SkillBook> skills;
  private int naviId = 11;
  private string assetName;
  private bool isTween;

  public bool IsRecommend()
  {
    // A missing key reads as 1, so the popup counts as recommended until Hide saves 0.
    return (PlayerPrefs.GetInt(recommendKey, 1) == 0) ? false : true;
  }

  public void Show(List<CompositionData.SkillBook> skills, int attr, bool isTween = false)
  {
    this.skills = skills;
    this.isTween = isTween;

    CommonAtlasSprite.AttrInfo info = CommonAtlasSprite.GetAttrInfo(attr);
    bgSprite.color = info.col;
    titleLabel.text = string.Format("{0}属性キャラにおすすめ", info.name);
    // Other attributes get NGUI colour markup around the attribute name, with the colour channels
    // formatted as two-digit hex.
    if (info.attr == CommonAtlasSprite.ATTR.GOD)
      msgLabel.text = "キャラのスキルスロット5つ\n全てにスキルをセットすれば\n100%スキルが発動するよ！\n巫女は特別な力で火、水、\n木、光、闇、全ての属性の\nスキルの威力をUPさせるの！\nスキルブックはクエストで\nゲットしてね！";
    else
      msgLabel.text = string.Format("キャラのスキルスロット5つ\n全てにスキルをセットすれば\n100%スキルが発動するよ！\nキャラと属性が同じスキルは\n威力UP![{0}]{1}[-]属性のスキル\nブックがオススメだよ♪\nスキルブックはクエストで\nゲットしてね！", string.Format("{0:x2}{1:x2}{2:x2}", info.col.r, info.col.g, info.col.b), info.name);

    // The toggle means "do not show again", so its value is the inverse of IsRecommend.
    check.value = !IsRecommend();

    if (charAsset == null)
      charAsset = new CharacterIconAsset(loader);

    foreach(CompositionData.SkillBook book in skills)
    {
      // Books with mid 0 queue no icon.
      if(book.mid != 0)
        charAsset.AddLoadMasterId(book.mid);
    }

    assetName = "quest/navi/navi_char_" + naviId;
    loader.Add(assetName);

    MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
    loader.Load();
  }

  public void OnLoadAsset()
  {
    MonoSingleton<SceneManager>.instance.HideLoading(0, false);

    gameObject.SetActive(true);

    for (int i = 0; i < books.Count; i++)
    {
      CompositionBook book = books[i];

      // Rows beyond the number of skills are hidden, and skills beyond the number of rows are not
      // shown.
      if (i < skills.Count)
      {
        book.gameObject.SetActive(true);
        book.Init(skills[i], charAsset);
      }
      else
      {
        book.gameObject.SetActive(false);
      }
    }
    var asset = new SpineUtility.SpineAssetDirect(assetName, "motion");
    spine.Create(SpineUtility.Load(asset, loader));
    spine.renderer.sortingLayerName = "Stage";
    spine.defaultMix = 0.2f;
    spine.SetAnimation("001", true);

    if (isTween){
      tween.ResetToBeginning();
      tween.PlayForward();
    } else {
      // Without the tween the panel is placed straight at its end position and scale.
      tween.enabled = false;
      tween.transform.localPosition = Vector3.zero;
      tween.transform.localScale = Vector3.one;
    }

  }

  public void Hide()
  {
    PlayerPrefs.SetInt(recommendKey, check.value ? 0 : 1);
    gameObject.SetActive(false);
  }

  void OnPress(bool isDown)
  {
    if (isDown)
      Hide();
  }
}
