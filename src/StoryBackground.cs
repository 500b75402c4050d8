/*
 * Forwards NGUI's OnClick message on the background to the registered callback.
 */
using UnityEngine;

public class StoryBackground : MonoBehaviour
{
	public delegate void OnClickCallback();

	public OnClickCallback onClickCallback;

	private void OnClick()
	{
		if(onClickCallback != null)
		{
			onClickCallback();
		}
	}
}
