/*
 * Base popup that pages through ranking terms by year and month. InitPager builds a list of terms
 * with unique localized labels, and currentIndex selects one of them. The arrow buttons and the
 * pager dialog move that index and call Reload, which subclasses override to show the selected
 * term. UpdatePager syncs the label and button states to the index.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ranking
{
    public class RankingPopup : UIPopup 
    {
        [System.Serializable]
        public class PagerInfo
        {
            public CommonPagerPopup pagerPopup;
            public Commons.LongTap pagerButton;
            public UILabel pagerLabel;
            public Commons.LongTap leftButton;
            public Commons.LongTap rightButton;
        }
        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("pagerInfo")] PagerInfo pagerInfo = null;

        //ページャー項目
        List<DayInfoData> pagerItems = null;
        int currentIndex = 0;

        /// <summary>
        /// Both are null until InitPager has run with a non-empty list; firstDay is always entry 0.
        /// </summary>
        protected DayInfoData firstDay { get { return pagerItems == null ? null : pagerItems[0]; } }
        protected DayInfoData currentDay { get { return pagerItems == null ? null : pagerItems[currentIndex]; } }

        /// <summary>
        /// Empty here; called only after currentIndex has actually changed.
        /// </summary>
        protected virtual void Reload()
        {
        
        }

        //ページャー項目を追加
        protected virtual void InitPager(List<DayInfoData> term_list)
        {
            // Reset before the empty check, so a null or empty list leaves no pages and index 0.
            pagerItems = null;
            currentIndex = 0;

            if (term_list == null || term_list.Count <= 0)
                return;

            //ページャー項目
            pagerItems = new List<DayInfoData>();
            var exists = new HashSet<string>();

            foreach (var t in term_list)
            {
                // The label is written onto each passed DayInfoData, duplicates included; e.g. two
                // terms in the same year and month produce one page, keeping the first.
                t.label = Localization.Format("CMN_YEAR_MONTH_FORMAT", t.year, t.month);
                if (exists.Contains(t.label))
                    continue;

                pagerItems.Add(t);
                exists.Add(t.label);
            }
        }

        //矢印ボタンを押した
        protected virtual void OnPressArrow(GameObject go)
        {
            if (pagerItems == null)
                return;

            if (go.name == "left") //新しい日へ
            {
                // left moves toward higher indexes and right toward lower ones, clamped to
                // 0..Count-1; e.g. with 3 pages at index 2, left does nothing and Reload is not
                // called.
                if (currentIndex < pagerItems.Count - 1)
                {
                    ++currentIndex;
                    this.Reload();
                }
            }
            else if (go.name == "right") //古い日へ
            {
                if (currentIndex > 0)
                {
                    --currentIndex;
                    this.Reload();
                }
            }
        }

        //ページャーを押した
        protected virtual void OnPressPager()
        {
            if (pagerItems == null)
                return;

            this.pagerInfo.pagerPopup.Show(pagerItems.Select(a => a.label).ToList(), OnPagerCallback);
        }

        //ページャーダイアログから選んだ
        protected virtual void OnPagerCallback(object obj)
        {
            if (pagerItems == null || obj == null)
                return;

            // Labels are unique after InitPager, so at most one page matches; picking the current
            // page does not reload.
            var selectLabel = obj.ToString();
            for (int i = 0; i < pagerItems.Count; i++)
            {
                if (pagerItems[i].label == selectLabel)
                {
                    if (currentIndex != i)
                    {
                        currentIndex = i;
                        this.Reload();
                    }
                    break;
                }
            }
        }

        //ページャー更新
        protected virtual void UpdatePager()
        {
            if (pagerItems != null)
            {
                // Once pagerItems exists it holds at least one page, since InitPager only creates
                // it for a non-empty list and always keeps the first term.
                pagerInfo.pagerButton.isEnabled = pagerItems.Count > 0;
                pagerInfo.pagerLabel.text = pagerItems.Count <= 0 ? string.Empty : pagerItems[currentIndex].label;
                pagerInfo.leftButton.isEnabled = currentIndex < pagerItems.Count - 1;
                pagerInfo.rightButton.isEnabled = currentIndex > 0;
            }
            else
            {
                pagerInfo.pagerButton.isEnabled = false;
                pagerInfo.pagerLabel.text = string.Empty;
                pagerInfo.leftButton.isEnabled = false;
                pagerInfo.rightButton.isEnabled = false;
            }
        }
    }
}
