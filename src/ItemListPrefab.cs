/*
 * One row of the item list. Init copies an item's name, count and info into the labels and sets up
 * its icon as a coin or QPT icon. The stored item is later used for id matching and is passed to
 * onClick when the row is tapped.
 */
using UnityEngine;

/// <summary>
/// アイテム一覧画面のアイテム商品の1アイテム分
/// </summary>
public class ItemListPrefab : MonoBehaviour
{
	public delegate void OnClickCallback(ItemListData.Item data);

	public OnClickCallback onClick;
  
	public UILabel		_name;
	public UILabel		_num;
	public UILabel		_desc;
	
	public ItemIcon itemIcon;


	private ItemListData.Item	_data;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="loaders">ローダ</param>
	/// <param name="data">データ</param>
	public void Init( ItemListData.Loaders loaders, ItemListData.Item data )
	{
		this._data		= data;
		this._name.text	= data.name;
		this._num.text	= data.num.ToString();
		this._desc.text	= data.info;
		
		this.itemIcon.Init( loaders.itemAsset, this._data.is_coin ? ItemIcon.CATEGORY.COIN : ItemIcon.CATEGORY.QPT, 0, (int)data.mid );
	}


	/// <summary>
	/// アイテムIDが等しいか
	/// </summary>
	/// <param name="mid">アイテムID</param>
	public bool EqualMid( long mid )
	{
		// Relies on Init having stored an item; before that _data is null.
		return this._data.mid == mid;
	}


	/// <summary>
	/// タップ時の処理
	/// UIButtonのOnClickに呼ばれる
	/// </summary>
	public void OnTap()
	{
		if( this.onClick != null )
		{
			// The callback receives the item stored by the last Init, not a fresh copy of the
			// labels.
			this.onClick.Invoke( this._data );
		}
	}
}
