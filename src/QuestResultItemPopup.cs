/*
 * Shows a detail popup for one item id: its illustration loaded from an asset bundle path built
 * from the id, its name and description from item master data, and an optional mask behind it;
 * cancel hides it again.
 */
using MasterData;
using UnityEngine;

public class QuestResultItemPopup : MonoBehaviour {
	[SerializeField]
	private UISprite popupMask;
	[SerializeField]
	private GameObject maskObject;
	[SerializeField]
	private UITexture itemIllust;
	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private UILabel descLabel;

	public void Show(AssetBundleLoader loader, int mid) {
		itemIllust.mainTexture = loader.LoadObject("item_illust/" + mid, "N.png") as Texture2D;

		Item data = MonoSingleton<DataManager>.instance.getItemData(mid);
		// Unknown ids blank both labels rather than keeping the last item's text.
		if (data != null) {
			nameLabel.text = data.name;
			descLabel.text = data.desc;
		} else {
			nameLabel.text = string.Empty;
			descLabel.text = string.Empty;
		}

		if (popupMask != null) popupMask.gameObject.SetActive(true);
		if (maskObject != null) maskObject.SetActive(true);
		gameObject.SetActive(true);
	}

	public void Hide() {
		if (popupMask != null) popupMask.gameObject.SetActive(false);
		if (maskObject != null) maskObject.SetActive(false);
		gameObject.SetActive(false);
	}

	public void OnClickCancel() {
		Hide();
	}
}
