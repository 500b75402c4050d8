using UnityEngine;

/// <summary>
/// A window shown over the screen (the error windows derive from it): Show opens it with an
/// optional parameter, Hide (its close button) closes it.
/// </summary>
public class PopupWindow : MonoBehaviour
{
	public virtual void Show(object param)
	{
		gameObject.SetActive(true);
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}
}
