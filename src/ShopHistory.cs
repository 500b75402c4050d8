using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop's trade history (SceneId.ShopHistory, with a ShopData.HistoryBootParam naming the shop and event): asks
/// "shop/history/" and lists what was bought there, a row each (name, count, price, date), under the stones held (paid
/// and free); the close button removes the scene.
/// </summary>
public class ShopHistory : MonoBehaviour
{
	[SerializeField] private UIGrid grid;
	[SerializeField] private GameObject itemPrefab;
	[SerializeField] private UILabel paidLabel;
	[SerializeField] private UILabel freeLabel;

	public ShopData.HistoryData data { get; private set; }

	private void OnStartScene(object param)
	{
		var boot = param as ShopData.HistoryBootParam ?? new ShopData.HistoryBootParam(ShopData.SHOPTYPE.COIN);
		var service = new ProtocolService.DefaultService();
		service.url = "shop/history/";
		service.request.param.Add("shop_type", (int)boot.type);
		service.request.param.Add("evid", boot.evid);
		service.onRecieveResponse += OnReceiveHistory;
		ProtocolManager.Request(service);
	}

	public void OnReceiveHistory(ProtocolService.ProtocolServiceBase service)
	{
		var p = service.responseObject.param;
		object v;
		data = new ShopData.HistoryData();
		if (p.TryGetValue("num_paid", out v)) data.numPaid = int.Parse(v.ToString());
		if (p.TryGetValue("num_free", out v)) data.numFree = int.Parse(v.ToString());
		if (p.TryGetValue("history", out v) && v is object[])
		{
			foreach (object h in (object[])v) data.histories.Add(new ShopData.HistoryItem(data.histories.Count, null, h as IDictionary<string, object>, string.Empty));
		}
		if (data.histories.Count > 0) data.histories[data.histories.Count - 1].last = true;
		paidLabel.text = data.numPaid.ToString("#,0");
		freeLabel.text = data.numFree.ToString("#,0");
		NGUITools.DestroyChildren(grid.transform);
		foreach (var h in data.histories)
		{
			GameObject row = NGUITools.AddChild(grid.gameObject, itemPrefab);
			row.GetComponent<UILabel>().text = string.Format("{0} x{1} {2} {3}", h.name, h.num, h.price.ToString("#,0"), h.date);
		}
		grid.Reposition();
	}

	public void OnClickClose()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.ShopHistory);
	}
}
