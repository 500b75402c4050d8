using UnityEngine;

namespace MultiBattle
{
	/// <summary>
	/// One row of the multi battle ability list: the ability's name, whether the player owns it and whether
	/// it is selected; pressing it hands the row to onPress.
	/// </summary>
	public class MultiBattleAbilityItem : MonoBehaviour
	{
		public delegate void OnPress(MultiBattleAbilityItem item);
		public OnPress onPress;

		[SerializeField] UILabel nameLabel;
		[SerializeField] GameObject selectMark;
		[SerializeField] GameObject setMark;
		[SerializeField] GameObject notOwnedMask;

		AbilityData _data;
		public AbilityData data
		{
			get { return _data; }
			set { _data = value; UpdateData(); }
		}

		/// <summary>Shows the current state of data (it changes when another row is pressed).</summary>
		public void UpdateData()
		{
			bool has = _data != null;
			if (nameLabel != null) nameLabel.text = has && _data.master != null ? _data.master.name : string.Empty;
			if (selectMark != null) selectMark.SetActive(has && _data.selected);
			if (setMark != null) setMark.SetActive(has && _data.isset);
			if (notOwnedMask != null) notOwnedMask.SetActive(has && !_data.isowned);
		}

		/// <summary>The row's button.</summary>
		public void OnPressItem()
		{
			if (onPress != null) onPress(this);
		}
	}
}
