/*
 * Shows one row of a gacha rate list and works out the heights of the rows. Init first hides every
 * part of the row, then shows only the part that matches the row's rate type: border text, a
 * rarity border sprite, one item's rate, a group of rarity rates, an official statement, or an
 * announcement. SetupSize is a separate layout pass. It stores the row's top position in the data,
 * picks a height for the type and returns the offset for the next row, so rows stack downward.
 * Statement and announcement heights are measured by setting label text and reading the label
 * height, so that pass writes into the same labels Init later fills.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Gacha
{
	/// <summary>
	/// ガチャ詳細：確率表示アイテム
	/// </summary>
	public class GachaRateItem : MonoBehaviour
	{
		[SerializeField] private UILabel borderText;
		[SerializeField] private UISprite borderRarity;
		[SerializeField] private SingleItemRate singleRate;
		[SerializeField] private RarityGroupRate groupRate;
		[SerializeField] private OfficialiStatementGroup statement;
		[SerializeField] private UILabel announceLabel;

		[System.Serializable]
		private class SingleItemRate
		{
			[SerializeField] private GameObject baseObject;
			[SerializeField] private MultiTypeIcon icon;
			[SerializeField] private UISprite pickupMark;
			[SerializeField] private UILabel bynameLabel;
			[SerializeField] private UILabel nameLabel;
			[SerializeField] private UILabel rateLabel;

			internal void Show(BonusData.Loaders loaders, GachaData.SingleRateData data)
			{
				this.baseObject.SetActive(true);
				this.icon.Init(loaders, data.iconData);
				this.icon.AddOnTapToShowDetail(false);
				this.icon.SetActiveAwakeMark(false);
				this.bynameLabel.text = data.byword;
				this.nameLabel.text = data.name;
				this.rateLabel.text = data.rate;
				// The mark is shown for every pickup type except NONE; the switch below assigns
				// the sprite only for UP and EX.
				this.pickupMark.gameObject.SetActive(data.pickupType != GachaData.PickupType.NONE);
				switch (data.pickupType)
				{
					case GachaData.PickupType.UP:
						this.pickupMark.spriteName = "gacha_icon_pickup";
						break;
					case GachaData.PickupType.EX:
						this.pickupMark.spriteName = "gacha_icon_appearup";
						break;
				}
				// Resizes the sprite to the native size of the sprite name just assigned, since UP
				// and EX use different sprites.
				this.pickupMark.MakePixelPerfect();
			}

			internal void Hide()
			{
				this.baseObject.SetActive(false);
			}
		}

		[System.Serializable]
		private class RarityGroupRate
		{
			[SerializeField] private GameObject baseObject;
			[SerializeField]
			private List<Rate> rates = new List<Rate>();

			[System.Serializable]
			private class Rate
			{
				[SerializeField] internal UILabel label;
				[SerializeField] internal UISprite upMark;
			}

			/// <summary>
			/// Label colours for group entries: normalColor for plain entries, upColor for boosted
			/// ones.
			/// </summary>
			private static readonly Color normalColor = new Color32(69, 37, 16, 255);
			private static readonly Color upColor = new Color32(235, 0, 00, 255);

			internal void Show(IEnumerable<GachaData.GroupRateData> dataList)
			{
				this.baseObject.SetActive(true);
				// The loop runs over the fixed label slots, not over the data. For example, with 4
				// slots and 3 entries, the fourth slot gets empty text, the normal colour and no
				// up mark; entries past the slot count are not shown.
				for (int i = 0; i < this.rates.Count; ++i)
				{
					Rate rate = this.rates[i];

					// Reset for each slot so that blank slots always fall back to the normal
					// colour and a hidden mark.
					bool up = false;
					if (i < dataList.Count())
					{
						rate.label.text = dataList.ElementAt(i).rate;
						up = dataList.ElementAt(i).up;
					}
					else
					{
						rate.label.text = string.Empty;
					}

					rate.label.color = up ? RarityGroupRate.upColor : RarityGroupRate.normalColor;
					rate.upMark.gameObject.SetActive(up);
				}
			}

			internal void Hide()
			{
				this.baseObject.SetActive(false);
			}
		}

		[System.Serializable]
		private class OfficialiStatementGroup
		{
			[SerializeField] private GameObject baseObject;
			[SerializeField] private UILabel statementLabel;

			internal void Show(string text)
			{
				this.baseObject.SetActive(true);
				// Called only to write the text into the label; the measured size is not needed
				// when showing.
				this.GetSize(text);
			}

			internal void Hide()
			{
				this.baseObject.SetActive(false);
			}

			/// <summary>
			/// Null or empty text is replaced by the localized default statement. The returned
			/// height is the label height plus a 40 px margin, so a label 100 px tall gives 140.
			/// </summary>
			internal int GetSize(string text)
			{
				if (string.IsNullOrEmpty(text))
				{
					text = Localization.Get("GACHA_DETAIL_DEFAULT_OFFICIAL_STATEMENT");
				}
				this.statementLabel.text = text;

				int size = this.statementLabel.height + 40;

				return size;
			}
		}

		private GachaData.GachaRatingListItemData data;

		/// <summary>
		/// 行初期化
		/// </summary>
		internal void Init(BonusData.Loaders loaders, GachaData.GachaRatingListItemData data)
		{
			this.data = data;

			// Everything is hidden first so that a reused row shows nothing left over from its
			// previous type; null data leaves the row blank.
			this.borderText.gameObject.SetActive(false);
			this.borderRarity.gameObject.SetActive(false);
			this.singleRate.Hide();
			this.groupRate.Hide();
			this.statement.Hide();
			this.announceLabel.gameObject.SetActive(false);

			if (data == null)
			{
				return;
			}

			switch (data.rateType)
			{
				case GachaData.RateType.BORDER:
					{
						this.borderText.gameObject.SetActive(true);
						this.borderText.text = data.obj.ToString();
					}
					break;

				case GachaData.RateType.BORDER_RARITY:
					{
						this.borderRarity.gameObject.SetActive(true);
						// For this type, obj holds the rarity as a number, which is cast to int to
						// choose the sprite.
						this.borderRarity.spriteName = CommonAtlasSprite.RareSpriteName((int)data.obj);
						this.borderRarity.MakePixelPerfect();
					}
					break;

				case GachaData.RateType.SINGLE_RATE:
					{
						// The as casts yield null when obj is of another type, and that null is
						// passed on to Show.
						this.singleRate.Show(loaders, data.obj as GachaData.SingleRateData);
					}
					break;

				case GachaData.RateType.GROUP_RATE:
					{
						this.groupRate.Show(data.obj as IEnumerable<GachaData.GroupRateData>);
					}
					break;

				case GachaData.RateType.OFFICIAL_STATEMENT:
					{
						this.statement.Show(data.obj.ToString());
					}
					break;

				case GachaData.RateType.ANNOUNCEMENT:
					{
						this.announceLabel.gameObject.SetActive(true);
						this.announceLabel.text = data.obj.ToString();
					}
					break;

				// An unknown rate type is logged as an error, and the row stays fully hidden.
				default:
					Debug.LogError(data.rateType);
					break;
			}
		}

		/// <summary>
		/// Returns the offset for the next row. For example, offset 0 with SINGLE_RATE sets pos 0
		/// and size 120 and returns -120. A type not listed below keeps whatever size the data
		/// already had.
		/// </summary>
		internal float SetupSize(GachaData.GachaRatingListItemData data, float offset)
		{
			data.pos = offset;

			switch (data.rateType)
			{
				case GachaData.RateType.BORDER:
				case GachaData.RateType.BORDER_RARITY:
					data.size = 60;
					break;

				case GachaData.RateType.SINGLE_RATE:
					data.size = 120;
					break;

				case GachaData.RateType.GROUP_RATE:
					data.size = 200;
					break;

				case GachaData.RateType.OFFICIAL_STATEMENT:
					// Measures by writing the text into the shared statement label, the same one
					// Show later fills.
					data.size = this.statement.GetSize(data.obj.ToString());
					break;

				case GachaData.RateType.ANNOUNCEMENT:
					{
						this.announceLabel.text = data.obj.ToString();
						data.size = this.announceLabel.height;
						// Announcements are never shorter than a border row: a label 45 px tall
						// still gets size 60.
						if (data.size < 60)
						{
							data.size = 60;
						}
					}
					break;
			}

			return offset - data.size;
		}
	}
}
