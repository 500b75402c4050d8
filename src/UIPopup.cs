using UnityEngine;

/// <summary>
/// Base of the game's popups: Show opens it with a callback, Close hides it and hands the result
/// (what the player chose, or null) to that callback once.
/// </summary>
public class UIPopup : MonoBehaviour
{
	public delegate void Callback(object result);

	protected Callback onClose;

	public virtual void Show(Callback callback = null)
	{
		onClose = callback;
		gameObject.SetActive(true);
	}

	/// <summary>As Close; a pressed button is handed on by its name ("ok", "yes"), which the callbacks compare.</summary>
	public void Hide(object result)
	{
		var button = result as GameObject;
		Close(button != null ? button.name : result);
	}

	public void Close(object result = null)
	{
		gameObject.SetActive(false);
		var cb = onClose;
		onClose = null;
		if (cb != null) cb(result);
	}
}
