/*
 * One row in the present box or history list. Init copies the item's text and shows the received
 * date for history rows, the expiry date otherwise. In sell mode the button turns blue with sale
 * or cancel text from the item's selected flag. Otherwise it turns red with receive or open text
 * and the mask is hidden. The button is visible only while an onClick callback is set, and
 * OnPressButton passes presses on to it.
 */
using UnityEngine;
using PresentBox;
using PresentData;

/// <summary>プレゼント１つ分</summary>
public class PresentItem : MonoBehaviour
{
	/// <summary>表示モード</summary> 
	public enum MODE
	{
		/// <summary>受取箱に表示するアイテム</summary> 
		PRESENT,
		/// <summary>受取履歴で表示するアイテム</summary> 
		HISTORY,
		/// <summary>
		/// NORMAL has the same value as PRESENT, so the two compare equal.
		/// </summary>
		NORMAL = PRESENT,
	}
	/// <summary>クリック時のコールバック(取得ボタン(PRESENT)＋詳細ポップアップ表示(HISTORY))</summary> 
	public delegate void OnClickCallback(PresentItem item);

	/// <summary>ラベル名</summary> 
	[SerializeField] private UILabel _name;
	/// <summary>コメント</summary> 
	[SerializeField] private UILabel _comment;
	/// <summary>日時</summary> 
	[SerializeField] private UILabel _date;
	/// <summary>アイテムアイコン</summary> 
	[SerializeField] private MultiTypeIcon _icon;
	/// <summary>ボタン</summary> 
	[SerializeField] private Commons.LongTap _button;
	/// <summary>ボタンラベル</summary> 
	[SerializeField] private UILabel _buttonLabel;
	/// <summary>ボタン背景</summary> 
	[SerializeField] private UISprite _buttonSprite;
	/// <summary>選択状態マスク</summary> 
	[SerializeField] private GameObject _selectMask;

	/// <summary>表示元のデータ</summary> 
	private PresentData.Item _data;

	/// <summary>表示元のデータ</summary> 
	public PresentData.Item data { get { return _data; } }

	/// <summary>ボタンクリック時のコールバック(nullならボタンは無効)</summary> 
	private OnClickCallback _onClick;

	/// <summary>ボタンクリック時のコールバック(nullならボタンが無効になる)</summary> 
	public OnClickCallback onClick
	{
		get { return _onClick; }
		set
		{
			_onClick = value;
			// Setting null hides the button, so whoever assigns the callback decides whether the
			// row can be acted on.
			_button.gameObject.SetActive(_onClick != null);
		}
	}

	/// <summary>初期化</summary>
	public void Init(BonusData.Loaders loaders, MODE mode, PresentData.Item data, bool sellMode = false)
	{
		_data = data;

		_name.text = data.name;
		_comment.text = data.comment;

		if(mode == MODE.HISTORY)
		{
			_date.text = Localization.Format("PRESENT_RECEIVED_FORMAT", data.date );
		}
		else
		{
			_date.text = data.limdate;
		}

		if(sellMode)
		{
			_buttonSprite.spriteName = "common_btn_type01_blue";
			UpdateSelectStatus();
		}
		else
		{
			// Items of category ITEM with type 91 get the open label; all others get the receive
			// label.
			_buttonLabel.text = Localization.Get(_data.category == BonusData.ITEMCATEGORY.ITEM && _data.type == 91 ? "PRESENT_OPEN" : "PRESENT_RECEIVE");
			_buttonSprite.spriteName = "common_btn_type01_red";
			_selectMask.SetActive(false);
		}

		_icon.Init(loaders, data, false);
		_icon.AddOnTapToShowDetail(false);
	}

	/// <summary>ボタンが押された時</summary>
	public void OnPressButton()
	{
		if(onClick != null)
		{
			onClick(this);
		}
	}

	/// <summary>選択状態更新</summary>
	public void UpdateSelectStatus()
	{
		// Call again after selected changes to refresh the text and mask; a selected item shows
		// the cancel text with the mask on.
		_buttonLabel.text = Localization.Get(!_data.selected ? "PRESENT_SALE" : "PRESENT_CANCEL");
		_selectMask.SetActive(_data.selected);
	}
}
