using UnityEngine;

/// <summary>The accessory detail's parameter view (level, parameters, skill, level reset).</summary>
public partial class AcceDetail
{
	[SerializeField] private AcceDetailViewParam viewParam;

	partial void ShowParam(AcceDetailData.Detail detail)
	{
		viewParam.Init(loader, detail, bootParam.isFromAcceList);
	}
}
