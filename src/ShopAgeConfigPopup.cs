/*
 * Lets the player pick an age bracket; each bracket button opens the confirm popup with that
 * choice and hides this one.
 */
using UnityEngine;

public class ShopAgeConfigPopup : MonoBehaviour
{
	[SerializeField]
	private ShopAgeConfirmPopup				ageConfirmPopup;


	public void Show( ShopAgeConfirmPopup.OnTapRecordAgeConfig del )
	{
		// Stored on the confirm popup, which calls it on Yes and hands it back here on No.
		this.ageConfirmPopup.onTapRecordAgeConfig = del;
		this.gameObject.SetActive( true );
	}

	public void Hide()
	{
		this.gameObject.SetActive( false );
	}

	private void OnClickAge( ShopData.AGECONFIG config )
	{
		this.ageConfirmPopup.Show( config );		
		this.Hide();
	}

	public void OnClickConfigLow()
	{
		this.OnClickAge( ShopData.AGECONFIG.LOW );
	}

	public void OnClickConfigMiddle()
	{
		this.OnClickAge( ShopData.AGECONFIG.MIDDLE );
	}

	public void OnClickConfigUnlimit()
	{
		this.OnClickAge( ShopData.AGECONFIG.UNLIMIT );
	}
}
