/*
 * Shows one bonus item's icon and name in a row; loaders must be set before data, because the data
 * setter passes them to the icon.
 */
using UnityEngine;

namespace Alchemy
{
	public class AlchemyDetailItem : MonoBehaviour
	{
		[SerializeField] MultiTypeIcon icon;
		[SerializeField] UILabel nameLabel;

		public BonusData.Loaders loaders;

		public BonusData.Item data
		{
			set
			{
				icon.Init(loaders, value);
				icon.AddOnTapToShowDetail(false);
				nameLabel.text = value.name;
			}
		}
	}
}
