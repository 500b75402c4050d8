/*
 * Fills one tournament reward row from an ItemInfo. Init first hides every icon slot and the title
 * block, then walks the bonus item list, sending title-category items to the single title block
 * and the rest to preset icon slots. It then shows one of two divider lines by the term flag; with
 * null data it clears the label and hides both lines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tournament
{
	public class RewardItem : MonoBehaviour
	{
		[SerializeField]
		private UILabel titleLabel;

		[SerializeField]
		private UITable table;

		[SerializeField]
		private List<IconInfo> icons = new List<IconInfo> ();

		[SerializeField]
		private TitleInfo title;

		[SerializeField]
		private GameObject line1;

		[SerializeField]
		private GameObject line2;

		private BonusData.Loaders loaders;
		private ItemInfo data;

		internal void Init(BonusData.Loaders loaders,ItemInfo data)
		{
			this.loaders = loaders;
			this.data = data;

			foreach (IconInfo ii in icons) {
				ii.container.SetActive (false);
			}

			if (title != null) {
				title.container.SetActive (false);
			}

			if (data != null) {
				if (titleLabel != null) {
					titleLabel.text = data.title;
					// A fontsize of zero or less falls back to 20.
					titleLabel.fontSize = (data.fontsize <= 0 ) ? 20 : data.fontsize;
				}


				for(int i = 0; i < data.bonus.item_list.Count; i++)
				{
					BonusData.Item info = data.bonus.item_list [i];
					if (info.category == BonusData.ITEMCATEGORY.TITLE) {
						if (title != null) {
							title.container.SetActive (true);
							title.title.text = info.name;
						}
					} else if (i < icons.Count) {
						icons [i].container.SetActive (true);
						icons [i].num.text = Localization.Format ("CMN_NO_NAME_COUNT_FORMAT", info.num);
						MultiTypeIcon icon = icons [i].icon;
						icon.Init (loaders, info, false);
						icon.AddOnTapToShowDetail (false);
					}
				}

				if (table != null) {
					// Lays the table out again after slots were shown or hidden.
					table.Reposition ();
				}
				if (line1 != null) {
					// The two lines are exclusive: term true shows line1, false shows line2.
					line1.SetActive (data.term);
				}
				if (line2 != null) {
					line2.SetActive (!data.term);
				}
			} else {
				if (titleLabel != null) {
					titleLabel.text = string.Empty;
				}
				if (line1 != null) {
					line1.SetActive (false);
				}
				if (line2 != null) {
					line2.SetActive (false);
				}

			}
		}

		public class ItemInfo
		{
			public string title = string.Empty;
			public RewardBonusData bonus;
			public bool term = true;
			public int fontsize = 0;

			public ItemInfo(string title,RewardBonusData bonus,bool term,int fontsize)
			{
				this.title = title;
				this.bonus = bonus;
				this.term = term;
				this.fontsize = fontsize;
			}
		}

		/// <summary>
		/// One preset slot, assigned in the inspector, whose container Init toggles and whose icon
		/// and count label it fills.
		/// </summary>
		[Serializable]
		public class IconInfo
		{
			public GameObject container;
			public MultiTypeIcon icon;
			public UILabel num;
		}

		[Serializable]
		public class TitleInfo
		{
			public GameObject container;
			public UILabel title;
		}
	}
}
