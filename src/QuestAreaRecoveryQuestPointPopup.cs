/*
 * A popup that restores quest points by spending coins or items. OnStartScene reads the boot
 * parameters, hides the caller's return button and every panel, builds the item list with a coin
 * entry at the front, and shows the first panel once the item illustrations have loaded. Picking
 * the coin leads to a single-use confirm; any other item leads to a multi-item confirm whose count
 * is driven by held plus and minus buttons through Update. OnClickUseItem sends the recovery
 * request, and OnReceiveUseItem refreshes the list and shows the result or an alert. The shared
 * state is the selected item, the static coin_price that the nested panels read, and the spinner's
 * direction and startTime.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestAreaRecoveryQuestPointPopup : MonoBehaviour {

	public class BootParam {
		public GameObject returnBtn;
		public int questId;
		public IDictionary<string, object> data;
	}

	[SerializeField]
	private AssetBundleLoader loader;
	[SerializeField]
	private PopupBase initial;
	[SerializeField]
	private SelectItem selectItem;
	[SerializeField]
	private ConfirmToUse confirmToUse;
	[SerializeField]
	private Result result;
	[SerializeField]
	private ConfirmToUseMultiItems confirmToUseMultiItems;

	private BonusData.Loaders loaders;

	// 選択したアイテム
	private ItemList.ItemListData.Item selected;

	// 初期時にもらっていた情報
	private BootParam bootParam;

	// 復帰ボタン
	private GameObject parentReturnBtn;

	// カエルコインの価格
	private static int coin_price;

	// スピナーの向き
	private int direction = 0;

	// スピナー操作を始めた時間
	private float startTime = 0f;

	void Awake() {
		loaders = new BonusData.Loaders(loader);
	}

	/// <summary>
	/// param must be a BootParam with returnBtn and data set; otherwise the as-cast yields null and
	/// the following lines throw.
	/// </summary>
	void OnStartScene(object param) {
		InitSpiner();

		bootParam = param as BootParam;
		
		parentReturnBtn = bootParam.returnBtn;
		IDictionary<string, object> data = bootParam.data;

		// The caller's return button stays hidden while this popup is open, and OnClickClose turns
		// it back on.
		parentReturnBtn.SetActive(false);
		initial.Hide();
		selectItem.Hide();
		confirmToUse.Hide();
		result.Hide();

		loaders = new BonusData.Loaders(loader);

		selectItem.loaders = loaders;
		selectItem.onSelectItem = OnClickItem;

		object value;
		// coin_price is static, so the nested panel classes can read it directly. If the key is
		// missing, the value from an earlier popup stays.
		if (data.TryGetValue("coin_price", out value))
		{
			coin_price = int.Parse(value.ToString());
		}

		// Clearing first stops a reopened popup from adding the same items twice.
		selectItem.items.Clear();
		if (data.TryGetValue("qpt_recovery_items", out value))
		{
			List<ItemList.ItemListData.Item> itemList = new List<ItemList.ItemListData.Item>();

			// 並び順のソートはAPI側で行う
			foreach (object obj in (value as object[]))
			{
				itemList.Add(new ItemList.ItemListData.Item(loaders, obj as IDictionary<string, object>));
			}

			foreach (ItemList.ItemListData.Item item in itemList)
			{
				selectItem.items.Add(item);
				loader.Add("item_illust/" + item.mid);
			}
		}

        {
            var itemList = selectItem.items;
            int position = 0;

            // 先頭にコインを挿入する
            ItemList.ItemListData.Item coinItem = new ItemList.ItemListData.Item(loaders, null);

            coinItem.name = Localization.Format("QST_PT_RECOVER_ALL_FORMAT", coin_price);

            itemList.Insert(position, coinItem);
        }

		// Clearing the handlers first means only OnLoadItemAsset runs when this load finishes.
		loaders.loader.onLoad.Clear();
		EventDelegate.Set(loaders.loader.onLoad, OnLoadItemAsset);
		loaders.loader.Load(true);
	}

	public void OnLoadItemAsset()
	{
		initial.Show ();
		gameObject.SetActive(true);

		selectItem.Init();
	}

	/// <summary>
	/// Rebuilds the list each time, so counts changed by an earlier use are shown and items that
	/// reached zero drop out.
	/// </summary>
	public void OnClickToGoItemList()
	{
		selectItem.Init();

		initial.Hide();
		confirmToUse.Hide();
		result.Hide();
		confirmToUseMultiItems.Hide();

		selectItem.Show();
	}

	/// <summary>
	/// The coin goes straight to the single confirm panel, and other items go to the multi-item
	/// count panel.
	/// </summary>
	void OnClickItem(ItemList.ItemListData.Item item)
	{
		selected = item;

		if (selected.is_coin)
		{
			OnClickToGoConfirm();
		}
		else
		{
			selectItem.Hide();

			confirmToUseMultiItems.Init(loaders, selected);
			confirmToUseMultiItems.Show();
		}
	}

	public void OnClickShop()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Shop);
	}

	public void OnClickToGoConfirm()
	{
		selectItem.Hide();
		result.Hide();
		confirmToUseMultiItems.Hide();

		confirmToUse.Init(loaders, selected);
		confirmToUse.Show();
	}

	/// <summary>
	/// Reached from the result panel; it reopens the same confirm path for the item already
	/// selected.
	/// </summary>
	public void OnClickContinueToUse()
	{
		if (selected.is_coin)
		{
			OnClickToGoConfirm();
		}
		else
		{
			result.Hide();
			confirmToUseMultiItems.Init(loaders, selected);
			confirmToUseMultiItems.Show();
		}
	}

	/// <summary>
	/// When the item cannot be used, no request is sent. For the coin, the shop popup opens and,
	/// after a reload, the selected coin count is refreshed from player data and the confirm panel
	/// is rebuilt. For any other item, a shortage alert is shown.
	/// </summary>
	public void OnClickUseItem()
	{
		if (!selected.is_enable)
		{
			if (selected.is_coin)
			{
				MonoSingleton<ApplicationManager>.instance.gotoShopPopup.Show(string.Empty);
				MonoSingleton<ApplicationManager>.instance.gotoShopPopup.onReloadStone = delegate ()
				{
					selected.num = MonoSingleton<DataManager>.instance.playerData.coin;
					confirmToUse.Init(loaders, selected);
				};
			}
			else
			{
				Alert.cautionDesc = Localization.Get("QST_NOT_ENOUGH_ITEM");
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
			}
			return;
		}

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = @"quest/area/recovery/";
		service.request.param.Add("mid", selected.mid);
		// The coin spends coin_price; other items spend the spinner count. For example, a count of
		// 3 sends consume_num 3.
		service.request.param.Add("consume_num", selected.is_coin ? coin_price : confirmToUseMultiItems.consumeNum);
		service.request.param.Add("qid", bootParam.questId);
		service.onRecieveResponse += OnReceiveUseItem;
		service.isLoading = false;
		ProtocolManager.Request(service);
		// The app-wide connect loading screen is shown here, and OnReceiveUseItem hides it.
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	/// <summary>
	/// Missing "is_enable" or "remains" keys leave false and 0. result.Init runs before
	/// selected.num is updated below, so it still sees the count from before the use.
	/// </summary>
	public void OnReceiveUseItem(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading();

		IDictionary<string, object> data = service.responseObject.param;
		object obj;
		bool isEnable = false;
		int afterNum = 0;
		if (data.TryGetValue("is_enable", out obj))
		{
			isEnable = int.Parse(obj.ToString()) == 1;
		}
		if (data.TryGetValue("remains", out obj))
		{
			afterNum = int.Parse(obj.ToString());
		}
		result.Init(selected, isEnable, afterNum);

		// When "mid" is present, the selected item is marked usable and its count becomes the
		// player's coin total or the remaining number. SelectItem.Init then drops it if that
		// reached zero.
		if (data.TryGetValue("mid", out obj))
		{
			long mid = long.Parse(obj.ToString());
			selected.is_enable = true;
			selected.num = (selected.is_coin ? MonoSingleton<DataManager>.instance.playerData.coin : afterNum);
			selectItem.Init();
		}

		confirmToUse.Hide();
		confirmToUseMultiItems.Hide();

		// A status of 1 shows the result. Any other status shows a "points already at maximum"
		// alert and closes the popup. If the key is missing, the confirm panels are hidden and no
		// panel is shown.
		if (data.TryGetValue("status", out obj))
		{
			if (int.Parse(obj.ToString()) == 1)
			{
				result.Show();
			}
			else
			{
				Alert.cautionDesc = Localization.Get("QST_PT_MAX_ALREADY");
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
				OnClickClose();
			}
		}
	}

	/// <summary>
	/// A direction of 0 means no plus or minus button is being held.
	/// </summary>
	private void InitSpiner()
	{
		direction = 0;
	}

	/// <summary>
	/// Each frame while a button is held and the count panel is open, the count advances by a rate
	/// that depends on how long it has been held.
	/// </summary>
	void Update()
	{
		if (direction != 0 && confirmToUseMultiItems.isShowing)
		{
			confirmToUseMultiItems.updateForLongTap(startTime, direction);
		}
	}

	public void OnClickClose()
	{
		parentReturnBtn.SetActive(true);
		// Removes the scene that owns this popup, found through its SceneRoot parent.
		MonoSingleton<SceneManager>.instance.RemoveScene(GetComponentInParent<SceneRoot>().sceneId);
	}

	/// <summary>
	/// setNumber resets the float accumulator to the current whole count, and SetCount(1) steps up
	/// by one at once; for example, 3 becomes 4, within the limit.
	/// </summary>
	public void OnDownPlus()
	{
		startTime = Time.time;
		confirmToUseMultiItems.setNumber();
		direction = 1;
		if (confirmToUseMultiItems.isShowing)
		{
			confirmToUseMultiItems.SetCount(1f);
		}
	}

	public void OnDownMinus()
	{
		startTime = Time.time;
		confirmToUseMultiItems.setNumber();
		direction = -1;
		if (confirmToUseMultiItems.isShowing)
		{
			// Minus subtracts a tiny amount so the int truncation drops the count by one: 3.0
			// becomes 2.999, which gives 2.
			confirmToUseMultiItems.SetCount(-0.001f);
		}
	}

	public void OnUpPlus()
	{
		direction = 0;
	}

	public void OnUpMinus()
	{
		direction = 0;
	}

	public void OnClickRecoverMaxQpt()
	{
		if (confirmToUseMultiItems.isShowing)
		{
			confirmToUseMultiItems.clickedRecoverMaxQpt();
		}
	}

	/// <summary>
	/// baseContent is optional, and Show and Hide skip it when it is null.
	/// </summary>
	[System.Serializable]
	private class PopupBase
	{
		[SerializeField]
		protected GameObject basePopup;
		[SerializeField]
		protected GameObject baseContent;

		public void Show()
		{
			basePopup.SetActive(true);
			if (baseContent != null)
			{
				baseContent.SetActive(true);
			}
		}

		public void Hide()
		{
			basePopup.SetActive(false);
			if (baseContent != null)
			{
				baseContent.SetActive(false);
			}
		}
	}

	[System.Serializable]
	private class SelectItem : PopupBase
	{
		public OnSelectItem onSelectItem;
		[SerializeField]
		private UIScrollView scrollView;
		[SerializeField]
		private GameObject itemListPrefab;
		[SerializeField]
		private UILabel numLabel;
		[SerializeField]
		private GameObject shopGroup;

		public BonusData.Loaders loaders;
		public List<ItemList.ItemListData.Item> items = new List<ItemList.ItemListData.Item>();

		/// <summary>
		/// The panel is shown at x=640 while the rows are built, then hidden and moved back to 0.
		/// Non-coin items with a count of zero are removed from items itself. An empty list gives
		/// maxIndex -1.
		/// </summary>
		public void Init()
		{
			basePopup.transform.localPosition = new Vector3(640, 0);
			Show();

			// 個数が0のアイテムをフィルタする
			items = items.Where(i=>(i.num>0||i.is_coin)).ToList();

			UIScrollContent scrollContent = scrollView.GetComponent<UIScrollContent>();
			scrollContent.onInitializeItem = OnInitializeItem;
			scrollContent.minIndex = 0;
			scrollContent.maxIndex = items.Count - 1;
			scrollContent.ClearAll();

			for (int i = 0; i < items.Count; ++i)
			{
				GameObject obj = NGUITools.AddChild(scrollView.gameObject, itemListPrefab);
				OnInitializeItem(obj, 0, i);
			}
			scrollContent.SortBasedOnScrollMovement();
			scrollView.ResetPosition();

			numLabel.text = Localization.Format("QST_ITEM_COUNT_FORMAT", items.Count.ToString());

			Hide();

			basePopup.transform.localPosition = new Vector3(0, 0);
		}

		/// <summary>
		/// Binds row realIdx to items[realIdx] and forwards the row's click to onSelectItem.
		/// </summary>
		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			ItemList.ItemListData.Item data = items[realIdx];

			ItemList.ItemListPrefab itemListPrefab = obj.GetComponent<ItemList.ItemListPrefab>();
			itemListPrefab.Init(loaders, data);
			itemListPrefab.onClick = OnClickPresent;
		}

		public void OnClickPresent(ItemList.ItemListData.Item data)
		{
			if (onSelectItem != null) onSelectItem(data);
		}

		public delegate void OnSelectItem(ItemList.ItemListData.Item item);
	}

	[System.Serializable]
	private class ConfirmToUse : PopupBase
	{
		[SerializeField]
		private ItemIcon itemIcon;
		[SerializeField]
		private UILabel label1;
		[SerializeField]
		private UILabel label2;

		/// <summary>
		/// Shows the cost of one use: coin_price for the coin or 1 for an item, plus a gain of
		/// ef_val points. For example, num 5, ef_val 10 and qpt 20 show 5→4 and 20→30.
		/// </summary>
		public void Init(BonusData.Loaders loaders, ItemList.ItemListData.Item item)
		{
			int afterNum = item.is_coin ? coin_price : 1;
			int ptNum = MonoSingleton<DataManager>.instance.playerData.qpt;
			itemIcon.Init(loaders.itemAsset, item.is_coin ? BonusData.ITEMCATEGORY.COIN : BonusData.ITEMCATEGORY.ITEM, 0, (int)item.mid);
			label1.text = Localization.Format("QST_PT_RECOVER_FORMAT",
				item.is_coin ? Localization.Get("CMN_COIN") : item.name,
				System.Environment.NewLine,
				item.ef_val);
			label2.text = Localization.Format("QST_PT_RECOVER_CHANGE_FORMAT",
				Localization.Get(item.is_coin ? "CMN_COIN" : "CMN_POSSESSION_NUM"),
				item.num, item.num - afterNum,
				System.Environment.NewLine,
				ptNum, ptNum + item.ef_val);
		}
	}

	[System.Serializable]
	private class ConfirmToUseMultiItems : PopupBase
	{
		[SerializeField]
		private float duration = 4f;
		[SerializeField]
		private float maxspeed = 100f;

		[SerializeField]
		private AnimationCurve curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

		[SerializeField]
		private ItemIcon itemIcon;
		[SerializeField]
		private UILabel label1;
		[SerializeField]
		private UILabel label2;
		[SerializeField]
		private UILabel countLabel;
		[SerializeField]
		private Commons.LongTap yesButton;
		private int consumeLimitNum = 0;

		int itemCountNum = 0;
		float number = 0f;

		ItemList.ItemListData.Item selectedItem;

		public int consumeNum { get { return itemCountNum; } }

		[System.NonSerialized]
		public bool isShowing;

		/// <summary>
		/// Resets the count state on every open and marks the panel as showing.
		/// </summary>
		public void Init(BonusData.Loaders loaders, ItemList.ItemListData.Item item)
		{
			isShowing = true;

			consumeLimitNum = 0;
			itemCountNum = 0;
			number = 0f;

			selectedItem = item;

			int afterNum = item.is_coin ? coin_price : 0;
			int ptNum = MonoSingleton<DataManager>.instance.playerData.qpt;
			int ptMaxNum = MonoSingleton<DataManager>.instance.playerData.qptmax;

			if (item.is_coin)
			{
				itemIcon.Init(loaders.itemAsset, BonusData.ITEMCATEGORY.COIN, 0, 0);
			}
			else
			{
				itemIcon.Init(loaders.itemAsset, BonusData.ITEMCATEGORY.ITEM, 0, (int)item.mid);
			}


			label1.text = Localization.Format("QST_PT_RECOVER_FORMAT_MULTI_ITEMS",
				item.is_coin ? Localization.Get("CMN_COIN") : item.name);

			int efVal = item.is_coin ? item.ef_val : 0;
			label2.text = Localization.Format("QST_PT_RECOVER_CHANGE_FORMAT_MULTI_ITEMS",
				Localization.Get(item.is_coin ? "CMN_COIN" : "CMN_POSSESSION_NUM"),
				item.num, item.num - afterNum,
				System.Environment.NewLine,
				ptNum, ptMaxNum
				);

			// 最大以上回復できるアイテム数を求める
			int tmp_num = 1;
			// Finds how many items are needed to reach maximum points, capped by the number held
			// and at least 1. For example, qpt 20, max 100, ef_val 30 and num 5 give 50, 80, then
			// 110, so the limit is 3. With ef_val 0, the loop runs to num.
			int recoveredNum = ptNum + item.ef_val * tmp_num;
			while (recoveredNum < ptMaxNum && tmp_num < item.num)
			{
				tmp_num++;
				recoveredNum = ptNum + item.ef_val * tmp_num;
			}
			consumeLimitNum = tmp_num;

			// A zero step changes neither bound, so the count shows 0 and the yes button is
			// disabled.
			SetCount(0f);
		}

		/// <summary>
		/// This hides PopupBase.Hide rather than overriding it, so it runs only through a reference
		/// typed as this class. It clears isShowing, which Update and the button handlers check.
		/// </summary>
		public void Hide()
		{
			isShowing = false;
			base.Hide();
		}

		public void setNumber()
		{
			// 飛ぶ前にどこまで増やしたかを保存しておく
			number = itemCountNum;
		}

		/// <summary>
		/// t rises from 0 to 1 over duration seconds and is eased into a speed of up to maxspeed
		/// per second. With the defaults, a 2-second hold gives t 0.5, a curve value of 0.5 and a
		/// speed of 50, about 0.83 per frame at 60 fps.
		/// </summary>
		public void updateForLongTap(float startTime, int direction)
		{
			var t = Mathf.Clamp01((Time.time - startTime) / duration);
			// animationCurveをかけて、ぬるっと増やす
			var speed = Mathf.Lerp(0, maxspeed, curve.Evaluate(t));
			SetCount(speed * Time.deltaTime * direction);
			updateNumLabel();
		}

		/// <summary>
		/// Keeps number between 0 and consumeLimitNum and truncates it to a whole count. The yes
		/// button is enabled only while the count is above zero.
		/// </summary>
		public void SetCount(float num)
		{
			if (num > 0f)
			{
				number += num;
				if (number > consumeLimitNum)
				{
					number = consumeLimitNum;
				}
			}
			else if (num < 0f)
			{
				number += num;
				if (number < 0)
				{
					number = 0;
				}
			}

			itemCountNum = (int)number;

			countLabel.text = itemCountNum.ToString();

			var interactable = itemCountNum > 0;
			if (yesButton.isEnabled != interactable)
				yesButton.isEnabled = interactable;
		}

		/// <summary>
		/// SetCount adds the limit to the float accumulator, and the upper clamp then pins the
		/// count at consumeLimitNum.
		/// </summary>
		public void clickedRecoverMaxQpt()
		{
			itemCountNum = consumeLimitNum;
			SetCount(itemCountNum);
			updateNumLabel();
		}

		/// <summary>
		/// The projected points can pass the maximum. For example, 20 + 30 × 3 = 110 is shown
		/// against a maximum of 100.
		/// </summary>
		void updateNumLabel()
		{
			int ptNum = MonoSingleton<DataManager>.instance.playerData.qpt;
			int ptMaxNum = MonoSingleton<DataManager>.instance.playerData.qptmax;

			label2.text = Localization.Format("QST_PT_RECOVER_CHANGE_FORMAT_MULTI_ITEMS",
				Localization.Get(selectedItem.is_coin ? "CMN_COIN" : "CMN_POSSESSION_NUM"),
				selectedItem.num, selectedItem.num - itemCountNum,
				System.Environment.NewLine,
				ptNum + selectedItem.ef_val * itemCountNum, ptMaxNum
				);
		}
	}

	[System.Serializable]
	private class Result : PopupBase
	{
		[SerializeField]
		private UILabel label;
		[SerializeField]
		private GameObject remain;
		[SerializeField]
		private GameObject noRemain;

		/// <summary>
		/// item.num is still the count from before the use. The coin consumes coin_price and gains
		/// ef_val. An item consumes num minus remains and gains ef_val per item; for example, 5
		/// held and 2 remaining gives 3 consumed and 90 points at ef_val 30. The before value is
		/// the current qpt minus that gain.
		/// </summary>
		public void Init(ItemList.ItemListData.Item item, bool is_enable, int afterNum)
		{
			int consumeItemNum = item.is_coin ? coin_price : item.num - afterNum;
			int ptNum = MonoSingleton<DataManager>.instance.playerData.qpt;
			int recoveryNum = item.is_coin ? item.ef_val : item.ef_val * consumeItemNum;

			label.text = Localization.Format("QST_PT_RECOVER_CHANGE_FORMAT",
			Localization.Get(item.is_coin ? "CMN_COIN" : "CMN_POSSESSION_NUM"),
				item.num, afterNum,
				System.Environment.NewLine,
				ptNum - recoveryNum, ptNum
			);

			remain.SetActive(is_enable);
			noRemain.SetActive(!is_enable);
		}
	}
}
