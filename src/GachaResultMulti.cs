/*
 * Fills the fixed set of result icons from the draw list, hiding icons beyond the list's count and
 * ignoring extra entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaResultMulti : MonoBehaviour
{
	[SerializeField]
	private List<GachaCharIcon> charIcons = new List<GachaCharIcon>();

	public void Init(List<GachaCharIcon.Data> dataList, BonusData.Loaders loaders)
	{
		for(int i = 0; i < charIcons.Count; i++) {
			GachaCharIcon icon = charIcons[i];
			if(i < dataList.Count) {
				icon.gameObject.SetActive(true);
				icon.Init(dataList[i], loaders);
			} else {
				icon.gameObject.SetActive(false);
			}
		}
	}
}
