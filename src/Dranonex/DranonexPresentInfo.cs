/*
 * Fills one present-history row with the character icon, name and time text, drawing the icon
 * through the popup's shared CharacterIconAsset.
 */
using UnityEngine;

namespace Dranonex
{
	public class DranonexPresentInfo : MonoBehaviour
	{
		[SerializeField]
		private CharacterIconBase mikoIcon;
		[SerializeField]
		private UILabel nameLabel;
		[SerializeField]
		private UILabel timeLabel;

		public void Init(CharacterIconAsset iconAsset, PresentDetailInfo info)
		{
			mikoIcon.Init(info, iconAsset);
			mikoIcon.enableAwakeMark = false;
			nameLabel.text = info.name;
			timeLabel.text = info.timeText;
		}
	}
}
