/*
 * Shows a confirmation dialog for buying or exchanging one lineup item. IconInitPopup fills the
 * texts and icons and caps the selectable count by currency and remaining limit. In exchange mode
 * with a layout table, it also turns on a count spinner. Holding plus or minus sets direction;
 * Update then feeds SetCount a speed that ramps along curve over duration. SetCount clamps the
 * count and refreshes the amounts, the remaining label and the yes button, while the yes, no and
 * cancel handlers pass the choice to the assigned delegates.
 */
using UnityEngine;

/// <summary>
/// 購入確認ダイアログ
/// 注意：
///     GameObjectのActive/NonActiveではなく、必ずPopup由来のAnimatorで開閉する。
/// 
/// マネージャーに関わる処理は全てMonoBehaviourで行うようにする。
/// 
/// </summary>
public class ShopConfirmPopup : MonoBehaviour
{
	/// <summary>
	/// Padding in pixels, used by adjustMessagePos for both the background height and the table
	/// offset.
	/// </summary>
	private static int TABLEOFFSET = 80;

	public delegate void OnAcceptCallback(ShopData.LineupItem lineupItem);
	public delegate void OnClickCallback();
	
	public OnAcceptCallback onClickYes = null;
	public OnClickCallback onClickNo = null;
	public OnClickCallback onClickCancel = null;

	// ショップ全体で使っているタイトルのため、ここで表示したくない場合は適宜GameObjectを非表示にして。
	[SerializeField]
	protected UILabel confirmTitle;

	// 通貨アイコン
	[SerializeField]
	protected UITexture priceIconTexture;

	// 確認メッセージ部分
	[SerializeField]
	protected UILabel confirmMessage;

	[SerializeField]
	protected UITable messageAdjust;

	// 交換品（アイテム）アイコン
	[SerializeField]
	protected MultiTypeIcon icon;

	// 通貨-個数
	[SerializeField]
	protected ShopCurrency beforeOwn;
	[SerializeField]
	protected ShopCurrency afterOwn;
	[SerializeField]
	protected UILabel afterLabel;

	[SerializeField]
	private LayoutInfo layout;

	// 交換所以外ではレイアウト調整を行わないため、
	// 立ち絵などの表示回避の為にテーブルが無ければGameObject.SetActive(false)を行い
	// 上部分のシーンを表示させる。

	[System.Serializable]
	public class LayoutInfo
	{
		public UITable table;
		public GameObject spiner;
		public UISprite bgSprite;
		public UILabel countLabel;
		public UILabel remainLabel;
		public UIWidget bottom;
		public Commons.LongTap yesButton;
		public float duration = 4f;
		public float maxspeed = 100f;
		public AnimationCurve curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
	}

	private long mid;

	protected ShopData.LineupItem _lineupItem = null;
	public ShopData.LineupItem lineupItem
	{
		get { return _lineupItem; }
	}

	protected int itemCount;
	protected int direction;
	protected float startTime;

	protected int currency;
	protected int maxItem;
	/// <summary>
	/// Fractional running count; itemCount is its truncated value, so a hold can advance by less
	/// than one per frame.
	/// </summary>
	protected float number;
	protected bool exchange;

	#region コールバック
	public void OnClickCancel()
	{
		if (this.onClickCancel != null)
		{
			this.onClickCancel();
		}
	}

	public virtual void OnClickYes()
	{
		if (this.onClickYes != null)
		{
			this.onClickYes(_lineupItem);
		}
	}

	public void OnClickNo()
	{
		if (this.onClickNo != null)
		{
			this.onClickNo();
		}
	}

	// 画像アイコンポップアップを作成
	// シンプルな交換所で使われる
	public void IconInitPopup(
		BonusData.Loaders loaders,
		ImageLoader imageLoader,
		ShopData.SHOPTYPE shopType,
		ShopData.LineupItem data,
		int cur)
	{
		_lineupItem = data;
		currency = cur;

		// Cleared first so a count from an earlier use of the dialog is not carried over.
		_lineupItem.itemCount = 0;

		itemCount = 0;
		direction = 0;
		number = 0f;

		// Affordable count: for example, currency 1000 at price 300 gives 3, while a price of 0 or
		// less gives 0 and avoids dividing by zero.
		maxItem = (_lineupItem.tradePrice <= 0 ? 0 : (currency / _lineupItem.tradePrice));
		if (_lineupItem.limit > 0)
		{
			// For example, limit 5 with tradeCount 4 leaves 1, which lowers maxItem to 1.
			int remain = (_lineupItem.limit - _lineupItem.tradeCount);
			if (remain < maxItem)
			{
				maxItem = remain;
			}
		}

		string formatKey = string.Empty;

		exchange = !ShopData.Utility.isPurchaseType(shopType);

		if (exchange)
		{
			formatKey = "SHOP_EXCHANGE_CONFIRM_FORMAT";
			confirmTitle.text = Localization.Get("SHOP_EXCHANGE_TITLE");
			afterLabel.text = Localization.Get("SHOP_EXCHANGED_HAVE_COUNT");
		}
		else
		{
			//【購入するかを確認】
			//{0}を{1}{2}で{3}を購入しますか？
			// 例：ダイヤを500でアイテム詰合せAを購入しますか？
			// 　　ダイヤ=>xxxx=>xxxx
			//		1000000	500

			formatKey = "SHOP_BUY_CONFIRM_FORMAT";
			confirmTitle.text = Localization.Get("SHOP_BUY_TITLE");
			afterLabel.text = Localization.Get("SHOP_BOUGHT_HAVE_COUNT");
		}

		// The format arguments are price name, price, a newline and item name, in that order.
		confirmMessage.text = Localization.Format(
			formatKey,
			data.priceName,
			data.tradePrice,
			System.Environment.NewLine,
			data.name
			);

		imageLoader.LoadTexture(priceIconTexture, data.priceIconUrl);

		// 所持金
		beforeOwn.SetIcon(imageLoader, data.priceIconUrl);
		afterOwn.SetIcon(imageLoader, data.priceIconUrl);

		SetContentsLabel();

		icon.Init(loaders, _lineupItem.iconData, false);

		if (layout.table != null && exchange)
		{
			layout.spiner.SetActive(true);

			// number starts at 0, so this sets the count to 1 unless maxItem is 0, in which case
			// the clamp keeps 0 and disables yes.
			SetCount(1f);	//初回を入れて0ではないことを保証する
		}
		else
		{
			if (layout.spiner != null)
			{
				layout.spiner.SetActive(false);
			}

			beforeOwn.num = currency;
			// Without the spinner, the after-amount assumes exactly one unit and
			// _lineupItem.itemCount stays 0.
			afterOwn.num = (currency-_lineupItem.tradePrice);
		}
	}

	protected virtual void SetContentsLabel()
	{ 
	}

	/// <summary>テーブルPivotによるパディング幅次第で下部分が隠れるのでCloseまでにずらす</summary>
	public void adjustMessagePos()
	{ 
		messageAdjust.Reposition();

		if (layout.table != null)
		{
			layout.table.Reposition();

			// For example, bottom at y -300 with height 40 gives 340 + 80 = 420, and the table is
			// then placed at 420 / 2 - 80 = 130.
			int height = -(int)(layout.bottom.transform.localPosition.y - layout.bottom.height) + TABLEOFFSET;

			layout.bgSprite.height = height;
			layout.table.transform.localPosition = new Vector3(0, (layout.bgSprite.height / 2)
				- TABLEOFFSET, 0);
		}
	}

	private void SetCount(float num)
	{
		if (num > 0f)
		{
			number += num;

			if (number > maxItem)
			{
				number = maxItem;
			}
		}
		else if (num < 0f)
		{
			number += num;
			if (number < 0f)
			{
				number = 0f;
			}
		}

		// Truncation means a number of 2.7 shows as 2.
		itemCount = (int)number;
		_lineupItem.itemCount = itemCount;
		layout.countLabel.text = itemCount.ToString();

		beforeOwn.num = currency;
		afterOwn.num = (currency - (itemCount * _lineupItem.tradePrice));

		if (_lineupItem.limit > 0)
		{
			// For example, limit 10, tradeCount 3 and count 2 show 5 remaining of 10.
			layout.remainLabel.text = Localization.Format(
			"SHOP_REST_FRACTION2_FORMAT",
			_lineupItem.limit - (_lineupItem.tradeCount + itemCount),
			_lineupItem.limit);
		}
		else
		{
			layout.remainLabel.text = string.Empty;
		}

		// The yes button is written only when its state changes.
		bool enabled = itemCount > 0;
		if (layout.yesButton.isEnabled != enabled)
		{
			layout.yesButton.isEnabled = enabled;
		}
	}

	void Update()
	{
		if (direction != 0)
		{
			// For example, duration 4 and a 2 second hold give percent 0.5; with the default curve
			// and maxspeed 100, the count grows by about 50 per second.
			float percent = Mathf.Clamp01((Time.time - startTime) / layout.duration);
			float speed = Mathf.Lerp(0, layout.maxspeed, layout.curve.Evaluate(percent));

			SetCount(speed * Time.deltaTime * direction);
		}
	}

	public void OnDownPlus()
	{
		startTime = Time.time;
		// Dropping any leftover fraction makes the first step add exactly one.
		number = itemCount;
		direction = 1;
		SetCount(1);
	}
	
	public void OnUpPlus()
	{
		direction = 0;
	}

	public void OnDownMinus()
	{
		startTime = Time.time;
		number = itemCount;
		direction = -1;
		// A tiny step makes truncation drop the count by one at once; for example, 3 becomes 2.999
		// and shows as 2.
		SetCount(-0.001f);
	}

	public void OnUpMinus()
	{
		direction = 0;
	}
	#endregion
}
