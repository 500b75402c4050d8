/*
 * Shows the board for a selection gacha, where a character or accessory is chosen as the item to
 * receive. AddAsset runs first: it creates the loaders once, fills three labels from localized
 * formats with the category name, builds the chosen item when one is set and wires icon taps to
 * the detail screens. OnLoadAsset then initializes the icon once assets are loaded and shows the
 * board.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gacha
{
	/// <summary>
	/// ガチャ排出対象キャラおよび、キャラ選択ガチャにおける選択ボードクラス
	/// </summary>
	public class GachaSelectBoard : MonoBehaviour
	{
		#region Design

		[SerializeField] private UILabel headerLabel;
		[SerializeField] private MultiTypeIcon icon;
		[SerializeField] private UILabel cautionLabel;
		[SerializeField] private UILabel selectButtonLabel;

		#endregion

		/// <summary>
		/// ローダー
		/// </summary>
		private BonusData.Loaders loaders;
		/// <summary>
		/// 取得対象のアイテムデータ
		/// </summary>
		private BonusData.Item data;
		private static Action<BonusData.Item> buy;

		/// <summary>
		/// アセットを追加
		/// </summary>
		internal void AddAsset(AssetBundleLoader loader, GachaData.SelectGacha data)
		{
			// The loaders are created once, so later calls keep using the loader passed the first
			// time.
			if (this.loaders == null)
			{
				this.loaders = new BonusData.Loaders(loader);
			}

			// Any category other than CARD is labelled as an accessory.
			var categoryName = Localization.Get(data.category == BonusData.ITEMCATEGORY.CARD ? "CMN_CHARACTER" : "CMN_ACCESSORY");

			this.headerLabel.text = Localization.Format("GACHA_CHOOSING_CARD_FORMAT", categoryName);
			this.cautionLabel.text = Localization.Format("GACHA_CHOOSING_CARD_CAUTION_FORMAT", categoryName);
			this.selectButtonLabel.text = Localization.Format("GACHA_SELECT_CARD_FORMAT", categoryName);

			// A mid of 0 means nothing has been chosen yet: no item is built, and the caution
			// label is shown instead.
			if (data.mid != 0)
			{
				this.data = new BonusData.Item(this.loaders, (IDictionary<string, object>)data.rawData);
			}

			this.cautionLabel.gameObject.SetActive(data.mid == 0);

			// Taps on categories other than CARD and EQUIPMENT do nothing.
			this.icon.onTapIcon =
				(item) =>
				{
					if (item.category == BonusData.ITEMCATEGORY.CARD)
					{
						var param = new CharacterDetailData.BootParam();
						param.mid = item.mid;
						param.isMaster = true;
						MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
					}
					else if (item.category == BonusData.ITEMCATEGORY.EQUIPMENT)
					{
						var param = new AcceDetail.BootParam();
						param.mid = item.mid;
						param.isMaster = true;
						MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
					}
				};
		}

		internal void OnLoadAsset()
		{
			if (this.data != null)
			{
				this.icon.Init(this.loaders, this.data, false);
			}

			gameObject.SetActive(true);
		}

		/// <summary>
		/// ローダーを取得する
		/// </summary>
		internal AssetBundleLoader GetLoader()
		{
			// Returns null until AddAsset has created the loaders.
			return this.loaders == null ? null : this.loaders.loader;
		}
	}
}
