using UnityEngine;

namespace MultiBattle
{
	/// <summary>An area of the area list: its banner and the time it stays open; a tap hands the item to onClick.</summary>
	public class MultiBattleAreaItem : MonoBehaviour
	{
		public delegate void OnClickItem(MultiBattleAreaItem item);
		public OnClickItem onClick;

		[SerializeField] UITexture banner;
		[SerializeField] UILabel remainLabel;

		AreaData _data;

		public AreaData data
		{
			get { return _data; }
			set
			{
				_data = value;
				if (_data == null) return;
				banner.mainTexture = _data.tex;
				remainLabel.text = _data.remain;
			}
		}

		public void OnPressButton()
		{
			if (onClick != null) onClick(this);
		}
	}
}
