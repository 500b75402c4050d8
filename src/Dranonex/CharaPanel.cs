using UnityEngine;

namespace Dranonex
{
	/// <summary>巫女並び変えパネル</summary>
	public class CharaPanel : MonoBehaviour
	{
		/// <summary>[UIScroolView]</summary>
		public UIScrollView scrollView;

		/// <summary>[UIGrid]</summary>
		public UIGrid grid;

		/// <summary>[UICenterOnChild]CollcterScript</summary>
		public UICenterOnChild centerOnChild;

		/// <summary>[UIWrapContent]</summary>
		public UIWrapContent wrapContent;
	}
}
