/*
 * Shows a popup for choosing how many of an owned item to gift, then passes the item and count to
 * a user-selection popup. Show resets the state, fills the labels and starts at 1. The count
 * changes through plus and minus presses that speed up while held, with Update stepping a float
 * along a curve, or through typed input. Every path clamps the count to 0 through the owned number
 * and enables the use button only above zero. When the selection popup reports "ok", this popup
 * closes and passes the result on to onSendDone.
 */
using BonusData;
using Commons;
using ItemList;
using UnityEngine;

namespace ItemList
{
	public class ItemGiftDetailPopup : MonoBehaviour {
		
		public delegate void OnSendDone(object obj);
		public OnSendDone onSendDone;

		[SerializeField]
		UITexture itemIllust;
		[SerializeField]
		UILabel nameLabel;
		[SerializeField]
		UILabel descLabel;
		[SerializeField]
		UIInputEx giftNumInput;
		[SerializeField]
		LongTap useButton;
		[SerializeField]
		UILabel countLabel;
		[SerializeField]
		UILabel numLabel;


		/// <summary>
		/// Seconds a held press takes to reach maxspeed; Show replaces 0 with 1 so Update never
		/// divides by zero.
		/// </summary>
		[SerializeField]
		private float						duration;
		[SerializeField]
		private float						maxspeed = 100f;
		[SerializeField]
		AnimationCurve						curve		= AnimationCurve.EaseInOut(0, 0, 1, 1);

		BonusData.Loaders loaders;

		
		// 贈呈予定のアイテムデータ
		ItemListData.Item data;
		// 贈呈数
		int itemCount;


		// 増減の向き
		int direction = 0;

		[SerializeField]
		ItemSelectUserPopup selectPopup;
		[SerializeField]
		ItemMessagePopup messagePopup;

		/// <summary>
		/// Fractional total, so steps smaller than one item per frame still add up; itemCount is
		/// this value truncated.
		/// </summary>
		float number;

		float			startTime;

		// 詳細ポップアップを表示
		internal void Show(Loaders loaders, ItemListData.Item data)
		{
			this.loaders = loaders;

			this.data = data;
			selectPopup.gameObject.SetActive(false);
			messagePopup.gameObject.SetActive(false);
			gameObject.SetActive(true);
			itemCount = 0;
			number = 0;
			direction = 0;
			
			// アイテム情報を表示
			itemIllust.mainTexture = loaders.loader.LoadObject("item_illust/" + (int)data.mid, "N.png") as Texture2D;
			nameLabel.text = data.name;
			descLabel.text = data.desc;
			numLabel.text = Localization.Format("ITEM_HAVE_FORMAT", data.num);
			if (duration == 0)
			{
				duration = 1f;
			}

			// Starting from 0, this selects 1, or 0 with the use button disabled when none are
			// owned.
			SetCount(1);
			giftNumInput.value = itemCount.ToString();
		}
		
		private void SetCount(float num)
		{
			if (num > 0)
			{

				number += num;
				// 所持数を超えないように
				if (number > data.num){
					number = data.num;
				}
			}
			else if (num < 0)
			{

				number += num;
				if (number < 0){
					number = 0;
				}
			}

			// Truncation, for example a total of 2.7 shows as 2.
			itemCount = (int)number;
			countLabel.text = itemCount.ToString();
			bool enable = itemCount > 0;
			if (useButton.isEnabled != enable)
			{
				useButton.isEnabled = enable;
			}
		}
		
		private void Update()
		{
			if (direction != 0)
			{
				float rate = Mathf.Clamp01((Time.time - startTime) / duration);
				// With duration 1, maxspeed 100 and the default ease curve, 0.5s into a hold gives
				// rate 0.5 and interval 50, about 0.83 items per frame at 60 fps.
				float interval = Mathf.Lerp(0, maxspeed, curve.Evaluate(rate));

				SetCount(interval * Time.deltaTime*direction);
			}			
		}


		public void OnDownPlus()
		{
			startTime = Time.time;
			direction = 1;

			// Typed input changes itemCount but not number, so the total is reset here before
			// stepping.
			number = itemCount;
			// 長押しする前に額があった場合
			SetCount(direction);
		}
		
		public void OnUpPlus()
		{
			direction = 0;
			// The input field only catches up when the button is released, not during the hold.
			giftNumInput.value = itemCount.ToString();
		}
		
		public void OnDownMinus()
		{
			startTime = Time.time;
			
			direction = -1;
			
			number = itemCount;
			// 長押しする前に額があった場合
			SetCount(direction);
		}
		
		public void OnUpMinus()
		{
			direction = 0;
			giftNumInput.value = itemCount.ToString();
		}

		// キャンセル
		public void OnClickCancel()
		{
			gameObject.SetActive(false);
		}
		
		// 贈呈先の選択へ進む
		public void OnClickUse()
		{
			// アイテム数無い場合は表示しない
			if (itemCount > 0)
			{
				selectPopup.onSendDone = OnItemSendDone;
				selectPopup.Show(data, itemCount);
			}
		}
		
		// 贈呈完了
		private void OnItemSendDone(object obj)
		{
			// 処理が成功だった場合
			if (obj.ToString() == "ok")
			{
				OnClickCancel();
				if(onSendDone!=null){
					onSendDone(obj);
				}
			}
		}

		public void OnInputValueChange()
		{
			int amount = 0;
			if(!string.IsNullOrEmpty(giftNumInput.value)
			   && int.TryParse(giftNumInput.value, out amount))
			{
				// Text that is not a number, or is out of int range, falls to 0 in the else
				// branch.
				itemCount = amount;
				if (itemCount < 0)
				{
					itemCount = 0;
				}
				else if (itemCount > data.num)
				{
					itemCount = data.num;
				}
			}
			else
			{
				itemCount = 0;
			}
			
			// Writes back the normalised value, so "abc" becomes "0", and "999" becomes "5" when 5
			// are owned.
			giftNumInput.value = itemCount.ToString();

			bool enable = itemCount > 0;
			if (useButton.isEnabled != enable)
			{
				useButton.isEnabled = enable;
			}

		}
	}
}
