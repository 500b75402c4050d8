/*
 * Runs the god-up popup, which toggles between confirm, result and move-scene views under one base
 * object. The owner sets onExecute, while ShowMoveScene supplies onMoveScene. The execute and move
 * buttons only forward to these callbacks.
 */
using CharacterDetailData;
using UnityEngine;

public class CharacterDetailGodUp : MonoBehaviour
{
	public delegate void OnExecuteCallback();

	[System.Serializable]
	public class ConfirmUI
	{
		public UITable itemTable;

		public UILabel rarityMsg;

		public UILabel levelMsg;
	}

	[System.Serializable]
	public class ResultUI
	{
		public UILabel resultMsg;

		public UILabel rarityMsg;

		public UILabel levelMsg;
	}

	public OnExecuteCallback onExecute;

	public OnExecuteCallback onMoveScene;

	[SerializeField]
	private GameObject popupBase;

	[SerializeField]
	private GameObject confirmView;

	[SerializeField]
	private GameObject resultView;

	[SerializeField]
	private GameObject moveView;

	[SerializeField]
	private ConfirmUI confirmUI;

	[SerializeField]
	private ResultUI resultUI;

	[SerializeField]
	private GameObject itemPrefab;

	[SerializeField]
	private Commons.LongTap execBtn;

	/// <summary>
	/// Guards the one-time build of the material rows and messages.
	/// </summary>
	private bool initialized;

	public void ShowConfirm(ItemIconAsset itemAsset, GodUpInfo data)
	{
		popupBase.SetActive(true);
		confirmView.SetActive(true);
		resultView.SetActive(false);
		moveView.SetActive(false);
		// Material rows and messages are built only on the first call. Later calls reuse them and
		// only refresh the execute button, so different GodUpInfo content does not rebuild the
		// list.
		if (!initialized)
		{
			foreach (GodUpMaterial material in data.materials)
			{
				CharacterDetailGodUpMaterial component = NGUITools.AddChild(confirmUI.itemTable.gameObject, itemPrefab).GetComponent<CharacterDetailGodUpMaterial>();
				component.Init(itemAsset, material);
				component.gameObject.SetActive(true);
			}
			confirmUI.rarityMsg.text = string.Format("※レアリティが{0}になります。", CommonAtlasSprite.CharRarityName(data.rarity));
			confirmUI.levelMsg.text = string.Format("※レベル上限が{0}に引き上げられます。", data.maxlevel);
			initialized = true;
		}
		execBtn.isEnabled = data.available;
		base.gameObject.SetActive(true);
		// Repositioned after activation so the table lays out the rows that are now visible.
		confirmUI.itemTable.Reposition();
	}

	public void ShowResult(GodUpResult data, string name)
	{
		popupBase.SetActive(true);
		confirmView.SetActive(false);
		resultView.SetActive(true);
		moveView.SetActive(false);
		resultUI.resultMsg.text = $"{name}は神格化した！";
		resultUI.rarityMsg.text = string.Format("※レアリティが{0}になりました。", CommonAtlasSprite.CharRarityName(data.rarity));
		resultUI.levelMsg.text = string.Format("※レベル上限が{0}になりました。", data.maxlevel);
		base.gameObject.SetActive(true);
	}

	/// <summary>
	/// Unlike the other Show methods, this one does not activate the component's own object, so it
	/// must already be active.
	/// </summary>
	public void ShowMoveScene(OnExecuteCallback callback)
	{
		onMoveScene = callback;
		popupBase.SetActive(true);
		confirmView.SetActive(false);
		resultView.SetActive(false);
		moveView.SetActive(true);
	}

	/// <summary>
	/// Hides the inner views but leaves this object active. OnTapClose deactivates the object
	/// itself.
	/// </summary>
	public void Hide()
	{
		popupBase.SetActive(false);
		confirmView.SetActive(false);
		resultView.SetActive(false);
		moveView.SetActive(false);
	}

	public void OnTapClose()
	{
		base.gameObject.SetActive(false);
	}

	public void OnTapExecute()
	{
		if (onExecute != null)
		{
			onExecute();
		}
	}

	public void OnTapMoveScene()
	{
		if (onMoveScene != null)
		{
			onMoveScene();
		}
	}
}
