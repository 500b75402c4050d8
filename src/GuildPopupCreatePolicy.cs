/*
 * Collects the four guild policy choices used when creating a guild. Awake fills four scrollable
 * popup lists from the GuildData.GuildPolicyData text arrays and preselects the first entry of
 * each. Show records the GuildEntry that opened the popup, and the getters return each choice
 * either as its text or as its position in its list. Both buttons hide the popup and call back
 * into that GuildEntry, so Show must run before either button is used.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildPopupCreatePolicy : GuildPopup
{
	[SerializeField] UIScrollablePopupList popupListPolicyParam;
	[SerializeField] UIScrollablePopupList popupListPolicyBattle;
	[SerializeField] UIScrollablePopupList popupListPolicyTens;
	[SerializeField] UIScrollablePopupList popupListPolicyChat;
	/// <summary>
	/// Set by Show and used by both button handlers; clicking a button before Show leaves this
	/// null.
	/// </summary>
	private GuildEntry parent;

	public TweenPosition TweenPosition
	{
		get { return gameObject.GetComponent<TweenPosition>();}
	}

	// Use this for initialization
	void Awake()
	{
		// 参加ポリシーリスト作成
		List<string> list1 = new List<string>();
		// Each text array must hold at least one entry, because the first copied item becomes the
		// default selection right after the loop.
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

	/// <summary>
	/// Hides this popup, then tells the GuildEntry passed to Show that creation was confirmed. The
	/// getters only read the list fields, so they still return the selections afterwards.
	/// </summary>
	public void OnClickPopupCreateConfirm()
	{
		gameObject.SetActive( false );
		parent.OnReceivePopupCreateConfirm();
		return;
	}

	/// <summary>
	/// Returns the zero-based position of the selected text by counting items until a match. With
	/// items A, B, C and B selected, the loop counts A and then stops at B, giving 1. A null or
	/// empty selection gives 0, and a text that matches no item gives the item count.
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

	public string GetPolicyParamStr()
	{
		return popupListPolicyParam.value;
	}

	/// <summary>
	/// Uses the same counting lookup as GetPolicyParamValue on the battle list. The tension and
	/// chat getters below repeat it on their own lists.
	/// </summary>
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

	public string GetPolicyBattleStr()
	{
		return popupListPolicyBattle.value;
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

	public string GetPolicyTensionStr()
	{
		return popupListPolicyTens.value;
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

	public string GetPolicyChatStr()
	{
		return popupListPolicyChat.value;
	}

	/// <summary>
	/// Closes through the parent without sending the confirmation callback.
	/// </summary>
	public void OnClickCancel()
	{
		gameObject.SetActive( false );
		parent.ClosePopup();
		return;
	}
}
