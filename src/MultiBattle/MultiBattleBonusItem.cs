/*
 * Shows one battle bonus row: setting data fills the icon, title and "×count" label, and setting
 * null clears them. loaders must be assigned before data.
 */
using UnityEngine;

namespace MultiBattle
{
	public class MultiBattleBonusItem : MonoBehaviour
	{
		[SerializeField]
		private UILabel descLabel;
		[SerializeField]
		private UILabel numLabel;
		[SerializeField]
		private MultiTypeIcon icon;

		public BonusData.Loaders loaders;

		private BattleBonus _data;
		public BattleBonus data
		{
			set
			{
				this._data = value;
				if (this._data != null)
				{
					this.icon.Init(this.loaders, this._data.bonus, false);
					this.icon.AddOnTapToShowDetail();
					this.descLabel.text = this._data.title;
					// The localized CMN_CROSS prefix is followed by the bonus count.
					this.numLabel.text = Localization.Get("CMN_CROSS") + this._data.bonus.num;
				}
				else
				{
					this.icon.Init(this.loaders, null);
					this.descLabel.text = string.Empty;
					this.numLabel.text = string.Empty;
				}
			}
			get
			{
				return this._data;
			}
		}
	}
}
