/*
 * Shows one of the serialized buttons, chosen by a 1-based id, at the command's position with a
 * scale tween, and reports a click through onClickCallback. Clicks are ignored until OnFinished
 * marks the button as shown, and the callback runs after a half-second delay.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoryButton : MonoBehaviour
{
	public delegate void OnClickCallback();

	public OnClickCallback onClickCallback;

	private bool isShow = false;
	[SerializeField] private List< GameObject > buttons = new List< GameObject >();

	public void Show( int id, StoryData.Command cmd )
	{
		foreach( var button in buttons ) {
			button.SetActive( false );
		}

		// An id outside 1 to buttons.Count leaves every button inactive and returns before the
		// object is shown.
		if( id < 1 || buttons.Count < id ) {
			return;
		}

		buttons[ id - 1 ].SetActive( true );

		isShow = false;
		gameObject.SetActive( true );

		transform.localPosition = new Vector3(cmd.pos.x,cmd.pos.y,0);
		TweenScale tween = GetComponent<TweenScale>();
		tween.ResetToBeginning();
		tween.PlayForward();
	}

	public void Hide()
	{
		gameObject.SetActive( false );
		isShow = false;
	}

	public void OnFinished()
	{
		if(!isShow)
		{
			isShow = true;
		}
	}

	public void OnClick()
	{
		if( isShow && !IsInvoking( "DelayOnClick" ) ) {
			// The callback runs after half a second; further clicks within that time are ignored.
			Invoke( "DelayOnClick", 0.5f );
		}
	}

	public void DelayOnClick() {
		if(onClickCallback != null)
		{
			onClickCallback();
		}
	}
}
