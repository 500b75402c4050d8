/*
 * Opens the tips scene for a content type set in the inspector when a long-tap component on this
 * object is tapped.
 */
using UnityEngine;

public class TipsButton : MonoBehaviour
{
	private void Awake()
	{
		Commons.LongTap component = base.gameObject.GetComponent<Commons.LongTap>();
		if (component != null)
		{
			EventDelegate.Add(component.onTap, new EventDelegate.Callback(this.OnTap));
		}
	}

	public void OnTap()
	{
		// A NONE content type makes the tap do nothing.
		if (this.tipsContent != Tips.CONTENT.NONE)
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Tips, new Tips.BootParam(this.tipsContent, null, false));
		}
	}

	[SerializeField]
	private Tips.CONTENT tipsContent;
}
