/*
 * Fills one god-up material row with its item icon and a count that turns red while the owned
 * amount falls short of the need.
 */
using CharacterDetailData;
using UnityEngine;

public class CharacterDetailGodUpMaterial : MonoBehaviour
{
	[SerializeField]
	private ItemIcon itemIcon;

	[SerializeField]
	private UILabel numLabel;

	public void Init(ItemIconAsset itemAsset, GodUpMaterial data)
	{
		ItemIcon.CATEGORY category = (ItemIcon.CATEGORY)data.category;
		itemIcon.Init(itemAsset, category, 0, data.mid);
		// GRAN rows show only the required amount. Other rows show owned over required, for
		// example "3/5".
		if (category == ItemIcon.CATEGORY.GRAN)
		{
			numLabel.text = data.need.ToString();
		}
		else
		{
			numLabel.text = $"{data.num}/{data.need}";
		}
		// White when the need is met, for example 5/5. Red when it is not, for example 3/5.
		numLabel.color = ((data.need <= data.num) ? Color.white : Color.red);
	}
}
