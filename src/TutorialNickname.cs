/*
 * Collects a nickname in the tutorial: on Done, empty input shows a fading warning, input caught
 * by the NG-word check or longer than 8 characters opens an alert, and anything else is posted to
 * the server behind a loading overlay. The response handler stores the server's name and calls the
 * boot parameter's onDone on "ok", or shows the NG-word alert otherwise. isWarn blocks Done while
 * the warning is shown.
 */
using UnityEngine;
using System;

public class TutorialNickname : MonoBehaviour
{
	public delegate void DoneCallback();
	public class BootParam
	{
		public DoneCallback onDone = null;
	}

	[SerializeField] GameObject		main		= null;
	[SerializeField] UIInputEx		nickname	= null;
	[SerializeField] TweenAlpha		warning		= null;
	[SerializeField] UILabel		warnLabel	= null;

	private BootParam	bootParam	= null;
	private bool		isWarn		= false;

	/// <summary>
	/// A parameter that is not a BootParam leaves bootParam null, and the response then calls no
	/// onDone.
	/// </summary>
	private void OnStartScene( object param )
	{
		bootParam = param as BootParam;
	}

	public void OnClickDone()
	{
		if( !isWarn ) {
			if( !string.IsNullOrEmpty( nickname.value ) ) {
				if ( MonoSingleton<DataManager>.instance.FindNGWord( nickname.value ) ) {
					Alert.cautionDesc = Localization.Get( "CMN_CANT_SET_NG_WORD" );
					MonoSingleton<SceneManager>.instance.AddScene( SceneId.Alert );
				} else if( nickname.value.Length > 8 ) {
					Alert.cautionDesc = Localization.Get( "CMN_USERNAME_WITHIN" );
					MonoSingleton<SceneManager>.instance.AddScene( SceneId.Alert );
				} else SaveNickname( nickname.value );
			} else {
				isWarn = true;
				warnLabel.text = Localization.Get( "TTRL_NOT_INPUT_NAME" );
				warning.gameObject.SetActive( true );
				warning.ResetToBeginning();
				warning.PlayForward();
			}
		}
	}

	/// <summary>
	/// After the forward play isWarn is still set, so OnHideWarn runs 0.5 seconds later, clears it
	/// and reverses; the next call then hides the object.
	/// </summary>
	public void OnFinishTween()
	{
		if( isWarn ) Invoke( "OnHideWarn", 0.5f );
		else warning.gameObject.SetActive( false );
	}

	public void OnHideWarn()
	{
		warning.PlayReverse();
		isWarn = false;
	}

	private void SaveNickname( string name )
	{
		var service = new ProtocolService.DefaultService();
		
		service.url = "tutorial/username/";
		service.request.param.Add( "name", name );
		service.onRecieveResponse += OnRecieveResponse;
		// The service's own loading is off; the overlay shown below is hidden in
		// OnRecieveResponse.
		service.isLoading = false;
		
		ProtocolManager.Request( service );

		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT );
	}

	public void OnRecieveResponse( ProtocolService.ProtocolServiceBase service )
	{
		var	data	= service.responseObject.param;
		var	status	= string.Empty;

		string	userName	= MonoSingleton<DataManager>.instance.userName;

		object obj;

		if( data.TryGetValue( "status", out obj ) ) status = obj.ToString();
		// A missing name keeps the stored one; a missing status stays empty and leads to the
		// alert.
		if( data.TryGetValue( "name", out obj ) ) userName = obj.ToString();

		MonoSingleton<SceneManager>.instance.HideLoading( 0 );

		if( status.Equals( "ok" ) ) {
			MonoSingleton<DataManager>.instance.userName = userName;

			if( bootParam != null ) {
				if( bootParam.onDone != null ) bootParam.onDone();
			}
		} else {
			Alert.cautionDesc = Localization.Get( "CMN_CANT_SET_NG_WORD" );
			MonoSingleton<SceneManager>.instance.AddScene( SceneId.Alert );
		}
	}
}
