/*
 * Shows one drawn user's character icon, titles, name and ticket number. Taps on the icon go to
 * onClick with that user's data, and long taps on the icon are disabled.
 */
using UnityEngine;

public class TreasureDrawElected : MonoBehaviour
{
	public delegate void OnClickCallback(TreasureDrawData.ElectedUser user);

	[SerializeField] private CharacterIconBase charIcon = null;
	[SerializeField] private Commons.UserTitlePrefab titlePrefab = null;
	[SerializeField] private UILabel nameLabel = null;
	[SerializeField] private UILabel numberLabel = null;
	
	public OnClickCallback onClick;
	
	/// <summary>
	/// Kept so that the click handler can pass the user to onClick.
	/// </summary>
	private TreasureDrawData.ElectedUser userData;
	
	public void Init(CharacterIconAsset iconAsset, TreasureDrawData.ElectedUser data)
	{
		userData = data;
		charIcon.Init(data, iconAsset);
		charIcon.onClickCallback = OnClickCharacter;
		charIcon.DisableLongTap(true);
		titlePrefab.Init(data.title1, data.title2);
		nameLabel.text = data.name;
		numberLabel.text = data.number;
	}

	private void OnClickCharacter(CharacterIconBase icon)
	{
		// The callback is optional.
		if(onClick != null) onClick(userData);
	}
	
}
