/*
 * Edits the guild's notice message. OnClickRenewNotice rejects NG words locally and otherwise
 * posts the input text to the server. OnReceiveRenewNotice applies the returned message and update
 * time to the home data and reports the result in the shared message dialog. Show must be called
 * first so that homeData is set.
 */
using UnityEngine;
using ProtocolService;

namespace Guild 
{
	//========================================
	//		ギルド設定画面（お知らせ）
	//========================================
	public class GuildHomeNoticeSettingPopup : MonoBehaviour
	{
		//----------------------------------------
		//	PROPERTY
		//----------------------------------------
		[SerializeField]
		private UIInputEx input;

		[SerializeField]
		private GuildMessageDialog msgDialog;


		private GuildData.GuildHomeData homeData;

		/// <summary>
		/// Decides whether OnClickDialogOk reopens this popup after the dialog closes;
		/// OnReceiveRenewNotice clears it on every response.
		/// </summary>
		private bool activeFlag = false;

		public void Show( GuildData.GuildHomeData data )
		{
			gameObject.SetActive( true );

			homeData = data;
		}

		//-----------------------------------------
		//	PUBLIC
		//-----------------------------------------
		public void OnClickRenewNotice()
		{
			// An empty message is not rejected here and is sent as it is.
			if (MonoSingleton<DataManager>.instance.FindNGWord(input.value))
			{
				Alert.cautionDesc = Localization.Get("CMN_CANT_SAY_NG_WORD");
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
				return;
			}

			DefaultService request = new DefaultService();
			request.url = "guild/modifymsg/";
			request.request.param.Add( "msg", input.value );
			request.onRecieveResponse += OnReceiveRenewNotice;
			request.isLoading = false;
			ProtocolManager.Request( request );
			MonoSingleton<SceneManager>.instance.ShowLoading( true , Loading.TYPE.CONNECT );
		}

		public void OnReceiveRenewNotice( ProtocolService.ProtocolServiceBase service )
		{
			MonoSingleton<SceneManager>.instance.HideLoading();

			var res = service.responseObject.param;
			activeFlag = false;

			int status = 0;
			if( res.ContainsKey( "status" ) )
			{
				status = int.Parse( res["status"].ToString() );
			}

			int permStatus = 0;
			if( res.ContainsKey("permstatus") )
			{
				permStatus = int.Parse( res["permstatus"].ToString() );
			}
			
			// A non-zero status is the case where the player has left the guild; OK in the dialog
			// then moves to the guild entry scene.
			if( status != 0 )
			{
				EventDelegate ev = new EventDelegate( this, "OnClickDialogOkToEntry" );
				msgDialog.onOkBtn.Add( ev );
				msgDialog.Init( Localization.Get("GLD_COMMU_BOARD_UPDATE") , Localization.Get("GLD_IS_DROPPED") );
			}
			else
			{
				EventDelegate ev = new EventDelegate( this, "OnClickDialogOk" );
				msgDialog.onOkBtn.Add( ev );

				string msg = string.Empty;
				if( res.ContainsKey( "msg" ) )
				{
					msg = res["msg"].ToString();
				}
				// The time defaults to 0 when updated is absent; long.Parse throws on a
				// non-numeric value.
				long updateTime = 0;
				if( res.ContainsKey( "updated" ) )
				{
					updateTime = long.Parse( res["updated"].ToString() );
				}

				switch( permStatus )
				{
				case 0:		// 変更OK
					homeData.SetGuildMessage( msg, updateTime );
					msgDialog.Init( Localization.Get("GLD_COMMU_BOARD_UPDATE") , Localization.Get("GLD_UPDATED") );		// 「コミュニケーションボード編集」「保存しました。」
					break;
				case 1:		// 権限なし
					msgDialog.Init( Localization.Get("GLD_COMMU_BOARD_UPDATE") , Localization.Get("GLD_UNAUTHORIZED") );		// 「コミュニケーションボード編集」「権限がありません。」
					break;
				case 2:		// NGワード
					// The server-side NG-word result reuses the local alert and returns early. The
					// result dialog is therefore not shown, and this popup stays open so the text
					// can be edited.
					Alert.cautionDesc = Localization.Get("CMN_CANT_SAY_NG_WORD");
					MonoSingleton<SceneManager>.instance.AddScene( SceneId.Alert );
					return;
				}
			}
			msgDialog.gameObject.SetActive( true );
			gameObject.SetActive( false );
		}

		public void OnClickDialogOk()
		{
			msgDialog.gameObject.SetActive( false );

			// With activeFlag false, as it is after every response, only the dialog closes.
			if( activeFlag )
			{
				gameObject.SetActive( true );
			}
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
