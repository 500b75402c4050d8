/*
 * Drives a three-stage popup for one shop item. Init shows the detail view, and OnClickConfirm
 * swaps it for a confirmation preview. OnClickUse hands the item to the onClickUseItem delegate,
 * and the owner then calls ShowResult to show the outcome. The item and loaders given to Init are
 * kept in fields and reused by the later stages, so Init must run before the other handlers. Each
 * stage is a serializable BaseView subclass that only toggles its own root object.
 */
using UnityEngine;

/// <summary>
/// QPTショップ商品詳細のポップアップ
/// </summary>
public class ItemListDetailPopup : MonoBehaviour
{
	public delegate void OnClickUseItem(ItemListData.Item data);
	public OnClickUseItem onClickUseItem;


	/// <summary>
	/// 商品情報
	/// </summary>
	[System.Serializable]
	class DetailView : BaseView
	{
		[SerializeField]
		private UITexture	itemIllust;
		[SerializeField]
		private UILabel		_name;
		[SerializeField]
		private UILabel		_desc;
		[SerializeField]
		GameObject UseItemButton;
  
		public void Show( ItemListData.Loaders loaders, ItemListData.Item data )
		{
			_name.text	= data.name;
			_desc.text	= data.desc;
			// The texture path is built from the item id: mid 1203 loads "N.png" from
			// "item_illust/1203".
			itemIllust.mainTexture	= loaders.loader.LoadObject( "item_illust/"+(int)data.mid, "N.png" ) as Texture2D;

			// The use button is shown only when the item's is_enable flag is set.
			UseItemButton.SetActive(data.is_enable);

			base.Show();
		}
	}

	/// <summary>
	/// 選択確認画面
	/// </summary>
	[System.Serializable]
	class ConfirmView : BaseView
	{
		[SerializeField]
		private ItemIcon itemIcon;
		[SerializeField]
		private UILabel	label1;
		[SerializeField]
		private UILabel	label2;

		public void Show( ItemListData.Loaders loaders, ItemListData.Item item )
		{
			// The preview always assumes exactly one item is consumed. With num 5, ef_val 30 and
			// 100 points held, it shows 5→4 and 100→130.
			int	use		= 1;
			int	before	= MonoSingleton<DataManager>.instance.playerData.qpt;

			itemIcon.Init( loaders.itemAsset, item.is_coin ? ItemIcon.CATEGORY.COIN : ItemIcon.CATEGORY.QPT, 0, (int)item.mid );

			label1.text	= string.Format( "{0}を使用して、{1}クエストPを{2}回復します", item.name, System.Environment.NewLine, item.ef_val );
			label2.text	= string.Format( "所持数：　{0}→{1}{2}クエストP：　{3}→{4}",
								item.num, item.num - use, System.Environment.NewLine,
								before, before + item.ef_val );

			base.Show();
		}
	}

	/// <summary>
	/// 使用結果
	/// </summary>
	[System.Serializable]
	class ResultView : BaseView
	{
		[SerializeField]
		private UILabel		label;
		[SerializeField]
		GameObject remain;
		[SerializeField]
		GameObject noRemain;

		public void Show( ItemListData.Item item, bool is_enable, int afterNum )
		{
			// Reads the points after the use has been applied and derives the earlier value by
			// subtracting ef_val, so 130 with ef_val 30 shows 100→130. item.num is the stored
			// pre-use count, while afterNum comes from the caller.
			int	afterQpt	= MonoSingleton<DataManager>.instance.playerData.qpt;
			label.text	= string.Format( "所持数：　{0}→{1}{2}クエストP：　{3}→{4}",
								item.num, afterNum, System.Environment.NewLine,
								afterQpt - item.ef_val, afterQpt );
			// Exactly one of the remain and noRemain groups is active.
			remain.SetActive(is_enable);
			noRemain.SetActive(!is_enable);
			base.Show();

		}
	}
  
	// ビュー
	[System.Serializable]
	class BaseView
	{
		[SerializeField]
		GameObject baseGroup;

		public virtual void Show()
		{
			baseGroup.SetActive(true);
		}
		public void Hide()
		{
			baseGroup.SetActive(false);
		}
	}
  
  
	[SerializeField]
	DetailView		detailView;
	[SerializeField]
	ConfirmView		confirmView;
	[SerializeField]
	ResultView		resultView;
	ItemListData.Loaders loaders;
	ItemListData.Item data;
	int beforeQpt;

	public void Init(ItemListData.Loaders loaders, ItemListData.Item data)
	{
		// All three views are hidden first so a reopened popup never shows a stage left over from
		// the previous item.
		this.detailView.Hide();
		this.confirmView.Hide();
		this.resultView.Hide();
		this.loaders	= loaders;
		this.data		= data;

		gameObject.SetActive( true );
		this.detailView.Show( loaders, data );
	}

	public void OnTapCancel()
	{
		gameObject.SetActive( false );
	}

	public void OnClickConfirm()
	{
		this.detailView.Hide();
		this.resultView.Hide();
		this.confirmView.Show( this.loaders, this.data );
	}

	public void OnClickUse()
	{
		// Nothing happens when no handler is registered or Init has not supplied an item.
		if (onClickUseItem != null && data != null) {
			onClickUseItem.Invoke (data);
			beforeQpt = MonoSingleton<DataManager> .instance.playerData.qpt;
		}
	}

	/// <summary>
	/// Called by the owner once the use has been processed; replaces the confirmation with the
	/// result view for the item stored by Init.
	/// </summary>
	public void ShowResult(bool is_enable, int remains)
	{
		this.confirmView.Hide();

		this.resultView.Show( this.data, is_enable, remains );
	}
}
