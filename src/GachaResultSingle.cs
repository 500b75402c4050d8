/*
 * Shows only the first drawn card; an empty list leaves the icon untouched.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaResultSingle : MonoBehaviour
{
	[SerializeField]
	private GachaCharIcon charIcon;

	public void Init(List<GachaCharIcon.Data> dataList, BonusData.Loaders loaders)
	{
		if(dataList.Count < 1) {
			return;
		}

		this.charIcon.Init(dataList[0], loaders);
	}
}
