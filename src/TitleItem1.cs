using UnityEngine;

/// <summary>
/// Row for one title in the title lists (PopupTitleList/Select: the player's titles; PopupTitleShop:
/// titles for sale). Set type and money before data: data draws the row. A LIST row is enabled when
/// the title is owned; a PURCHASE row when it is not owned yet and its price fits the money.
/// </summary>
public class TitleItem1 : MonoBehaviour
{
	public enum TYPE
	{
		LIST,
		PURCHASE
	}

	public delegate void OnItemTapCallback(TitleItem1 item);

	public OnItemTapCallback onItemTap;

	public TYPE type = TYPE.LIST;

	public long money;

	[SerializeField] private UILabel noLabel;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel rankLabel;
	[SerializeField] private UILabel posLabel;
	[SerializeField] private UILabel countLabel;
	[SerializeField] private UILabel moneyLabel;
	[SerializeField] private UISprite maskSprite;

	private CharacterTitle.UserTitle _data;

	public bool isEnable { get; private set; }

	public CharacterTitle.UserTitle data
	{
		get { return _data; }
		set
		{
			_data = value;
			MasterData.Title t = value.title;
			isEnable = type == TYPE.PURCHASE ? value.count == 0 && t.price <= money : value.count > 0;
			noLabel.text = t.no.ToString();
			titleLabel.text = t.name;
			titleLabel.color = t.color;
			rankLabel.text = t.rank.ToString();
			posLabel.text = value.GetTypeString();
			countLabel.text = value.count.ToString();
			moneyLabel.gameObject.SetActive(type == TYPE.PURCHASE);
			moneyLabel.text = value.count > 0 ? Localization.Get("POP_TITLE_PURCHASE_ALREADY") : t.price.ToString("#,0");
			maskSprite.gameObject.SetActive(!isEnable);
		}
	}

	public void OnItemTap()
	{
		if (onItemTap != null)
		{
			onItemTap(this);
		}
	}
}
