using UnityEngine;

/// <summary>
/// The mission list scene. Callers open it with a BootParam naming the tab (daily, normal, event
/// or guild missions) to show first.
/// </summary>
public class Mission : MonoBehaviour
{
	public class BootParam
	{
		public MissionData.Category category;

		public BootParam(MissionData.Category category)
		{
			this.category = category;
		}
	}

	// The tab shown; daily missions when the scene is opened without a BootParam.
	public MissionData.Category category = MissionData.Category.DAILY;

	public void OnStartScene(object param)
	{
		BootParam bootParam = param as BootParam;
		if (bootParam != null)
		{
			category = bootParam.category;
		}
	}
}
