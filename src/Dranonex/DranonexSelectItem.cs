/*
 * One row of the miko selection list, showing the icon, name, byword, selected state, mission
 * hearts and a lock mask for one MikoInfo.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonex
{
	public class DranonexSelectItem : MonoBehaviour
	{
		[SerializeField]
		private CharacterIconBase mikoIcon;

		[SerializeField]
		private UILabel nameLabel;

		[SerializeField]
		private UILabel bywordLabel;

		[SerializeField]
		private GameObject selectedLabel;

		[SerializeField]
		private GameObject nonSelectedLabel;

		[SerializeField]
		private List<DranonexHeart> hearts = new List<DranonexHeart> ();

		[SerializeField]
		private GameObject lockMask;

		public Commons.LongTap button;

		private MikoInfo _data;

		/// <summary>
		/// Stays null until Init runs, and the select popup reads it when a row is tapped.
		/// </summary>
		public MikoInfo data {
			get {
				return _data;
			}
		}

		public void Init (CharacterIconAsset iconAsset, MikoInfo info)
		{
			_data = info;
			mikoIcon.Init (info, iconAsset, null);
			nameLabel.text = info.name;
			bywordLabel.text = info.byword;
			// Exactly one of the selected and non-selected markers is active.
			if (info.selected) {
				selectedLabel.SetActive (true);
				nonSelectedLabel.SetActive (false);
			} else {
				selectedLabel.SetActive (false);
				nonSelectedLabel.SetActive (true);
			}
			// Hearts are display-only here. With 5 hearts and 3 missions, hearts 0 to 2 show
			// missions 0 to 2 and hearts 3 and 4 are disabled.
			for (int i = 0; i < hearts.Count; i++) {
				DranonexHeart dranonexHeart = hearts [i];
				dranonexHeart.viewOnly = true;
				if (i < info.mission_list.Count) {
					dranonexHeart.enabled = true;
					dranonexHeart.info = info.mission_list [i];
				} else {
					dranonexHeart.enabled = false;
				}
			}
			// The lock mask shows only when release_flg is 0, and any other value hides it.
			lockMask.SetActive (info.release_flg == 0);
		}
	}
}
