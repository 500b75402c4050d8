namespace Alchemy
{
    using Commons;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class AlchemyConfirmPopup : UIPopup
    {
        /// <summary>
        /// Any picked book with rare at or above this value makes the player acknowledge before
        /// executing.
        /// </summary>
        private static int rareThreshold = 40;
        [SerializeField]
        private UILabel msgLabel;
        [SerializeField]
        private LongTap okButton;
        [SerializeField]
        private GameObject checkMark;
        [SerializeField]
        private LongTap execButton;
        [SerializeField]
        private UITable table;
        [SerializeField]
        private UIGrid iconGrid;
        [SerializeField]
        private UIGrid rateGrid;
        [SerializeField]
        private List<CharacterIconBase> icons = new List<CharacterIconBase>();
        [SerializeField]
        private List<AlchemyRateItem> rates = new List<AlchemyRateItem>();

        /// <summary>
        /// Marked as an error to call, so callers must use the overload that takes the books.
        /// </summary>
        [Obsolete("cannot use this function.", true)]
        public override void Show(UIPopup.Callback callback)
        {
        }

        /// <summary>
        /// Fills one icon per picked copy, in book list order, up to icons.Count. With picks [2, 0,
        /// 1] and 10 icons, icons 0–1 show the first book, icon 2 the third, and icons 3–9 are
        /// hidden.
        /// </summary>
        public virtual void Show(List<AlchemyBookData> books, CharacterIconAsset asset, List<Alchemy.ColorInfo> collist, UIPopup.Callback callback)
        {
            int index = 0;
            bool flag = false;
            for (int i = 0; i < books.Count; i++)
            {
                AlchemyBookData newData = books[i];
                int select = newData.select;
                int j = 0;
                while (j < select)
                {
                    if (index < this.icons.Count)
                    {
                        CharacterIconBase local2 = this.icons[index];
                        local2.gameObject.SetActive(true);
                        CharacterIconBase.Data iconData = new CharacterIconBase.Data((CharacterIconBase.Data) newData);
                        iconData.select = 0;
                        local2.Init(iconData, asset, null);
                        if (newData.rare >= rareThreshold)
                        {
                            flag = true;
                        }
                        index++;
                    }
                    j++;
                }
            }
            for (int k = index; k < this.icons.Count; k++)
            {
                this.icons[k].gameObject.SetActive(false);
            }
            // Rate rows take the groups in collist order; extra rows get null.
            for (int m = 0; m < this.rates.Count; m++)
            {
                if (m < collist.Count)
                {
                    this.rates[m].data = collist[m];
                }
                else
                {
                    this.rates[m].data = null;
                }
            }
            this.checkMark.gameObject.SetActive(false);
            // A high-rarity pick keeps execute disabled and shows the warning and the OK button
            // until OnPressOk runs.
            if (flag)
            {
                this.execButton.isEnabled = false;
                this.msgLabel.gameObject.SetActive(true);
                this.okButton.gameObject.SetActive(true);
            }
            else
            {
                this.execButton.isEnabled = true;
                this.msgLabel.gameObject.SetActive(false);
                this.okButton.gameObject.SetActive(false);
            }
            // The grids and table are repositioned after the popup is shown, once icon visibility
            // is final.
            base.Show(callback);
            this.iconGrid.Reposition();
            this.rateGrid.Reposition();
            this.table.Reposition();
        }

        /// <summary>
        /// Acknowledges the rarity warning by showing the check mark and enabling execute.
        /// </summary>
        public void OnPressOk()
        {
            this.checkMark.gameObject.SetActive(true);
            this.execButton.isEnabled = true;
        }
    }
}
