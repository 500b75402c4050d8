/*
 * Shows one popup with three inspector-configured sub-views used in sequence: detail, confirm and
 * result. Init stores the loaders and the item and opens the detail view; OnClickConfirm switches
 * to the confirm view. OnClickUse hands the item to onClickUseItem, which ItemList sets to send
 * the use request, and records the current quest points. ShowResult, called from ItemList's
 * response handler, shows the result with those recorded points as the before value.
 */
using System;
using UnityEngine;

namespace ItemList {
	//詳細ポップアップ
	internal class ItemListDetailPopup : MonoBehaviour {
		internal delegate void OnClickUseItem(ItemListData.Item data);
		//使用ボタンイベントのデリゲート
		internal ItemListDetailPopup.OnClickUseItem onClickUseItem;

		[Serializable]
		private class BaseView {
			[SerializeField] private GameObject baseGroup;
			/// <summary>
			/// Virtual so the sub-views can add parameterised Show methods that fill their content
			/// and then call this.
			/// </summary>
			public virtual void Show() {
				baseGroup.SetActive(true);
			}
			public void Hide() {
				baseGroup.SetActive(false);
			}
		}

		//表示項目
		[Serializable]
		private class DetailView : BaseView {
			[SerializeField] private UITexture itemIllust;
			[SerializeField] private UILabel _name;
			[SerializeField] private UILabel _desc;
			[SerializeField] private GameObject UseItemButton;

			public void Show(BonusData.Loaders loaders, ItemListData.Item data) {
				_name.text = data.name;
				_desc.text = data.desc;
				// The "as" cast yields null if the entry is not a Texture2D.
				itemIllust.mainTexture = loaders.loader.LoadObject("item_illust/" + (int)data.mid, "N.png") as Texture2D;
				// The use button appears only for enabled items.
				UseItemButton.SetActive(data.is_enable);
				base.Show();
			}
		}

		//使用確認用
		[Serializable]
		private class ConfirmView : BaseView {
			[SerializeField] private ItemIcon    itemIcon;
			[SerializeField] private UILabel     label1;
			[SerializeField] private UILabel     label2;

			public void Show(BonusData.Loaders loaders, ItemListData.Item item) {
				// Assumes one is consumed, matching the consume_num of 1 that ItemList sends.
				int beforNum   = 1;
				int beforeQpt  = MonoSingleton<DataManager>.instance.playerData.qpt;
				itemIcon.Init(
					loaders.itemAsset,
					item.is_coin ? BonusData.ITEMCATEGORY.COIN : BonusData.ITEMCATEGORY.ITEM,
					0, (int)item.mid
				);
				label1.text = Localization.Format("ITEM_RECOVER_QUESTPT_FORMAT",
					item.name, Environment.NewLine, item.ef_val);
				// With num 5, ef_val 20, qpt 30 and qptmax 40, this shows 5 to 4 items and 30 to
				// min(50, 40) = 40 points.
				label2.text = Localization.Format("ITEM_RECOVER_QUESTPT_CHANGE_FORMAT",
					item.num, (item.num - beforNum), Environment.NewLine, beforeQpt, Mathf.Min(beforeQpt + item.ef_val, MonoSingleton<DataManager>.instance.playerData.qptmax));
				base.Show();
			}
		}

		[Serializable]
		private class ResultView : BaseView {
			[SerializeField] private UILabel     label;
			[SerializeField] private GameObject  remain;
			[SerializeField] private GameObject  noRemain;
			/// <summary>
			/// Set at runtime by ShowResult rather than from the inspector.
			/// </summary>
			[NonSerialized] public int beforeQpt;

			public void Show(ItemListData.Item item, bool is_enable, int afterNum) {
				// Player data must already hold the updated quest points; the old value is the
				// one captured when the item was used.
				int qpt  = MonoSingleton<DataManager>.instance.playerData.qpt;
				label.text = Localization.Format("ITEM_RECOVER_QUESTPT_CHANGE_FORMAT",
					item.num, afterNum, Environment.NewLine, beforeQpt, qpt);
				remain.SetActive(is_enable);
				noRemain.SetActive(!is_enable);
				base.Show();
			}
		}

		[SerializeField] private DetailView  detailView;
		[SerializeField] private ConfirmView confirmView;
		[SerializeField] private ResultView  resultView;

		private BonusData.Loaders loaders;
		private ItemListData.Item data;
		private int               beforeQpt;

		public void Init(BonusData.Loaders loaders, ItemListData.Item data) {
			// All three views are hidden first, so a confirm or result view from an earlier item
			// does not stay visible.
			detailView.Hide();
			confirmView.Hide();
			resultView.Hide();
			this.loaders = loaders;
			this.data = data;
			this.gameObject.SetActive(true);
			detailView.Show(loaders, data);
		}

		//ポップアップをとじる処理
		public void OnTapCancel() {
			this.gameObject.SetActive(false);
		}

		public void OnClickConfirm() {
			detailView.Hide();
			resultView.Hide();
			confirmView.Show(loaders, data);
		}

		//タップイベント
		public void OnClickUse() {
			// Does nothing if no handler is set or Init has not yet stored an item.
			if(onClickUseItem != null && data != null) {
				onClickUseItem(data);
				// Captured just after the handler sends the request; ShowResult later passes it to
				// resultView as the before value.
				beforeQpt = MonoSingleton<DataManager>.instance.playerData.qpt;
			}
		}

		//結果表示
		public void ShowResult(bool is_enable, int remains) {
			confirmView.Hide();
			// Must be copied before Show, which reads it.
			resultView.beforeQpt = beforeQpt;
			resultView.Show(data, is_enable, remains);
		}
	}
}
