/*
 * Scene controller for posting or deleting a recorded replay video through LobiRecBridge.
 * OnStartScene registers the post-view dismissal callback, enables the buttons only when a movie
 * exists and shows the post popup. Removing goes through a confirm popup and then a message popup.
 * Both the post view's dismissal and OnRemoved close the scene through SceneManager.
 */
using UnityEngine;
using Kayac.Lobi.SDK;

public class LobiPost : MonoBehaviour
{
	public UIButton btnPost;
	public UIButton btnRemove;
	public GameObject main;
	public GameObject popupPost;
	public GameObject popupRemove;
	public GameObject popupMessage;

	void DismissingPostVideoViewCallback(string message)
	{
		Debug.Log(message);
		OnClose();
	}

	public void OnStartScene(object param)
	{
		Debug.Log("IsSignedIn() = " + (LobiCoreBridge.IsSignedIn() ? "true" : "false"));
		// The callback is registered by this GameObject's name and the method name as strings, so
		// renaming DismissingPostVideoViewCallback or the object breaks it.
		LobiRecBridge.RegisterDismissingPostVideoViewNotification (this.name, "DismissingPostVideoViewCallback");

		// ボタンの有効化設定
		SetupButtonEnable();

		NGUITools.SetActive(popupPost, true);
		NGUITools.SetActive(main, true);
	}

	public void SetupButtonEnable()
	{
		bool enable = LobiRecBridge.HasMovie();
		btnRemove.isEnabled = enable;
		btnPost.isEnabled = enable;
	}

	public void OnPost()
	{
		// The post title comes from the RecTitle preference; an unset key gives an empty string.
		LobiRecBridge.PresentLobiPost( PlayerPrefs.GetString( "RecTitle" ), string.Empty, 0, string.Empty);
	}

	public void OnRemove()
	{
		NGUITools.SetActive(popupPost, false);
		NGUITools.SetActive(popupRemove, true);
	}

	public void OnRemoveYes()
	{
		NGUITools.SetActive(popupRemove, false);
		NGUITools.SetActive(popupMessage, true);
		LobiRecBridge.RemoveUnretainedVideo ();
	}

	public void OnRemoveNo()
	{
		NGUITools.SetActive(popupPost, true);
		NGUITools.SetActive(popupRemove, false);
	}

	public void OnRemoved()
	{
		OnClose();
	}

	public void OnClose()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.LobiPost);
	}
}
