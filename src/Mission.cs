using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The mission list scene. Callers open it with a BootParam naming the tab (daily, normal, event
/// or guild missions) to show first. Each tab asks the server for its missions ("mission/" with the
/// category) and lists them, a MissionListItem a row; the close button removes the scene.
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

	[SerializeField]
	private UIGrid grid;

	[SerializeField]
	private GameObject itemPrefab;

	public void OnStartScene(object param)
	{
		BootParam bootParam = param as BootParam;
		if (bootParam != null)
		{
			category = bootParam.category;
		}
		RequestList();
	}

	/// <summary>A tab's button: the missions of that category (1 daily, 2 normal, 3 event, 4 guild).</summary>
	public void OnClickTab(int tab)
	{
		category = (MissionData.Category)tab;
		RequestList();
	}

	private void RequestList()
	{
		var service = new ProtocolService.DefaultService();
		service.url = "mission/";
		service.request.param.Add("category", (int)category);
		service.onRecieveResponse += OnReceiveList;
		ProtocolManager.Request(service);
	}

	/// <summary>One row for each mission of the answer's "missions".</summary>
	public void OnReceiveList(ProtocolService.ProtocolServiceBase service)
	{
		NGUITools.DestroyChildren(grid.transform);
		object list;
		if (service.responseObject.param.TryGetValue("missions", out list) && list is object[])
		{
			foreach (object row in (object[])list)
			{
				NGUITools.AddChild(grid.gameObject, itemPrefab).GetComponent<MissionListItem>().Init(new MissionListItem.Data(row as IDictionary<string, object>));
			}
		}
		grid.Reposition();
	}

	public void OnClickClose()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Mission);
	}
}
