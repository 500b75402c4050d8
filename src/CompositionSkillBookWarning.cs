/*
 * Shows a notice listing skill and ability items and lets the user either go on to a salvage popup
 * or cancel. Show copies the inputs into itemData, fills the two counters and hands itemData to
 * the scroll view, which then calls OnInitializeItem for each row. OnPressButton passes the same
 * exeData, itemData and callback on to the salvage popup, or hides the panel and reports
 * cancellation through the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Commons;
using UnityEngine;

/// <summary>
/// 所持上限 スクロールアイテム
/// </summary>
public class CompositionSkillBookWarning : MonoBehaviour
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

    [SerializeField]
    UITable counterTable;

    [SerializeField]
    GameObject skCountGroup;

    [SerializeField]
    GameObject abCountGroup;

    [SerializeField]
    ShopCurrency skillBooklizeItemCount;

    [SerializeField]
    ShopCurrency abilityBooklizeItemCount;

    [SerializeField]
    CompositionSkillBookSalvage salvagePopup;
    #endregion

    #region Construction
    /// <summary>
    /// Show sets exeData, itemData and onSetSkills, and OnPressButton reads them, so Show must run
    /// before any button press.
    /// </summary>
    CompositionData.CompositionExecute exeData;
    List<CompositionResult.SkillItem> itemData = new List<CompositionResult.SkillItem>();
    Action<bool, int[]> onSetSkills;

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

        // realIndex indexes itemData in the order Show builds it, skills first and then abilities;
        // with two skills and one ability, realIndex 2 is the ability.
        var item = itemData[realIndex];
        script.type = item.type;
        script.data = item.data;
    }

    /// <summary>
    /// ボタンイベント
    /// </summary>
    public void OnPressButton(GameObject go)
    {
        // Any button not named "yes" counts as cancel.
        if (go.name == "yes")
        {
            salvagePopup.Show(exeData, itemData, onSetSkills);
        }
        else
        {
            // Cancel hides both this panel and the salvage popup, then calls onSetSkills with
            // false and null unless the callback is null.
            Hide();
            if (onSetSkills != null)
            {
                onSetSkills(false, null);
            }
        }
    }

    /// <summary>
    /// 非表示
    /// </summary>
    internal void Hide()
    {
        gameObject.SetActive(false);
        salvagePopup.Hide();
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

        // Cleared first so a repeated Show does not keep rows from the previous call.
        itemData.Clear();
        skills.ForEach(data =>
        {
            itemData.Add(
                new CompositionResult.SkillItem(Composition.TYPE.SKILL, data.Clone())
                );
        });
        abilities.ForEach(data =>
        {
            itemData.Add(
                new CompositionResult.SkillItem(Composition.TYPE.ABILITY, data.Clone())
                );
        });
        // The type of every row's data is set to NORMAL on the entries held in itemData.
        itemData.ForEach(i => i.data.type = UpgradeSkillItemData.TYPE.NORMAL);

        gameObject.SetActive(true);

        msgLabel.text = Localization.Get("CMPS_NOTICE_SALVAGE");
        // Each counter group is shown only if at least one row of its type exists; with two skills
        // and no abilities, only skCountGroup is active.
        skCountGroup.SetActive(itemData.Any(i => i.type == Composition.TYPE.SKILL));
        abCountGroup.SetActive(itemData.Any(i => i.type == Composition.TYPE.ABILITY));

        counterTable.gameObject.SetActive(true);

        skillBooklizeItemCount.num = exeData.num_sk_blankbook;
        abilityBooklizeItemCount.num = exeData.num_ab_blankbook;

        // Repositioned after the groups are toggled so the table lays out only the active ones.
        counterTable.Reposition();

        ScrollViewUtility.SetScrollView(scrollView, itemPrefab, itemData, OnInitializeItem);
    }
    #endregion
}
