/*
 * Fills the fixed list of character icons with the draw results in order. Each result gets one
 * icon, slots past the end of the list are hidden, and results beyond the slot count are not
 * shown.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Gacha
{
	/// <summary>
	/// ガチャ結果:復数結果/限定1ピック結果クラス
	/// </summary>
	public class GachaResultMulti : MonoBehaviour
	{
		[SerializeField]
		private List<GachaCharIcon> charIcons = new List<GachaCharIcon>();

		public void Init(List<GachaCharIcon.Data> dataList, BonusData.Loaders loaders)
		{
			for (int i = 0; i < this.charIcons.Count; ++i)
			{
				var icon = this.charIcons[i];
				if (i < dataList.Count)
				{
					icon.gameObject.SetActive(true);
					icon.Init(dataList[i], loaders);
				}
				else
				{
					icon.gameObject.SetActive(false);
				}
			}
		}
	}
}
