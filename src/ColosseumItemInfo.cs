/*
 * Shows the next reward. A null item means none is left, so the congratulation panel appears
 * instead; otherwise the icon, name and count are filled according to the item's category.
 */
using UnityEngine;

public class ColosseumItemInfo : MonoBehaviour
{
	[SerializeField]
	private GameObject nextReward;
	[SerializeField]
	private UILabel rewardNameLabel;
	[SerializeField]
	private UILabel rewardNumLabel;
	[SerializeField]
	private MultiTypeIcon rewardIcon;
	[SerializeField]
	private GameObject congratulation;

	public void Init(BonusData.Loaders loaders, BonusData.Item data)
	{
		if (data == null)
		{
			nextReward.SetActive(false);
			congratulation.SetActive(true);
		}
		else
		{
			nextReward.SetActive(true);
			congratulation.SetActive(false);
			rewardIcon.Init(loaders, data, false);
			rewardIcon.AddOnTapToShowDetail(false);

			// GRAN puts the formatted amount in the name label and TITLE puts only the name; both
			// leave the count label empty.
			if (data.category == BonusData.ITEMCATEGORY.GRAN)
			{
				rewardNameLabel.text = Localization.Format("CMN_GRAN_UNIT_FORMAT", data.num.ToString());
				rewardNumLabel.text = string.Empty;
			}
			else if (data.category == BonusData.ITEMCATEGORY.TITLE)
			{
				rewardNameLabel.text = data.name;
				rewardNumLabel.text = string.Empty;
			}
			else
			{
				string unitText = Localization.Get("CMN_ITEM_UNIT");
				switch (data.category)
				{
					case BonusData.ITEMCATEGORY.CARD:
					case BonusData.ITEMCATEGORY.SKILL:
						unitText = Localization.Get("CMN_CARD_UNIT");
						break;
					default:
						unitText = Localization.Get("CMN_ITEM_UNIT");
						break;
				}

				rewardNameLabel.text = data.name;
				// Other items read like x3 followed by the unit text, which is the card unit for
				// CARD and SKILL and the item unit for everything else.
				rewardNumLabel.text = string.Format("x{0}{1}", data.num.ToString(), unitText);
			}
		}
	}
}
