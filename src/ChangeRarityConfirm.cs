using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rarity change's confirm view. Show(id) asks the server for the character's (or, in accessory
/// mode, the accessory's) rarity-change detail: the rarity and max level before and after, the
/// note, and the materials it takes (owned/needed). OK is open only when the change is available
/// and every material is owned in full; it hands the id on to the result view (COMPLETE).
/// </summary>
public class ChangeRarityConfirm : MonoBehaviour
{
	[SerializeField] private UILabel baseRareLabel;
	[SerializeField] private UILabel afterRareLabel;
	[SerializeField] private UILabel baseMaxLvLabel;
	[SerializeField] private UILabel afterMaxLvLabel;
	[SerializeField] private UILabel messageLabel;
	[SerializeField] private UIButton okButton;
	[SerializeField] private UIGrid materialGrid;
	[SerializeField] private GameObject materialPrefab;
	[SerializeField] private AssetBundleLoader loader;

	private ChangeRarity.OnViewEventCallback eventCallback;
	private readonly List<ChangeRarityMaterial> materials = new List<ChangeRarityMaterial>();
	private string targetId;

	public bool isActive { get { return gameObject.activeSelf; } }

	/// <summary>True when the change can be made: available, and no material short.</summary>
	public bool canExecute { get; private set; }

	public void Init(ChangeRarity.OnViewEventCallback callback)
	{
		gameObject.SetActive(false);
		eventCallback = callback;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Show(string id)
	{
		targetId = id;
		var service = new ProtocolService.DefaultService();
		bool accs = ChangeRarity.godMode == ChangeRarity.MODE.ACCESSORY;
		service.url = accs ? "equipment/godup/detail/" : "card/cardgodup/detail/";
		service.request.param.Add(accs ? "eid" : "cid", id);
		service.onRecieveResponse += OnReceiveResponse;
		ProtocolManager.Request(service);
	}

	void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		var param = service.responseObject.param;
		string message;
		int baseRare = 0, afterRare = 0, baseMax = 0, afterMax = 0;
		ChangeRarityData.GodUpInfo info = null;
		if (ChangeRarity.godMode == ChangeRarity.MODE.ACCESSORY)
		{
			var detail = new ChangeRarityData.AccsDetail(param);
			message = detail.message;
			if (detail.baseAccs != null) { baseRare = detail.baseAccs.rare; baseMax = detail.baseAccs.maxlevel; info = detail.baseAccs.godUpInfo; }
			if (detail.aftrAccs != null) { afterRare = detail.aftrAccs.rare; afterMax = detail.aftrAccs.maxlevel; }
		}
		else
		{
			var detail = new ChangeRarityData.Detail(param);
			message = detail.message;
			if (detail.baseCard != null) { baseRare = detail.baseCard.rare; baseMax = detail.baseCard.maxlevel; info = detail.baseCard.godUpInfo; }
			if (detail.aftrCard != null) { afterRare = detail.aftrCard.rare; afterMax = detail.aftrCard.maxlevel; }
		}
		if (info != null && info.rarity > 0) afterRare = info.rarity;
		if (info != null && info.maxlevel > 0) afterMax = info.maxlevel;
		SetText(baseRareLabel, baseRare.ToString());
		SetText(afterRareLabel, afterRare.ToString());
		SetText(baseMaxLvLabel, baseMax.ToString());
		SetText(afterMaxLvLabel, afterMax.ToString());
		SetText(messageLabel, message);

		var list = info != null ? info.materials : new List<ChangeRarityData.Material>();
		var itemAsset = new ItemIconAsset(loader);
		canExecute = info != null && info.available;
		for (int i = 0; i < list.Count; i++)
		{
			if (i >= materials.Count)
			{
				var parent = materialGrid != null ? materialGrid.gameObject : gameObject;
				var obj = materialPrefab != null ? NGUITools.AddChild(parent, materialPrefab) : NGUITools.AddChild(parent);
				obj.name = "material" + i;
				materials.Add(obj.GetComponent<ChangeRarityMaterial>() ?? obj.AddComponent<ChangeRarityMaterial>());
			}
			materials[i].gameObject.SetActive(true);
			materials[i].Init(itemAsset, list[i]);
			if (list[i].num < list[i].need && (BonusData.ITEMCATEGORY)list[i].category != BonusData.ITEMCATEGORY.GRAN) canExecute = false;
		}
		for (int i = list.Count; i < materials.Count; i++) materials[i].gameObject.SetActive(false);
		if (materialGrid != null) materialGrid.Reposition();
		if (okButton != null) okButton.isEnabled = canExecute;

		gameObject.SetActive(true);
		if (eventCallback != null) eventCallback(ChangeRarity.VIEWEVENT.ACTIVATE, targetId);
	}

	static void SetText(UILabel label, string text)
	{
		if (label != null) label.text = text;
	}

	/// <summary>OK: the change goes on to the result view, which sends it.</summary>
	public void OnClickOK()
	{
		if (!canExecute) return;
		if (eventCallback != null) eventCallback(ChangeRarity.VIEWEVENT.COMPLETE, targetId);
	}

	public void OnClickCancel()
	{
		Hide();
	}
}
