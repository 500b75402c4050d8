using UnityEngine;

/// <summary>
/// Popup asking the player to review the app; the first time shows its own message.
/// </summary>
public class ReviewPopup : MonoBehaviour
{
	[SerializeField]
	private UILabel message;

	public void Show(bool isFirst)
	{
		message.text = Localization.Get(isFirst ? "REVIEW_FIRST" : "REVIEW");
		gameObject.SetActive(true);
	}

	public void OnClickClose()
	{
		gameObject.SetActive(false);
	}
}
