using UnityEngine;

namespace Commons
{
	/// <summary>
	/// One button of a sort popup's ascending/descending pair: the buttons share a toggle group, and
	/// the one whose order is the current one starts selected.
	/// </summary>
	internal class SortOrderButton : MonoBehaviour
	{
		internal enum ORDER
		{
			ACC = 0,
			DESC = 1,
			ASC = ACC,
		}

		[SerializeField] private ORDER _value;
		[SerializeField] private UIToggle toggle;

		internal ORDER Value { get { return _value; } }

		internal void Init(int group, ORDER order)
		{
			toggle.group = group;
			toggle.Set(order == _value, true);
		}
	}
}
