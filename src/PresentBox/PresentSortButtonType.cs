/*
 * Marks its toggle on only when the current sort type equals this button's serialized type.
 */
using UnityEngine;

namespace PresentBox
{
	internal class PresentSortButtonType : MonoBehaviour
	{
		[SerializeField]
		internal PresentSortMenu.TYPE type;

		[SerializeField]
		private UIToggle toggle;

		internal void Init(int group, PresentSortMenu.TYPE sortType)
		{
			this.toggle.group = group;
			this.toggle.Set(this.type == sortType, true);
		}
	}
}
