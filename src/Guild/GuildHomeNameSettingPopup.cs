/*
 * Lets a guild member rename the guild. Show fills the input from the current home data.
 * OnClickModifyName checks the text locally and posts it to the server. OnReceiveModifyName then
 * reports the outcome in the shared message dialog and closes this popup. An empty name plays a
 * warning fade instead; its show, hold and hide steps are chained through OnFinishTween and
 * OnHideWarn, with isWarn as the guard. Show must run before the click handlers, because they read
 * homeData.
 */
using UnityEngine;
using Guild;
using ProtocolService;

namespace Guild
{
	//======================================================================
	//		ギルド設定画面（ギルド名）
	//======================================================================
	public class GuildHomeNameSettingPopup : MonoBehaviour
	{
		//----------------------------------------------------------------------
		// インスペクタ設定項目
		//----------------------------------------------------------------------
		[SerializeField]
		private UIInputEx guildName;

		[SerializeField]
		private GuildMessageDialog msgDialog;

		[SerializeField]
		private TweenAlpha warning;

		[SerializeField]
		private UILabel warnLabel;

		//----------------------------------------------------------------------
		// メンバ変数定義
		//----------------------------------------------------------------------

		private GuildData.GuildHomeData homeData;
		
		/// <summary>
		/// True from the moment the empty-name warning starts until OnHideWarn begins fading it
		/// out. While it is set, clicks on the modify button are ignored, so the tween is not
		/// restarted mid-play.
		/// </summary>
		private bool isWarn;

		//----------------------------------------------------------------------
		// 処理
		//----------------------------------------------------------------------	
		public void Show( GuildData.GuildHomeData data )
		{
			gameObject.SetActive( true );

			homeData = data;
			guildName.value = data.guildName;
		}

		public void OnClickModifyName()
		{
			if( !isWarn )
			{
				if( !string.IsNullOrEmpty( guildName.value ) )
				{
					// An unchanged name sends nothing and shows nothing. The checks run in order,
					// NG word first and then length, so a 9-character name that contains an NG
					// word reports the NG word.
					if( homeData.guildName != guildName.value )
					{
						if (MonoSingleton<DataManager>.instance.FindNGWord(guildName.value))
						{
							Alert.cautionDesc = Localization.Get("CMN_CANT_SET_NG_WORD");
							MonoSingleton<SceneManager>.instance.AddScene( SceneId.Alert );
						}
						else if( guildName.value.Length > 8 )
						{
							// Length counts UTF-16 code units, so 8 characters pass and 9 are
							// rejected.
							Alert.cautionDesc = Localization.Get("GLD_NAME_WITHIN");	// 「ギルド名は8文字以内で入力をしてください。」
							MonoSingleton<SceneManager>.instance.AddScene( SceneId.Alert );
						}
						else
						{
							DefaultService request = new DefaultService();
							request.url = "guild/modifyname/";
							request.request.param.Add( "name" , guildName.value );
							request.onRecieveResponse += OnReceiveModifyName;
							request.isLoading = false;
							ProtocolManager.Request( request );
							// The connect loading screen raised here is cleared first thing in
							// OnReceiveModifyName.
							MonoSingleton<SceneManager>.instance.ShowLoading( true , Loading.TYPE.CONNECT );
						}
					}
				}
				else
				{
					isWarn = true;
					warnLabel.text = Localization.Get("GLD_NAME_NOTHING");		// 「名前を入力してください。」
					warning.gameObject.SetActive( true );
					warning.ResetToBeginning();
					warning.PlayForward();
				}
			}
		}

		public void OnReceiveModifyName( ProtocolServiceBase service )
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
			
			var res = service.responseObject.param;
			
			int status = 0;
			if( res.ContainsKey( "status" ) )
			{
				// Both codes default to 0 when their key is absent; int.Parse throws if a present
				// value is not a plain integer.
				status = int.Parse( res["status"].ToString() );
			}

			int permStatus = 0;
			if( res.ContainsKey( "permstatus" ) )
			{
				permStatus = int.Parse( res["permstatus"].ToString() );
			}

			// A non-zero status is handled before permStatus, and the dialog's OK then leaves for
			// the guild entry scene instead of just closing.
			if( status != 0 )
			{
				EventDelegate ev = new EventDelegate( this, "OnClickDialogOkToEntry" );
				msgDialog.onOkBtn.Add( ev );

				msgDialog.Init( Localization.Get("GLD_NAME_CHANGE") , Localization.Get("GLD_IS_DROPPED") );		// 「ギルド名を変更する」「ギルドを脱退しました。」
			}
			else
			{
				EventDelegate ev = new EventDelegate( this, "OnClickDialogOk" );
				msgDialog.onOkBtn.Add( ev );

				string gname = string.Empty;
				if( res.ContainsKey( "gname" ) )
				{
					gname = res["gname"].ToString();
				}
				switch( permStatus )
				{
				case 0:		// 変更OK
					// The local name is taken from the server's gname, which is an empty string
					// when the response lacks that key.
					homeData.guildName = gname;
					msgDialog.Init( Localization.Get("GLD_NAME_CHANGE") , Localization.Get("GLD_NAME_CHANGED") );		// 「ギルド名を変更する」「ギルド名を変更しました！」
					break;
				case 1:		// 権限なし
					msgDialog.Init( Localization.Get("GLD_NAME_CHANGE") , Localization.Get("GLD_UNAUTHORIZED") );		// 「ギルド名を変更する」「権限がありません。」
					break;
				case 2:		// 既に使用されている
					msgDialog.Init( Localization.Get("GLD_NAME_CHANGE") , Localization.Get("GLD_NAME_ALREADY_USED") );		// 「ギルド名を変更する」「その名前はすでに使用されています。」
					break;
				default:
					msgDialog.Init( Localization.Get("GLD_NAME_CHANGE") , Localization.Get("GLD_ERROR") );		// 「ギルド名を変更する」「不明なエラーが発生しました。」
					break;
				}
			}
			msgDialog.gameObject.SetActive( true );
			gameObject.SetActive( false );
		}

		public void OnFinishTween()
		{
			if( isWarn )
			{
				// Reached when the fade-in ends while the warning is active. The warning stays
				// visible for 0.5 s, then OnHideWarn plays it backwards. When that reverse ends,
				// isWarn is already false, so the else branch deactivates the warning.
				Invoke("OnHideWarn",0.5f);
			}
			else
			{
				warning.gameObject.SetActive( false );
			}
		}

		public void OnHideWarn()
		{
			warning.PlayReverse();
			isWarn = false;
		}

		public void OnClickDialogOk()
		{
			msgDialog.gameObject.SetActive( false );
		}

		public void OnClickDialogOkToEntry()
		{
			MonoSingleton<SceneManager>.instance.ChangeScene( SceneId.GuildEntry );
		}
		
		// 閉じる
		public void OnClickCancel()
		{
			gameObject.SetActive( false );
		}
	}
}
