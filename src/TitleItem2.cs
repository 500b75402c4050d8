/*
 * Shows one title entry in a list. Its write-only properties push values straight into labels and
 * sprites, and a tap reports the item itself to onItemTap.
 */
using UnityEngine;

public class TitleItem2 : MonoBehaviour
{
	public CharacterTitle.UserTitle data { get; set; }

	public bool disable { get; set; }

	public bool mask
	{
		set
		{
			this.maskSprite.gameObject.SetActive(value);
		}
	}

	public int number
	{
		set
		{
			this.noLabel.text = value.ToString();
		}
	}

	public int rank
	{
		set
		{
			this.rankLabel.text = value.ToString();
			// The rank also picks the badge sprite by name, so rank 3 uses "square_3".
			this.rankSprite.spriteName = "square_" + value.ToString();
		}
	}

	public string title
	{
		set
		{
			this.titleLabel.text = value.ToString();
		}
	}

	public Color color
	{
		set
		{
			this.titleLabel.color = value;
		}
	}

	public int money
	{
		set
		{
			// A positive price is right-aligned with the money icon. Zero or less shows the
			// localized already-purchased text, centred and without the icon.
			if (value > 0)
			{
				this.moneyLabel.pivot = UIWidget.Pivot.Right;
				this.moneyLabel.text = value.ToString();
				this.moneySprite.gameObject.SetActive(true);
			}
			else
			{
				this.moneyLabel.pivot = UIWidget.Pivot.Center;
				this.moneyLabel.text = Localization.Get("POP_TITLE_PURCHASE_ALREADY");
				this.moneySprite.gameObject.SetActive(false);
			}
		}
	}

	public string type
	{
		set
		{
			this.posLabel.text = value;
		}
	}

	public void OnItemTap()
	{
		if (this.onItemTap != null)
		{
			// The item passes itself so the listener can read its data.
			this.onItemTap(this);
		}
	}

	public TitleItem2.OnItemTapCallback onItemTap;

	[SerializeField]
	private UILabel noLabel;

	[SerializeField]
	private UISprite rankSprite;

	[SerializeField]
	private UILabel rankLabel;

	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel posLabel;

	[SerializeField]
	private UISprite moneySprite;

	[SerializeField]
	private UILabel moneyLabel;

	[SerializeField]
	private UISprite maskSprite;

	public delegate void OnItemTapCallback(TitleItem2 item);
}
