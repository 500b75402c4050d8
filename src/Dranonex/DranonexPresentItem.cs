/*
 * Shows one received present: setting info fills the character icon, the bonus icon, the send time
 * and a localized label with the bonus name and count.
 */
using Commons;
using UnityEngine;

namespace Dranonex
{

	public class DranonexPresentItem : MonoBehaviour
	{
		[SerializeField]
		public LongTap button;
		public BonusData.Loaders loaders;

		[SerializeField]
		private CharacterIconBase mikoIcon;
		[SerializeField]
		private MultiTypeIcon presentIcon;
		[SerializeField]
		private UILabel dateLabel;
		[SerializeField]
		private UILabel nameLabel;
		[SerializeField]
		private UILabel commentLabel;
		[SerializeField]
		private GameObject mikoFrame;

		private PresentInfo _info;

		public PresentInfo info
		{
			set
			{
				_info = value;
				// A null info is stored but leaves the previous display in place. A non-null one
				// needs loaders assigned first and both miko and bonus set.
				if (_info  != null)
				{
					mikoIcon.Init(_info.miko, loaders.iconAsset);
					presentIcon.Init(loaders, _info.bonus, false);
					dateLabel.text = _info.bonus.sndtime;
					nameLabel.text = Localization.Format("SK_PRESENT_FORMAT", _info.bonus.name, _info.bonus.num);
					commentLabel.text = string.Empty;
					mikoFrame.SetActive(false);
				}
			}
			get
			{
				return _info;
			}
		}
	}
}
