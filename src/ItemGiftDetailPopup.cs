/*
 * Popup that shows an owned item's illustration, name, description and held count, with a
 * press-and-hold stepper for choosing how many to give. Holding plus or minus sets a direction.
 * Update then adds a speed that ramps from 0 to maxspeed along the curve over duration seconds,
 * scaled by frame time. SetCount clamps the fractional total between 0 and the held count. Use
 * opens the user select popup with the chosen count, and its "ok" result closes this popup and
 * passes the result on through onSendDone.
 */
using UnityEngine;

public class ItemGiftDetailPopup : MonoBehaviour 
{
	public delegate void OnSendDone(object obj);
	public OnSendDone onSendDone;

	[SerializeField]
	private UITexture itemIllust;
	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private UILabel descLabel;
	[SerializeField]
	private Commons.LongTap useButton;
	[SerializeField]
	private UILabel countLabel;
	[SerializeField]
	private UILabel numLabel;

	[SerializeField]
	private float duration;
	[SerializeField]
	private float maxspeed = 100;
	[SerializeField]
	private AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);

	[SerializeField]
	private ItemSelectUserPopup selectPopup;
	[SerializeField]
	private ItemMessagePopup messagePopup;

	private ItemListData.Loaders loaders;
	private ItemListData.Item data;

	private int itemCount;
	private int direction;
	private float number;
	private float startTime;

	public void Show(ItemListData.Loaders loaders, ItemListData.Item data)
	{
		this.loaders = loaders;
		this.data = data;

		selectPopup.gameObject.SetActive(false);
		messagePopup.gameObject.SetActive(false);
		gameObject.SetActive(true);

		itemCount = 0;
		number = 0;
		direction = 0;

		itemIllust.mainTexture = loaders.loader.LoadObject("item_illust/" + (int)data.mid, "N.png") as Texture2D;
		nameLabel.text = data.name;
		descLabel.text = data.desc;
		numLabel.text = string.Format("所持数：{0}", data.num);

		// Keeps the division in Update away from a zero duration.
		if(duration == 0)duration = 1;
		// Starts the stepper at 1; an item with 0 held is clamped back to 0, which disables the
		// use button.
		SetCount(1);
	}

	private void SetCount(float num)
	{
		if(num > 0)
		{
			number += num;
			if(number > data.num)number = data.num;
		}
		else if(num < 0)
		{
			number += num;
			if(number < 0)number = 0;
		}
		// The total stays fractional so small per-frame steps add up; only the truncated whole
		// part is shown and used.
		itemCount = (int)number;
		countLabel.text = itemCount.ToString();

		var enable = itemCount > 0;
		if(useButton.isEnabled != enable)useButton.isEnabled = enable;
	}

	void Update()
	{
		if(direction != 0)
		{
			// With duration 1 and maxspeed 100, a fully ramped curve at 60 frames per second adds
			// about 100 / 60 = 1.67 per frame.
			float rate = Mathf.Clamp01((Time.time - startTime)/duration);
			float v = Mathf.Lerp(0, maxspeed, curve.Evaluate(rate));
			SetCount(v * Time.deltaTime * direction);
		}
	}

	public void OnDownPlus()
	{
		startTime = Time.time;
		direction = 1;
		// Restarting from the shown integer drops any fraction left from the previous hold, and
		// the immediate SetCount gives exactly one step per tap.
		number = itemCount;
		SetCount(direction);
	}

	public void OnUpPlus()
	{
		direction = 0;
	}

	public void OnDownMinus()
	{
		startTime = Time.time;
		direction = -1;
		number = itemCount;
		SetCount(direction);
	}

	public void OnUpMinus()
	{
		direction = 0;
	}

	public void OnClickCancel()
	{
		gameObject.SetActive(false);
	}

	public void OnClickUse()
	{
		if(itemCount > 0)
		{
			selectPopup.onSendDone = OnItemSendDone;
			selectPopup.Show(data, itemCount);
		}
	}

	private void OnItemSendDone(object obj)
	{
		if(obj.ToString() == "ok")
		{
			OnClickCancel();
			if(onSendDone != null)onSendDone(obj);
		}
	}
}
