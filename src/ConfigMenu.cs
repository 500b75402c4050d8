/*
 * Keeps sound and push-notification settings in two static lists that ConfigPopup edits in place.
 * On scene start it requests "config/", and LoadConfig rebuilds the sound entries from PlayerPrefs
 * and the push entries from the response's push_list. It applies the sound entries to SoundManager
 * and opens the popup with both lists. When the popup closes, only the push list is sent to
 * "config/change/". When that reply arrives, sound values are written to PlayerPrefs and all
 * settings are reapplied. The game then returns to the title if the master sound flag changed, or
 * otherwise just removes this scene.
 */
using UnityEngine;
using System.Collections.Generic;


public class ConfigMenu : MonoBehaviour
{
	static private List< ConfigData > _sound = new List<ConfigData>();
	static private List< ConfigData > _notify = new List<ConfigData>();
	/// <summary>
	/// When true, enableBattleEffect reports true whatever is stored, and the popup hides the
	/// battle effect label.
	/// </summary>
	static public bool hideEffectSwitch = false;

	/// <summary>
	/// Values start at 1 and serve as int keys for PlayerPrefs and as the names of popup controls,
	/// e.g. VOICE is 3, stored under "ConfigMenu:Sound:3" and "ConfigMenu:Volume:3".
	/// </summary>
	public enum SOUNDTYPE
	{
		BGM = 1,
		SE,
		VOICE,
		ENABLE,
		BATTLEEFFECT,
	};
	

	public class ConfigData
	{
		public ConfigData( int type, bool flg, float volume )
		{
			this.type = type;
			this.flg = flg;
			this.volume = volume;
		}

		/// <summary>
		/// With null data, or when keys are missing, the fields keep their defaults: type 0, flg
		/// false, volume 0.
		/// </summary>
		public ConfigData( IDictionary< string, object > data )
		{
			if( data == null )
			{
				return;
			}

			object obj;

			if( data.TryGetValue( "type", out obj ) == true )
			{
				type = int.Parse( obj.ToString () );
			}

			if( data.TryGetValue( "flg", out obj ) == true )
			{
				// Any nonzero number reads as on; only 0 is off.
				flg = ( int.Parse( obj.ToString () ) == 0 ? false : true );
			}
		}

		public int type;
		public bool flg;
		public float volume;
	}

	[SerializeField] ConfigPopup	configPopup = null;

	private bool enableSound;

    private static bool _enableBattleEffect = true;
    public static bool enableBattleEffect {
        get {
            if (hideEffectSwitch) {
                return true;
            }

            return _enableBattleEffect;
        }
    }

    public static void LoadConfig( IDictionary< string, object > data = null )
	{
		_sound.Clear ();
		_notify.Clear ();

		foreach( SOUNDTYPE type in System.Enum.GetValues( typeof( SOUNDTYPE ) ) )
		{
			// If nothing is stored, the flag defaults to on. The volume then defaults to 1 when on
			// and 0 when off, and is clamped to 0..1.
			bool flg = ( PlayerPrefs.GetInt( soundKey( (int)type ), 1 ) == 0 ? false : true );
			float volume = Mathf.Clamp01( PlayerPrefs.GetFloat( volumeKey( (int)type ), flg == false ? 0.0f : 1.0f ) );

			_sound.Add( new ConfigData( (int)type, flg, volume ) );
		}

		object obj;

		if( data != null &&
		   data.TryGetValue( "push_list", out obj ) == true )
		{
			// push_list is expected to be an object array whose elements are string-keyed
			// dictionaries.
			foreach( object element in obj as object[] )
			{
				_notify.Add( new ConfigData( element as IDictionary< string, object > ) );
			}
		}

		UpdateSoundSetting ();
	}

	static string soundMasterKey()
	{
		return soundKey( (int)SOUNDTYPE.ENABLE );
	}

	static public void SaveMasterSoundSetting( bool on )
	{
		PlayerPrefs.SetInt( soundMasterKey(), on == false ? 0 : 1 );
	}

	static string soundKey( int type )
	{
		return string.Format( "ConfigMenu:Sound:{0}", type.ToString () );
	}

	static string volumeKey( int type )
	{
		return string.Format( "ConfigMenu:Volume:{0}", type.ToString () );
	}

	static private void UpdateSound( ConfigData d )
	{
		switch( (SOUNDTYPE)d.type )
		{
		// Stored volumes in 0..1 map to 0..0.6 on SoundManager, e.g. a stored 0.5 becomes 0.3.
		case SOUNDTYPE.BGM:		MonoSingleton<SoundManager>.instance.BGMVolume = Mathf.Lerp( 0.0f, 0.6f, d.volume );	break;
		case SOUNDTYPE.SE:		MonoSingleton<SoundManager>.instance.SEVolume = Mathf.Lerp( 0.0f, 0.6f, d.volume );	break;
		case SOUNDTYPE.VOICE:	MonoSingleton<SoundManager>.instance.VoiceVolume = Mathf.Lerp( 0.0f, 0.6f, d.volume );	break;
		case SOUNDTYPE.ENABLE:	
			SoundManager.enableSound = d.flg;
			break;
		case SOUNDTYPE.BATTLEEFFECT:	_enableBattleEffect = d.flg; break;
		};
	}

	static private void UpdateSoundSetting()
	{
		foreach( ConfigData d in _sound )
		{
			UpdateSound( d );
		}
	}

	static private void UpdatePushSetting()
	{
		foreach( ConfigData d in _notify )
		{

			// Only NOTICE entries reach PushNotification here; every other type is skipped.
			PUSHTYPE type = (PUSHTYPE)d.type;

			switch( type )
			{
			case PUSHTYPE.NOTICE:
				PushNotification.UpdatePushConfig(type);
				break;
			default:
				continue;
			}
		}
	}

	void Awake()
	{
		// Slider moves in the popup apply to SoundManager at once, before anything is saved.
		configPopup.onVolumeChange = OnVolumeChange;
		configPopup.gameObject.SetActive( false );
	}

	public void OnVolumeChange( ConfigData d )
	{
		UpdateSound( d );
	}

	public void OnConfigDataChange()
	{
		ConfigMenu.UpdateSoundSetting();
		ConfigMenu.UpdatePushSetting();
	}

	// シーン開始
	private void OnStartScene( object bootParam )
	{
        // Snapshots the master sound flag so that, after saving, a change can be detected and
        // trigger a restart.
        enableSound = SoundManager.enableSound;

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url			= "config/";
		service.onRecieveResponse += OnReceiveProtocol;
        
		service.isLoading = false;
		ProtocolManager.Request( service );

		SceneManager.instance.ShowLoading( true, Loading.TYPE.CONNECT );
	}
	
	public void OnReceiveProtocol( ProtocolService.ProtocolServiceBase service )
	{
		ConfigMenu.LoadConfig( service.responseObject.param );

		// The popup gets the same list objects, so its edits land directly in _sound and _notify.
		configPopup.Show( ref _sound, ref _notify, OnPopupCallback );

		SceneManager.instance.HideLoading();
	}

	void OnPopupCallback( object obj )
	{
		
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url			= "config/change/";
		service.onRecieveResponse += OnReceiveSaveProtocol;
		
		// Only notification flags go to the server; sound settings live only in PlayerPrefs.
		List< object > list = new List<object>();

		foreach( ConfigData data in _notify )
		{
			list.Add( new Dictionary<string, object>()
			          {
				{"type", data.type},
				{"flg", data.flg}
			} );
		}

		service.request.param.Add( "push_list", list );
        
		service.isLoading = false;
		ProtocolManager.Request( service );

		SceneManager.instance.ShowLoading( true, Loading.TYPE.CONNECT );
	}

	public void OnReceiveSaveProtocol( ProtocolService.ProtocolServiceBase service )
	{
		SceneManager.instance.HideLoading();
		
		// Sound settings are persisted only after the server answers the save request.
		foreach( ConfigData d in _sound )
		{
			PlayerPrefs.SetInt( soundKey( d.type ), d.flg == false ? 0 : 1 );
			PlayerPrefs.SetFloat( volumeKey( d.type ), Mathf.Clamp01( d.volume ) );
		}

		foreach( ConfigData d in _notify )
		{
			// Each push flag is stored under its type's KeyName, and a disabled type has its
			// pending notifications cancelled.
			PlayerPrefs.SetInt( ( (PUSHTYPE)d.type ).KeyName(), d.flg == false ? 0 : 1 );
			
			if(!d.flg)
{
                PushNotification.Cancel( (PUSHTYPE)d.type );
			}
		}	
		
		UpdateSoundSetting();
		UpdatePushSetting();
        
		// 音設定変更されていたらリスタートさせる
		if (enableSound != SoundManager.enableSound) {
            // The master sound flag differs from its value at scene start, so the sound manager is
            // reset and the game returns to the title.
            MonoSingleton<SoundManager>.instance.ResetSoundManager();
            
            SceneManager.instance.ChangeScene (SceneId.Title, null);
		} else {
			SceneManager.instance.RemoveScene( SceneId.ConfigMenu );
		}
	}
}
