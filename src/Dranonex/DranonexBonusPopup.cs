/*
 * Shows a mission's bonus popup in two phases. Setup queues the illustration asset for the bonus
 * on the loader, and Show later reads that asset back through the stored asset name, so Setup must
 * run first with the same loader and data. Show then switches between an item panel, used when a
 * bonus exists, and a panel that only shows the message text.
 */
using System;
using UnityEngine;

namespace Dranonex
{
	public class DranonexBonusPopup : MonoBehaviour
	{
		[SerializeField]
		GameObject itemInfo;

		[SerializeField]
		GameObject funcInfo;

		[SerializeField]
		MultiTypeIcon presenticon;

		[SerializeField]
		UITexture itemTexture;

		[SerializeField]
		UILabel itemName;

		[SerializeField]
		UILabel funcMessage;

		[SerializeField]
		UILabel sendPlaceDescLabel;

		/// <summary>
		/// Set only by Setup, and only for the item, gran, coin and title categories; Show reads it
		/// to load the texture.
		/// </summary>
		string assetName;

		public void Setup(AssetBundleLoader loader, DranonexMissionData data)
		{
			if (data.bonus != null
				&& Array.IndexOf(new BonusData.ITEMCATEGORY[] { BonusData.ITEMCATEGORY.ITEM, BonusData.ITEMCATEGORY.GRAN, BonusData.ITEMCATEGORY.COIN, BonusData.ITEMCATEGORY.TITLE }, data.bonus.category) != -1)
			{
				this.assetName = ItemIconAsset.GetItemIllustAssetName(data.bonus.category, data.bonus.type, (int)(data.bonus.mid));
				loader.Add(this.assetName);
			}
		}

		public void Show(AssetBundleLoader loader, DranonexMissionData data)
		{
			if (data.bonus != null)
			{
				itemInfo.gameObject.SetActive(true);
				funcInfo.gameObject.SetActive(false);

				itemName.text = Localization.Format("CMN_GET_ITEMS_FORMAT", data.bonus.name, data.bonus.num, Localization.Get("CMN_ITEM_UNIT"));

				// Item, gran and coin use the preloaded illustration; any other category is drawn
				// by presenticon, built from the same loader.
				bool isTexture = Array.IndexOf(new BonusData.ITEMCATEGORY[] {
						BonusData.ITEMCATEGORY.ITEM,
						BonusData.ITEMCATEGORY.GRAN,
						BonusData.ITEMCATEGORY.COIN,
					}, data.bonus.category) != -1;

				this.itemTexture.gameObject.SetActive(isTexture);
				this.presenticon.gameObject.SetActive(!isTexture);

				if (isTexture)
				{
					this.itemTexture.mainTexture = loader.LoadObject(this.assetName, "N.png") as Texture2D;
				}
				else
				{
					this.presenticon.Init(new BonusData.Loaders(loader), data.bonus, false);
				}

				// A null or empty message hides the note line instead of showing an empty note.
				if (string.IsNullOrEmpty(data.message))
				{
					sendPlaceDescLabel.gameObject.SetActive(false);
				}
				else
				{
					sendPlaceDescLabel.gameObject.SetActive(true);
					sendPlaceDescLabel.text = Localization.Format("CMN_NOTE_FORMAT", data.message);
				}
			}
			else
			{
				// With no bonus, the message is shown as it is, without the note format.
				itemInfo.gameObject.SetActive(false);
				funcInfo.gameObject.SetActive(true);

				funcMessage.text = data.message;
			}

			this.gameObject.SetActive(true);
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}
	}
}
