/*
 * Asks the player to confirm a chosen age bracket: Show stores the bracket and sets a localized
 * message, Yes passes the bracket to the stored callback, and No reopens the selection popup with
 * the same callback.
 */
using UnityEngine;

public class ShopAgeConfirmPopup : MonoBehaviour
{
	public delegate void OnTapRecordAgeConfig( ShopData.AGECONFIG age );

    [SerializeField]
	private	ShopAgeConfigPopup		beforePopup;

	[SerializeField]
	private UILabel					msgLabel;
	public	OnTapRecordAgeConfig	onTapRecordAgeConfig;		
	private ShopData.AGECONFIG		age;

	public void Show( ShopData.AGECONFIG age )
	{
		this.age = age;
		switch( age )
		{
		case ShopData.AGECONFIG.LOW:
			this.msgLabel.text = Localization.Get( "SHOP_U16_CONFIRM" );
			break;
		case ShopData.AGECONFIG.MIDDLE:
			this.msgLabel.text = Localization.Get( "SHOP_U20_CONFIRM" );
			break;
		case ShopData.AGECONFIG.UNLIMIT:
			this.msgLabel.text = Localization.Get( "SHOP_ADULT_CONFIRM" );
			break;

		default:
			// A value outside the three known brackets gets generic error text, but the popup
			// still opens.
			this.msgLabel.text = Localization.Get( "CMN_ERROR" );
			break;
		}

		this.gameObject.SetActive( true );
	}


	public void Hide()
	{
		this.gameObject.SetActive( false );
	}

	public void OnClickNo()
	{
		this.beforePopup.Show( this.onTapRecordAgeConfig );
		this.Hide();
	}

	public void OnClickYes()
	{
		// Without a callback, Yes does nothing and the popup stays open.
		if ( this.onTapRecordAgeConfig != null )
		{
			this.onTapRecordAgeConfig( this.age );
			this.Hide();
		}
	}
}
