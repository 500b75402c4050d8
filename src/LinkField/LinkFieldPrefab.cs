/*
 * Tile for one numbered link field grid cell. It shows a number sprite, a background chosen by
 * attack count and a defeated mark, and it passes itself to the delegate when tapped.
 */
using UnityEngine;

namespace LinkField
{
	class LinkFieldPrefab : MonoBehaviour
	{
		internal delegate void OnTapDelegate(LinkFieldPrefab item);

		internal OnTapDelegate del;

		// 背景画像
		[SerializeField]
		private UISprite bgSprite;
		// 数字
		[SerializeField]
		private UISprite numberMark;

		// 撃破済み
		[SerializeField]
		private GameObject defeatedMark;

		internal int no { get; private set; }

		internal void Init(int no, LinkFieldData.Status.Grid data, OnTapDelegate del)
		{
			this.no			= no;
			this.del		= del;

			numberMark.spriteName = string.Format("linkfield_number_{0}", no);

			// The panel index counts down as atked rises: atked 0 selects panel 3, and atked 2
			// selects panel 1.
			bgSprite.spriteName = string.Format("guild_linkfield_panel_{0}", 3-data.atked);

			defeatedMark.SetActive(data.isDefeated);
		}

		/// <summary>
		/// このフィールドが押された
		/// </summary>
		public void OnTapThis()
		{
			if (del != null) del.Invoke(this);
		}
	}

}
