/*
 * Shows a guild's daily gifts in a scroll view. Init stores the loaders, gift list and owning
 * popup, resets the child toggles, activates the panel and builds the list. OnInitializeItem then
 * fills one item object from the gift at its real index.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Commons;

namespace Guild
{
    public class GuildHomeGiftList : MonoBehaviour
    {
        [SerializeField] private UIScrollView scrollView;
        [SerializeField] private GameObject dailyGiftListItem;
        private List<BonusData.Item> giftList = new List<BonusData.Item>();
        private BonusData.Loaders loaders;
        private GuildHomeDailyGiftPopup parent;

        public void Init(GuildHomeDailyGiftPopup popup, BonusData.Loaders loaders, GuildData.GuildHomeData data)
        {
            this.loaders = loaders;
            // Assigns the data's list itself, not a copy.
            this.giftList = data.dailyGifts;
            this.parent = popup;

            foreach (var toggle in GetComponentsInChildren<UIToggle>())
            {
                toggle.value = false;
            }

            gameObject.SetActive(true);

            UpdateGiftList();
        }

        public void UpdateGiftList()
        {
            var contents = scrollView.GetComponent<UIScrollContent>();
            contents.ClearAll();
            contents.minIndex = 0;
            // With no gifts maxIndex becomes -1 and the loop below creates nothing.
            contents.maxIndex = giftList.Count() - 1;
            contents.onInitializeItem = OnInitializeItem;

            // At most 8 item objects are made; with 20 gifts, objects for indices 0 to 7 are
            // created here.
            int limit = Mathf.Min(8, giftList.Count);
            for (int i = 0; i < limit; i++)
            {
                var item = NGUITools.AddChild(scrollView.gameObject, dailyGiftListItem);
                OnInitializeItem(item, 0, i);
            }

            contents.SortBasedOnScrollMovement();
            scrollView.ResetPosition();
        }

        /// <summary>
        /// wrapIndex is ignored and realIndex indexes giftList directly; the object must carry a
        /// GuildGiftListItem component.
        /// </summary>
        public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
        {
            var item = obj.GetComponent<GuildGiftListItem>();
            item.Init(loaders, giftList[realIndex]);
        }

        // 定型句 ============================================================

        public void OnClickCancel()
        {
            gameObject.SetActive(false);
            parent.gameObject.SetActive(true);
        }
    }
}
