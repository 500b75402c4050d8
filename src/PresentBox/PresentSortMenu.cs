/*
 * Runs the sort and filter popup of the present box. Show copies the active tab view's sort type,
 * order and category into three toggle groups, and its rarity, skill rarity and attribute choices
 * into three shared arrays that seed the filter buttons. OnClickOk reads all of this back and
 * passes it to the Present root through ChangeSortSettings, then closes the popup. SetFilterStatus
 * chooses which filter sections are visible and stores the category in currentFilter.
 * RecordBeforeFilters later uses that category to refresh only the arrays whose sections were
 * visible.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Commons;
using UnityEngine;

namespace PresentBox {
    public class PresentSortMenu : MonoBehaviour
    {
        #region UI Variables
        [SerializeField]
        private Present presentRoot;
        [SerializeField]
        private UITable baseTable;
        [SerializeField]
        private UITable rarityBtnTable;
        [SerializeField]
        private GameObject rarityBase;
        [SerializeField]
        private GameObject skillRarityBase;
        [SerializeField]
        private GameObject attrBase;
        
        [SerializeField]
        private List<PresentSortButtonType> sortBtns = new List<PresentSortButtonType>();
        [SerializeField]
        private List<SortOrderButton> orderBtns = new List<SortOrderButton>();
        [SerializeField]
        private List<PresentCategoryFilterButton> filterBtns = new List<PresentCategoryFilterButton>();

        [SerializeField]
        private List<PresentRarityFilterButton> charRareBtns = new List<PresentRarityFilterButton>();
        [SerializeField]
        private List<PresentSkillRarityFilterButton> skillRareBtns = new List<PresentSkillRarityFilterButton>();
        [SerializeField]
        private List<PresentAttrFilterButton> attrFilter = new List<PresentAttrFilterButton>();

        #endregion

        #region Private Variables

        /// <summary>
        /// Toggle group ids passed to each button's Init, so that UIToggle.GetActiveToggle can
        /// return the selected button of one group.
        /// </summary>
        private const int TYPE_GROUP = 1;
        private const int ORDER_GROUP = 2;
        private const int FILTER_GROUP = 3;

        /// <summary>
        /// An empty array stands for no narrowing. Show also stores a tab list that holds as many
        /// entries as the enum has values as empty, so "all selected" and "none selected" end up
        /// the same.
        /// </summary>
        internal Definition.CharacterRarity[] rarityFilters;
        internal Definition.SkillRarity[] skillRarityFilters;
        internal Definition.ATTR[] attrFilters;

        private PresentCategoryFilterButton.CATEGORY currentFilter;
        #endregion
        /// <summary>
        /// Sort keys carried by PresentSortButtonType. OnClickResetButton restores TIMELIMIT.
        /// </summary>
        public enum TYPE
        {
            NONE = 0,
            TIMELIMIT,

            RARE
        }

        internal void Show()
        {
            this.gameObject.SetActive(true);
            // With no active tab view the popup hides itself again, and the arrays and buttons
            // keep whatever they held before.
            if(!presentRoot.ActiveTabView)
            {
                this.Hide();
                return;
            }

            sortBtns.ForEach(btn => btn.Init(TYPE_GROUP, presentRoot.ActiveTabView.SortType));
            orderBtns.ForEach(btn => btn.Init(ORDER_GROUP, presentRoot.ActiveTabView.SortOrder));
            filterBtns.ForEach(btn => btn.Init(FILTER_GROUP, presentRoot.ActiveTabView.SortFilter));
            
            var charRares = presentRoot.ActiveTabView.cardRares;
            // Example: if CharacterRarity had five values and the tab held all five, rarityFilters
            // becomes empty. If it held two, those two are copied into a new array.
            if(charRares != null && charRares.Count() != Enum.GetValues(typeof(Definition.CharacterRarity)).Length) {
                rarityFilters = charRares.Select(dummy => dummy).ToArray();
            }
            else {
                rarityFilters = new Definition.CharacterRarity[0];
            }
            var skillRares = presentRoot.ActiveTabView.skillRares;
            if(skillRares != null && skillRares.Count() != Enum.GetValues(typeof(Definition.SkillRarity)).Length) {
                skillRarityFilters = skillRares.Select(dummy => dummy).ToArray();
            }
            else {
                skillRarityFilters = new Definition.SkillRarity[0];
            }
            var attributes = presentRoot.ActiveTabView.attrs;
            if( attributes != null && attributes.Count() != Enum.GetValues(typeof(Definition.ATTR)).Length) {
                attrFilters = attributes.Select(dummy => dummy).ToArray();
            }
            else {
                attrFilters = new Definition.ATTR[0];
            }
            
            // Sets currentFilter to the tab's category, so the next OnChangeFilter or OnClickOk
            // reads back the sections that fit it.
            this.SetFilterStatus(presentRoot.ActiveTabView.SortFilter);
            
            charRareBtns.ForEach(btn => btn.Init(rarityFilters));
            skillRareBtns.ForEach(btn => btn.Init(skillRarityFilters));
            attrFilter.ForEach(btn => btn.Init(attrFilters));
        }

        internal void Hide()
        {
            this.gameObject.SetActive(false);
        }

        public void OnClickOk()
        {
            // Saves the selections of the sections visible under currentFilter before they are
            // sent. Arrays for hidden sections keep their earlier values.
            this.RecordBeforeFilters(currentFilter);
            // Each group is expected to have an active toggle carrying the matching button
            // component. Neither lookup result is checked.
            TYPE sortType = UIToggle.GetActiveToggle(TYPE_GROUP).GetComponent<PresentSortButtonType>().type;
            SortOrderButton.ORDER sortOrder = UIToggle.GetActiveToggle(ORDER_GROUP).GetComponent<SortOrderButton>().Value;
            PresentCategoryFilterButton.CATEGORY sortFilter = UIToggle.GetActiveToggle(FILTER_GROUP).GetComponent<PresentCategoryFilterButton>().Value;
            presentRoot.ChangeSortSettings(sortType, sortOrder, sortFilter, rarityFilters, skillRarityFilters, attrFilters);
            presentRoot.closeSortPopup();
        }

        /// <summary>
        /// Only the popup is reset: time-limit sort, ACC order, ALL category and empty arrays, with
        /// the buttons re-initialised from them. Nothing reaches presentRoot until OnClickOk.
        /// </summary>
        public void OnClickResetButton()
        {
            sortBtns.ForEach(btn => btn.Init(TYPE_GROUP, TYPE.TIMELIMIT));
            orderBtns.ForEach(btn => btn.Init(ORDER_GROUP, SortOrderButton.ORDER.ACC));
            filterBtns.ForEach(btn => btn.Init(FILTER_GROUP, PresentCategoryFilterButton.CATEGORY.ALL));

            rarityFilters = new Definition.CharacterRarity[0];
            skillRarityFilters = new Definition.SkillRarity[0];
            attrFilters = new Definition.ATTR[0];
            
            this.SetFilterStatus(PresentCategoryFilterButton.CATEGORY.ALL);

            charRareBtns.ForEach(btn => btn.Init(rarityFilters));
            skillRareBtns.ForEach(btn => btn.Init(skillRarityFilters));
            attrFilter.ForEach(btn => btn.Init(attrFilters));
        }

        /// <summary>
        /// Closes without recording or applying anything. Edits made since Show are not passed on,
        /// and the next Show reloads from the tab view.
        /// </summary>
        public void OnClickOuter()
        {
            presentRoot.closeSortPopup();
        }

        public void OnChangeFilter(UIToggle thisToggle)
        {
            // The handler fires for toggles turning off as well. Only the toggle that was switched
            // on goes on.
            if (!thisToggle.value)
            {
                return;
            }
            // フィルターで設定されていないTabに変えても値が変わらない時があるのでここで処理しておく
            this.RecordBeforeFilters(currentFilter);
            // currentFilter still holds the previous category at this point. The call above
            // therefore saved the buttons that were visible before SetFilterStatus hides some of
            // them.
            UIToggle nowToggle = UIToggle.GetActiveToggle(FILTER_GROUP);
            if (nowToggle == null)
            {
                return;
            }
            PresentCategoryFilterButton.CATEGORY nowValue = nowToggle.GetComponent<PresentCategoryFilterButton>().Value;
            
            SetFilterStatus(nowValue);
        }

        /// <summary>
        /// 並び替え項目の表示状態を変更する。
        /// </summary>
        private void SetFilterStatus(PresentCategoryFilterButton.CATEGORY filter)
        {
            // Every category starts with the N call on each character rarity button. Only
            // ACCESSORY follows it with HN.
            charRareBtns.ForEach(crb => crb.ChangeActive(Definition.CharacterRarity.N));
            // ALL shows all three sections. CHARACTER shows rarity and attribute, ACCESSORY shows
            // rarity only, and BOOK shows skill rarity and attribute. Any other category hides all
            // three.
            switch (filter)
            {
                case PresentCategoryFilterButton.CATEGORY.ALL:
                    rarityBase.SetActive(true);
                    skillRarityBase.SetActive(true);
                    attrBase.SetActive(true);
                    break;

                case PresentCategoryFilterButton.CATEGORY.CHARACTER:
                    rarityBase.SetActive(true);
                    skillRarityBase.SetActive(false);
                    attrBase.SetActive(true);
                    break;

                case PresentCategoryFilterButton.CATEGORY.ACCESSORY:
                    rarityBase.SetActive(true);
                    skillRarityBase.SetActive(false);
                    attrBase.SetActive(false);
                    charRareBtns.ForEach(crb => crb.ChangeActive(Definition.CharacterRarity.HN));
                    break;

                case PresentCategoryFilterButton.CATEGORY.BOOK:
                    rarityBase.SetActive(false);
                    skillRarityBase.SetActive(true);
                    attrBase.SetActive(true);
                    break;

                default:
                    rarityBase.SetActive(false);
                    skillRarityBase.SetActive(false);
                    attrBase.SetActive(false);
                    break;
            }
            // Stored so that RecordBeforeFilters reads this category's sections on the next change
            // or on OK.
            this.currentFilter = filter;
            // The tables are laid out again after the SetActive changes so that they match the
            // sections now shown.
            rarityBtnTable.Reposition();
            baseTable.Reposition();
        }

        /// <summary>
        /// Rebuilds arrays only from buttons that are both initialised and selected, and only for
        /// the sections shown under beforeFilter. For example, CHARACTER refreshes rarityFilters
        /// and attrFilters but leaves skillRarityFilters as it was. A category not listed here
        /// changes nothing, and a section with nothing selected yields an empty array.
        /// </summary>
        private void RecordBeforeFilters(PresentCategoryFilterButton.CATEGORY beforeFilter)
        {
            if (beforeFilter == PresentCategoryFilterButton.CATEGORY.ALL)
            {
                rarityFilters = charRareBtns.Where(btn => btn.isInited && btn.isSelected).Select(btn => btn.rarity).ToArray();
                skillRarityFilters = skillRareBtns.Where(btn => btn.isInited && btn.isSelected).Select(btn => btn.rarity).ToArray();
                attrFilters = attrFilter.Where(btn => btn.isInited && btn.isSelected).Select(btn => btn.attribute).ToList().ToArray();
            }
            else if (beforeFilter == PresentCategoryFilterButton.CATEGORY.CHARACTER)
            {
                rarityFilters = charRareBtns.Where(btn => btn.isInited && btn.isSelected).Select(btn => btn.rarity).ToArray();
                attrFilters = attrFilter.Where(btn => btn.isInited && btn.isSelected).Select(btn => btn.attribute).ToArray();
            }
            else if (beforeFilter == PresentCategoryFilterButton.CATEGORY.ACCESSORY)
            {
                rarityFilters = charRareBtns.Where(btn => btn.isInited && btn.isSelected).Select(btn => btn.rarity).ToArray();
            }
            else if (beforeFilter == PresentCategoryFilterButton.CATEGORY.BOOK)
            {
                skillRarityFilters = skillRareBtns.Where(btn => btn.isInited && btn.isSelected).Select(btn => btn.rarity).ToArray();
                attrFilters = attrFilter.Where(btn => btn.isInited && btn.isSelected).Select(btn => btn.attribute).ToArray();
            }
        }
    }
}
