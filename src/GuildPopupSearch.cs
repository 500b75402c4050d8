/*
 * Builds a guild search from four policy lists and a typed code, sends it to the server, and opens
 * the result list. Awake fills the lists from GuildData.GuildPolicyData and preselects the first
 * entry of each. Show stores the opening GuildEntry, and OnClickPopupSearchList hides this popup
 * and sends the selected list positions. The response either opens GuildPopupSearchList with this
 * popup as its back target or, when the status is nonzero and a guild id is present, reports
 * joining a guild and marks the scene for a restart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildPopupSearch : GuildPopup
{
	[SerializeField] UIScrollablePopupList popupListPolicyParam;
	[SerializeField] UIScrollablePopupList popupListPolicyBattle;
	[SerializeField] UIScrollablePopupList popupListPolicyTens;
	[SerializeField] UIScrollablePopupList popupListPolicyChat;
	[SerializeField] UIInputEx searchId;
	[SerializeField] GuildPopupSearchList popupSearchList;
	[SerializeField] GuildMessageDialog msgDialog;

	private GuildEntry parent;

	// ギルドに加入できたら再ロードする
	private bool reloadFlag;

	public TweenPosition TweenPosition
	{
		get { return gameObject.GetComponent<TweenPosition>();}
	}

	// Use this for initialization
	void Awake()
	{
		reloadFlag = false;

		// 参加ポリシーリスト作成
		List<string> list1 = new List<string>();
		// Each text array needs at least one entry, because the first one is selected as the
		// default.
		foreach (string str in GuildData.GuildPolicyData.policyParamText)
		{
			list1.Add( str );
		}
		popupListPolicyParam.items = list1;
		popupListPolicyParam.value = list1[0];

		// バトルポリシーリスト作成
		List<string> list2 = new List<string>();
		foreach (string str in GuildData.GuildPolicyData.policyBattleText)
		{
			list2.Add( str );
		}
		popupListPolicyBattle.items = list2;
		popupListPolicyBattle.value = list2[0];

		// テンションポリシーリスト作成
		List<string> list3 = new List<string>();
		foreach (string str in GuildData.GuildPolicyData.policyTensText)
		{
			list3.Add( str );
		}
		popupListPolicyTens.items = list3;
		popupListPolicyTens.value = list3[0];

		// チャットポリシーリスト作成
		List<string> list4 = new List<string>();
		foreach (string str in GuildData.GuildPolicyData.policyChatText)
		{
			list4.Add( str );
		}
		popupListPolicyChat.items = list4;
		popupListPolicyChat.value = list4[0];
	}

	public void Show( GuildEntry parent )
	{
		this.parent = parent;
		gameObject.SetActive( true );
		return;
	}

	public void OnClickPopupSearchList()
	{
		gameObject.SetActive( false );

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/search/";
		// The policies are sent as list positions from the Get...Value methods, and gcode is the
		// raw text of the ID input.
		service.request.param.Add( "policyparam", GetPolicyParamValue() );
		service.request.param.Add( "policybtl", GetPolicyBattleValue() );
		service.request.param.Add( "policytens", GetPolicyTensionValue() );
		service.request.param.Add( "policychat", GetPolicyChatValue() );
		service.request.param.Add( "gcode", searchId.value );
		service.onRecieveResponse += OnReceivePopupSearchList;
		service.isLoading = false;

		ProtocolManager.Request( service );
		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT );
		return;
	}

	public void OnReceivePopupSearchList( ProtocolService.ProtocolServiceBase service )
	{
		MonoSingleton<SceneManager>.instance.HideLoading();

		System.Collections.Generic.IDictionary<string, object> param = service.responseObject.param;
		object temp;

		int statusValue = 0;
		if( param.TryGetValue( "status", out temp ) )
		{
			statusValue = int.Parse( temp.ToString() );
		}

		// A nonzero status with a positive gid reports the joined guild. Without a positive gid,
		// no dialog opens and this popup stays hidden.
		if( statusValue != 0 )
		{
			long gid = 0;
			string guildName = string.Empty;

			if( param.TryGetValue( "gid", out temp ) )
			{
				gid = long.Parse(temp.ToString());
			}
			if( param.TryGetValue( "gname", out temp ) )
			{
				guildName = temp.ToString();
			}

			if (gid > 0)
			{
				// Makes OK in the dialog restart the scene through GuildEntry.
				reloadFlag = true;

				EventDelegate okEvent = new EventDelegate( this, "OnClickDialogOk" );
				msgDialog.onOkBtn.Clear();
				msgDialog.onOkBtn.Add( okEvent );

				msgDialog.Init( "ギルド検索", "ギルド" + guildName + "に\n加入しました" );
				msgDialog.gameObject.SetActive( true );
			}
		}
		else
		{
			if( param.TryGetValue( "guild_list", out temp ) )
			{
				popupSearchList.gameObject.SetActive( true );
				// Passing this gameObject as the back target makes cancelling the list reopen this
				// popup. When guild_list is absent, nothing is opened.
				popupSearchList.Show(temp, parent, gameObject);
			}

		}
		return;
	}

	/// <summary>
	/// Returns the position of the selected text in its list; for example, the third item gives 2.
	/// An empty selection gives 0, and an unmatched text gives the item count. The other three
	/// getters repeat this on their own lists.
	/// </summary>
	public int GetPolicyParamValue()
	{
		int value = 0;

		string str = popupListPolicyParam.value;
		if( !string.IsNullOrEmpty( str ) )
		{
			foreach( string cmpStr in popupListPolicyParam.items )
			{
				if( str == cmpStr )
				{
					break;
				}
				value++;
			}
		}

		return value;
	}

	public int GetPolicyBattleValue()
	{
		int value = 0;

		string str = popupListPolicyBattle.value;
		if( !string.IsNullOrEmpty( str ) )
		{
			foreach( string cmpStr in popupListPolicyBattle.items )
			{
				if( str == cmpStr )
				{
					break;
				}
				value++;
			}
		}

		return value;
	}

	public int GetPolicyTensionValue()
	{
		int value = 0;

		string str = popupListPolicyTens.value;
		if( !string.IsNullOrEmpty( str ) )
		{
			foreach( string cmpStr in popupListPolicyTens.items )
			{
				if( str == cmpStr )
				{
					break;
				}
				value++;
			}
		}

		return value;
	}

	public int GetPolicyChatValue()
	{
		int value = 0;

		string str = popupListPolicyChat.value;
		if( !string.IsNullOrEmpty( str ) )
		{
			foreach( string cmpStr in popupListPolicyChat.items )
			{
				if( str == cmpStr )
				{
					break;
				}
				value++;
			}
		}

		return value;
	}

	public void OnClickCancel()
	{
		gameObject.SetActive( false );
		parent.ClosePopup();
		return;
	}

	/// <summary>
	/// Restarts the scene only after a join was reported; otherwise it just closes the dialog.
	/// </summary>
	public void OnClickDialogOk()
	{
		msgDialog.gameObject.SetActive( false );
		if (reloadFlag)
		{
			parent.OnStartScene( null );
		}
	}
}
