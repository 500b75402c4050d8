using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The accessory book (SceneId.AcceBook, added by My Page's sub menu): every accessory of the master table, those the
/// player has owned ("book/accessory/": own_ids) shown and the others greyed; a tap on an owned one opens its detail (of
/// the master table). Return or cancel tells the sub menu and removes the scene, as the character book does.
/// </summary>
public class AcceBook : MonoBehaviour
{
	[SerializeField] private AssetBundleLoader loader;
	[SerializeField] private UIGrid grid;
	[SerializeField] private GameObject iconPrefab;

	private PopupParentInterface popupParent;
	private HashSet<long> owned = new HashSet<long>();
	private AccessoryIconAsset iconAsset;

	private void OnStartScene(object param)
	{
		popupParent = param as PopupParentInterface;
		var service = new ProtocolService.DefaultService();
		service.url = "book/accessory/";
		service.onRecieveResponse += OnReceiveResponse;
		ProtocolManager.Request(service);
	}

	public void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		object ids;
		owned.Clear();
		if (service.responseObject.param.TryGetValue("own_ids", out ids) && ids is object[])
		{
			foreach (object id in (object[])ids) owned.Add(long.Parse(id.ToString()));
		}
		loader.Clear();
		iconAsset = new AccessoryIconAsset(loader);
		foreach (var eq in MonoSingleton<DataManager>.instance.AllEquipmentList()) iconAsset.AddLoadMasterId(eq.id);
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load();
	}

	public void OnLoadAsset()
	{
		NGUITools.DestroyChildren(grid.transform);
		foreach (var eq in MonoSingleton<DataManager>.instance.AllEquipmentList())
		{
			var icon = NGUITools.AddChild(grid.gameObject, iconPrefab).GetComponent<AccessoryIconBase>();
			icon.name = eq.id.ToString();
			icon.Init(new AccessoryIconBase.Data { mid = eq.id, rare = eq.rare, master = eq }, iconAsset, OnClickIcon);
			icon.SetDisable(!owned.Contains(eq.id));
		}
		grid.Reposition();
		if (popupParent != null) popupParent.OnOpenPopup();
	}

	private void OnClickIcon(AccessoryIconBase icon)
	{
		if (icon.IsDisable()) return;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, new AcceDetail.BootParam { mid = icon.data.mid, isMaster = true });
	}

	public void OnClickCancel()
	{
		if (popupParent != null) popupParent.OnCancelPopup();
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.AcceBook);
	}

	public void OnClickReturn()
	{
		if (popupParent != null) popupParent.OnClosePopup();
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.AcceBook);
	}
}
