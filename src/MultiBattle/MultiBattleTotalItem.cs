using UnityEngine;

namespace MultiBattle
{
	/// <summary>One line of the result's totals: what was gained (its icon and name) and how many.</summary>
	public class MultiBattleTotalItem : MonoBehaviour
	{
		[SerializeField] MultiTypeIcon icon;
		[SerializeField] UILabel nameLabel;
		[SerializeField] UILabel numLabel;

		public BonusData.Loaders loaders;

		BonusData.Item _data;

		public BonusData.Item data
		{
			get { return _data; }
			set
			{
				_data = value;
				icon.Init(loaders, _data);
				nameLabel.text = _data == null ? string.Empty : _data.name;
				numLabel.text = _data == null ? string.Empty : Localization.Get("CMN_CROSS") + _data.num;
			}
		}
	}
}
