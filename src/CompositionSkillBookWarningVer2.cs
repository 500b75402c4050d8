/*
 * Shows a notice listing skill and ability items and either opens a salvage popup or cancels. Show
 * stores exeData and the callback, rebuilds itemData and hands it to the scroll view, which calls
 * OnInitializeItem for each row by index. OnPressButton forwards the same data and callback to the
 * salvage popup on "yes". Any other button hides the panel and reports cancellation.
 */
using System;
using System.Collections.Generic;
using Commons;
using UnityEngine;

/// <summary>
/// 所持上限 スクロールアイテム
/// </summary>
class CompositionSkillBookWarningVer2 : MonoBehaviour
{
    #region Inspecter
    /// <summary>
    /// メッセージ
    /// </summary>
    [SerializeField]
    UILabel msgLabel;

    [SerializeField]
    UIScrollView scrollView;

    [SerializeField]
    GameObject itemPrefab;
    /// <summary>
    /// 売却ボタンを押したとき
    /// </summary>
    [SerializeField]
    private CompositionSkillBookSalvageVer2 salvagePopup;
    #endregion

    #region Construction
    private CompositionData.CompositionExecute exeData;
    /// <summary>
    /// The reference is readonly, so Show clears and refills this one list; the salvage popup
    /// receives this same list instance.
    /// </summary>
    private readonly List<CompositionResult.SkillItem> itemData = new List<CompositionResult.SkillItem>();
    private Action<bool, int[]> onSetSkills;

    void Awake()
    {
        scrollView.GetComponent<UIScrollContent>().SaveCurrentPosition();
    }
    #endregion


    #region Events
    /// <summary>
    /// UpdateScrollViewItemCallBack
    /// 表示順制御(一斉再描画時)
    /// </summary>
    public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
    {
        var script = obj.GetComponent<CompositionResultSkillItem>();
        script.useButton = false;
        script.isSelectable = true;

        // realIndex follows Show's order, skills first and then abilities; with two skills and one
        // ability, realIndex 2 is the ability.
        var item = this.itemData[realIndex];
        script.type = item.type;
        script.data = item.data;
    }

    /// <summary>
    /// ボタンイベント
    /// </summary>
    public void OnPressButton(GameObject go)
    {
        // Any button not named "yes" is treated as cancel.
        if (go.name == "yes")
        {
            this.salvagePopup.Show(this.exeData, this.itemData, this.onSetSkills);
        }
        else
        {
            this.Hide();
            // A null callback is skipped; otherwise it reports false with a null array.
            this.onSetSkills?.Invoke(false, null);
        }
    }

    /// <summary>
    /// 非表示
    /// </summary>
    internal void Hide()
    {
        this.gameObject.SetActive(false);
        // Hiding also closes the salvage popup so it does not stay open over a hidden panel.
        this.salvagePopup.Hide();
    }
    #endregion


    #region Show
    internal void Show(
            CompositionData.CompositionExecute exeData,
            List<CompositionData.CompositionExecute.Skill_and_New> abilities,
            List<CompositionData.CompositionExecute.Skill_and_New> skills,
            Action<bool, int[]> onSetSkills)
    {
        this.exeData = exeData;
        this.onSetSkills = onSetSkills;

        this.itemData.Clear();
        // Skills are appended before abilities, which fixes the row order that OnInitializeItem
        // indexes into.
        skills.ForEach(data =>
            this.itemData.Add(
                new CompositionResult.SkillItem(Composition.TYPE.SKILL, data.Clone())
            )
        );
        abilities.ForEach(data =>
            this.itemData.Add(
                new CompositionResult.SkillItem(Composition.TYPE.ABILITY, data.Clone())
            )
        );
        // Every row's data type is set to NORMAL on the entries held in itemData.
        this.itemData.ForEach(i => i.data.type = UpgradeSkillItemData.TYPE.NORMAL);

        this.gameObject.SetActive(true);

        this.msgLabel.text = Localization.Get("CMPS_NOTICE_SALVAGE2");

        ScrollViewUtility.SetScrollView(
                this.scrollView, 
                this.itemPrefab, 
                this.itemData, 
                this.OnInitializeItem);
    }
    #endregion
}
