/*
 * Displays one material entry of a composition list: its name, owned count, chosen count with a
 * spinner, and a check mark while any are chosen. Init binds a CompositionData.Item and sets up
 * the icon, labels and spinner range. A spinner change reports the requested difference to
 * onClickCallback and then redraws from data.select, so the handler must update data.select for
 * the change to stick. The spinner is listened to only while the component is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 素材アイテム.
/// </summary>
public class MaterialItem : MonoBehaviour, IconInterface {
	
	//================================
	// delegate.
	//================================
	/// <summary> ボタンのコールバック. </summary>
	public delegate void OnClickButtonCallback(MaterialItem item, int num);
	/// <summary> アイテムのコールバック. </summary>
	public delegate void OnClickCallback(MaterialItem item);
	//================================
	// serialize.
	//================================
	/// <summary> 名前ラベル. </summary>
	[SerializeField] private UILabel nameLabel;
	/// <summary> 最大値ラベル. </summary>
	[SerializeField] private UILabel maxLabel;
	/// <summary> カウントラベル. </summary>
	[SerializeField] private UILabel countLabel;
	/// <summary> スピナー. </summary>
	[SerializeField] private Spinner spinner;
	/// <summary> アイテムアイコン. </summary>
	[SerializeField] private ItemIcon icon;
	/// <summary> チェックマーク. </summary>
	[SerializeField] private GameObject mark;
	//================================
	// param.
	//================================
	/// <summary> 現在の選択. </summary>
	[HideInInspector] public int select;
	/// <summary> アイテムボタンのコールバック. </summary>
	public OnClickButtonCallback onClickCallback;
	/// <summary> アイテムのコールバック. </summary>
	public OnClickCallback onClickLongCallback;
	/// <summary> アイコンタップのコールバック. </summary>
	public OnClickCallback onClickIconCallback;
	/// <summary> 選択したときに関数コール. </summary>
	[HideInInspector] public List<EventDelegate> onSelect = new List<EventDelegate>();
	/// <summary>
	/// Bound by Init; while null, spinner changes and counter updates are ignored.
	/// </summary>
	[HideInInspector] public CompositionData.Item data;
	[HideInInspector] public ItemIconAsset asset;
	
	//================================
	// accessor.
	//================================
	Transform IconInterface.transform { get { return base.transform; } }
	/// <summary>
	/// The explicit IconInterface members forward to the MonoBehaviour's own transform, gameObject
	/// and GetComponent.
	/// </summary>
	GameObject IconInterface.gameObject { get { return base.gameObject; } }
	T IconInterface.GetComponent<T>() { return base.GetComponent<T>(); }

	//================================
	// initializer.
	//================================
	void OnEnable() {
		spinner.onChangeValue = OnChangeSpinner;
	}

	void OnDisable() {
		spinner.onChangeValue = null;
	}
	
	void OnChangeSpinner(int value) {
		
		if (data == null) {
			return;
		}

		if (onClickCallback != null) {
			// Passes the difference, not the new value: with data.select at 2 and the spinner
			// moved to 3, the handler receives 1.
			onClickCallback(this, spinner.value - data.select);
		}

		// Redraws from data.select, so if the handler leaves it unchanged, the spinner snaps back
		// to the old value.
		UpdateCounter();
	}

	void UpdateCounter() {

		if (data == null) {
			return;
		}

		spinner.value = data.select;
		countLabel.text = data.select.ToString();

		// The check mark is shown only while at least one is chosen.
		mark.SetActive(data.select > 0);
	}

	//================================
	// method.
	//================================
	/// <summary> 初期化. </summary>
	public void Init(CompositionData.Item data = null, ItemIconAsset asset = null) {

		this.data = data;

		if (data != null) {
			icon.Init(asset, BonusData.ITEMCATEGORY.ITEM, 0, data.mid);
			if (data.master != null) {
				nameLabel.text = data.master.name;
			} else {
				nameLabel.text = "--";
			}
			// Localized prefix followed by the owned count.
			maxLabel.text = Localization.Get("CMN_POSSESSION_NUM_2") + data.num;
			// The spinner starts at the current choice and is limited to the range from zero to
			// the owned count.
			spinner.Setup(data.select, 0, data.num);

			UpdateCounter();
		}
	}
	
	//アイコンタップ
	public void OnPressIcon() {
		if (data != null) {
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.ItemDetail, new ItemDetail.BootParam( data.mid, false, string.Empty ));
		}
	}

	//指定番号でチェック表示.
	public void SelectMark(int number) {
	}
	//点滅ありの場合.
	public void SelectMark(int number, bool flash, float time = 1.0f) {
	}
	
	//チェック解除.
	public void DeselectMark() {
		// Requires data to be bound; clears the choice and refreshes the spinner, count and mark.
		data.select = 0;
		UpdateCounter();
	}
    
	//指定番号で再表示.
	public void Renumber(int number) {
	}

	public bool IsSelected() {
		return data.select > 0;
	}
	
	//選択状態への点滅を停止.
	public void StopFlash() {
	}
	
	//チェック表示する.
	public void LockMark(bool on) {
	}
    
	//アイテムを無効アイテムと見なす。. 
	public void SetDisable(bool disable) {
	}
	
	//アイテム判定が無効かどうか.
	public bool IsDisable() {
		// Always reports the item as enabled.
		return false;
	}

	//再描画.
	public void Redraw() {
	}
    
	/// <summary> 再度選択状態に. </summary>
	public void ReSelect() {
		// Requires data to be bound.
		if (data.select > 0) {
			SelectMark(data.select);
		} else {
			DeselectMark();
		}
	}

	//タップ.
	void OnClick() {
	}

	//アイコンタップ.
	private void OnIconClick(CharacterIcon icon) {
		if (onClickIconCallback != null) {
			onClickIconCallback(this);
		}
	}

	//アイコン長押し.
	private void OnIconClickLong(CharacterIcon icon) {
		if (onClickLongCallback != null) {
			onClickLongCallback(this);
		}
	}

	//長押し.
	void OnClickLong() {
	}

	public void OnFinishedNameAlpha() {
	}

	void OnPress(bool isDown) {
	}
	
	//コライダー無効化.
	public void DisableCollider() {
	}

}
