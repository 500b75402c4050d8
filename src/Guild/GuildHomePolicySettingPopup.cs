/*
 * Edits the guild's four policy settings through four scrollable popup lists. Awake fills each
 * list with the static display texts and preselects the first entry. Show then selects the texts
 * that match the guild's current policy. OnClickModifyPolicy maps the chosen texts back to values
 * and posts them, and OnReceiveModifyPolicy stores the values the server returns and reports the
 * result in the shared message dialog. Show must run before OnClickModifyPolicy, which reads
 * homeData.policy.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtocolService;
using Guild;

namespace Guild 
{
	//========================================
	//		ギルド設定画面（方針）
	//========================================
	public class GuildHomePolicySettingPopup : MonoBehaviour
	{
		//----------------------------------------
		//	PROPERTY
		//----------------------------------------
		[SerializeField]
		private UIScrollablePopupList popupListPolicyParam;

		[SerializeField]
		private UIScrollablePopupList popupListPolicyBattle;

		[SerializeField]
		private UIScrollablePopupList popupListPolicyTens;

		[SerializeField]
		private UIScrollablePopupList popupListPolicyChat;

		[SerializeField]
		private GuildMessageDialog msgDialog;

		private GuildData.GuildHomeData homeData;

		/// <summary>
		/// Indexing element 0 of each list requires every static text array to hold at least one
		/// entry; an empty array makes the indexing throw.
		/// </summary>
		void Awake()
		{
			// 仲良し大歓迎
			List<string> items = new List<string>();
			foreach( var item in GuildData.GuildPolicyData.policyParamText )
			{
				items.Add( item.ToString() );
			}
			popupListPolicyParam.items = items;
			// This default is overwritten by Show with the guild's actual setting.
			popupListPolicyParam.value = items[0];

			// 一緒に戦う
			List<string> items2 = new List<string>();
			foreach( var item in GuildData.GuildPolicyData.policyBattleText )
			{
				items2.Add( item.ToString() );
			}
			popupListPolicyBattle.items = items2;
			popupListPolicyBattle.value = items2[0];
			
			// さすが十天衆
			List<string> items3 = new List<string>();
			foreach( var item in GuildData.GuildPolicyData.policyTensText )
			{
				items3.Add( item.ToString() );
			}
			popupListPolicyTens.items = items3;
			popupListPolicyTens.value = items3[0];
			
			// わいわいチャット
			List<string> items4 = new List<string>();
			foreach( var item in GuildData.GuildPolicyData.policyChatText )
			{
				items4.Add( item.ToString() );
			}
			popupListPolicyChat.items = items4;
			popupListPolicyChat.value = items4[0];
		}

		public void Show( GuildData.GuildHomeData data )
		{
			gameObject.SetActive( true );

			homeData = data;

			// The selections are set as display texts; OnClickModifyPolicy later converts whatever
			// text is selected back to a value through the matching Get...Value method.
			popupListPolicyParam.value = data.policy.GetPolicyParamText();
			popupListPolicyBattle.value = data.policy.GetPolicyBattleText();
			popupListPolicyTens.value = data.policy.GetPolicyTensText();
			popupListPolicyChat.value = data.policy.GetPolicyChatText();
		}

		public void OnClickModifyPolicy()
		{
			// All four settings are always sent together, including those the player did not
			// change.
			DefaultService request = new DefaultService();
			request.url = "guild/modifyinfo/";
			request.request.param.Add( "policyparam", homeData.policy.GetPolicyParamValue(popupListPolicyParam.value) );
			request.request.param.Add( "policybtl", homeData.policy.GetPolicyBattleValue(popupListPolicyBattle.value) );
			request.request.param.Add( "policytens", homeData.policy.GetPolicyTensValue(popupListPolicyTens.value) );
			request.request.param.Add( "policychat", homeData.policy.GetPolicyChatValue(popupListPolicyChat.value) );
			request.onRecieveResponse += OnReceiveModifyPolicy;
			request.isLoading = false;
			ProtocolManager.Request( request );
			MonoSingleton<SceneManager>.instance.ShowLoading( true , Loading.TYPE.CONNECT );
		}
		
		public void OnReceiveModifyPolicy( ProtocolService.ProtocolServiceBase service )
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
			
			var res = service.responseObject.param;
			
			// Both status and permstatus default to 0 when absent, which is the success path.
			int status = 0;
			if( res.ContainsKey( "status" ) )
			{
				status = int.Parse( res["status"].ToString() );
			}
			
			int permStatus = 0;
			if( res.ContainsKey( "permstatus" ) )
			{
				permStatus = int.Parse( res["permstatus"].ToString() );
			}
			
			// A non-zero status is the left-the-guild case; OK in the dialog then changes to the
			// guild entry scene.
			if( status != 0 )
			{
				EventDelegate ev = new EventDelegate( this, "OnClickDialogOkToEntry" );
				msgDialog.onOkBtn.Add( ev );

				msgDialog.Init( Localization.Get("GLD_INFO_UPDATE") , Localization.Get("GLD_IS_DROPPED") );		// 「ギルド情報を変更する」「ギルドを脱退しました。」
			}
			else
			{
				EventDelegate ev = new EventDelegate( this, "OnClickDialogOk" );
				msgDialog.onOkBtn.Add( ev );

				int prmValue = 0;
				int btlValue = 0;
				int tensValue = 0;
				int chatValue = 0;
				// The stored policy comes from the server's reply, and a missing key sets that
				// setting to 0 rather than keeping the old value.
				if( res.ContainsKey( "policyprm" ) )
				{
					prmValue = int.Parse(res["policyprm"].ToString());
				}
				if( res.ContainsKey( "policybtl" ) )
				{
					btlValue = int.Parse(res["policybtl"].ToString());
				}
				if( res.ContainsKey( "policytens" ) )
				{
					tensValue = int.Parse(res["policytens"].ToString());
				}
				if( res.ContainsKey( "policychat" ) )
				{
					chatValue = int.Parse(res["policychat"].ToString());
				}
				switch( permStatus )
				{
				case 0:		// 変更OK
					// Only a permStatus of 0 changes homeData; every other result leaves the
					// previous policy in place.
					homeData.SetPolicyData( prmValue, btlValue, tensValue, chatValue );
					msgDialog.Init( Localization.Get("GLD_INFO_UPDATE") , Localization.Get("GLD_UPDATED") );		// 「ギルド情報を変更する」「更新しました。」
					break;
				case 1:		// 権限なし
					msgDialog.Init( Localization.Get("GLD_INFO_UPDATE") , Localization.Get("GLD_UNAUTHORIZED") );		// 「ギルド情報を変更する」「権限がありません。」
					break;
				default:
					msgDialog.Init( Localization.Get("GLD_INFO_UPDATE") , Localization.Get("GLD_ERROR") );		// 「ギルド情報を変更する」「不明なエラーが発生しました。」
					break;
				}
			}
			// Every response path ends here, closing this popup and leaving the dialog to the
			// player; the dialog's OK handler was attached above.
			msgDialog.gameObject.SetActive( true );
			gameObject.SetActive( false );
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
