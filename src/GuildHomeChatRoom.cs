/*
 * Shows a guild chat room as a scroll list of messages plus a panel of preset phrase buttons.
 * Awake connects the UIScrollVariableContent callbacks, and Show sets up the buttons, caches the
 * player uid, then refreshes the list through UpdateMessages. The container asks OnItemSize,
 * OnRealItemPos and OnRealIndex for each message's height and position, and these fall back to a
 * fixed 216-unit step when no messages are loaded. It fills visible rows through OnInitializeItem.
 * Choosing a phrase raises onSendPatternText while the input briefly holds that phrase.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class GuildHomeChatRoom : MonoBehaviour {

	/* ■変数宣言 ------------------------------------------------------------------------------------ */
	public delegate void		OnSendPatternText();
	public 	OnSendPatternText	onSendPatternText;			// パターン文入力時呼出し
	[SerializeField]
	private 	List<GuildHomePatternStrBtn>
								btns                 = new List<GuildHomePatternStrBtn>();      // サンプル文ボタン群
	[SerializeField]
	private		GameObject 		selectPatternStrPopup;          //サンプル文ボタン表示モーダルポップアップ
	//コンテナ
	public		UIScrollVariableContent	container;
	public		List<MessageRoomData.MessageData> messages = new List<MessageRoomData.MessageData>();
	public		UIScrollView				scrollView;			// メッセージをスクロールするUIScrollView
	public		UIScrollBar					scrollBar;			// スクロールバー
	public		BoxCollider					scrollBarCollider;	// スクロールバーのコリジョン
	public		UIInputEx					input;				// メッセージを入力するUIInput
	[SerializeField]
	private		GameObject					SendButton;			// 送信ボタン
	//画像読み込み
	public		BonusData.Loaders			loaders;
	//ギルドデータ
	public GuildData.GuildHomeData	homeData;
	///ユーザーデータ
	private		string uid;


	/* ■メソッド テンプレ ------------------------------------------------------------------------------------ */
	public void Awake () 
	{
		this.container.onInitializeItem		= this.OnInitializeItem;		// 初期化
		this.container.onItemSize			= this.OnItemSize;              // メッセージのサイズ取得
		this.container.onRealIndex			= this.OnRealIndex;             // メッセージの現在の位置を取得
		this.container.onRealItemPos		= this.OnRealItemPos;           // メッセージの位置を取得

		// メッセージの入力監視
		this.input.onChange.Add(new EventDelegate(this, "UpdateSendButtonEnabled"));
	}

	/*
	更新処理
	 */
	public void Show() 
	{
		//サンプル文ボタン初期化
		int index = 0;
		foreach (var btn in this.btns) {

			// Buttons receive 0, 1, 2 and so on in list order. Only unlocked ones are given
			// OnClickSetPatternStr as their click handler here.
			btn.Init(index);

			//サンプル文が編集されていれば
			if(!btn.isLocked){
				//ボタンに処理設定
				btn.OnClickBtn = this.OnClickSetPatternStr;
			}

			index++;
		}
			
		// The uid must be cached before UpdateMessages, because OnInitializeItem compares each
		// speaker against it to mark the player's own messages.
		this.uid		= MonoSingleton<DataManager>.instance.playerData.uid;

		this.gameObject.SetActive(true);

		// メッセージ更新
		UpdateMessages();
	}

	/*
	メッセージ更新
	 */
	public void UpdateMessages() 
	{
		// スクロール減算値設定
		this.container.maxIndex = this.messages.Count;

		// スクロールビュー更新
		this.container.SortAlphabetically();

		// スクロールビューを最下部へ移動
		this.scrollView.ResetPosition();

		// スクロールバーを最下部へ移動
		this.scrollBar.value = 1f;
	}

	/*
	パターン文ボタン押下時呼出し
	*/
	public void OnClickSelectPatternStrBtn()
	{
		selectPatternStrPopup.SetActive(true);
	}

	/*
	戻るボタン押下
	*/
	public void OnCilckReturn()
	{
		selectPatternStrPopup.SetActive(false);
	}

	/*
	メッセージ作成
	*/
	public void OnClickSetPatternStr(string text)
	{
		// The user's draft is saved so a phrase can go through the same input without losing what
		// was typed.
		string oldtext	= this.input.value;

		// The callback runs while input.value holds the phrase, so a handler that reads the input
		// sees the phrase. The draft is put back only after the callback returns.
		this.input.value = text;

		// メッセージが送られる前に呼ぶ
		if (this.onSendPatternText != null) this.onSendPatternText();

		this.input.value = oldtext;
		selectPatternStrPopup.SetActive(false);
	}

	/*
	チャットを閉じる
	 */
	public void OnClickCancel() 
	{
		this.gameObject.SetActive(false);
	}

	/*
	コンテナ - 初期化
	 */
	public void OnInitializeItem(GameObject go, int wrapIndex, int realIndex) {

		// Rows at or beyond the message count are left untouched, which also covers a null or
		// empty list.
		if(this.messages != null && this.messages.Count > 0 && this.messages.Count > realIndex)
		{
			MessageItem m = go.GetComponent<MessageItem>();
			MessageRoomData.MessageData data = this.messages[realIndex];

			//メンバーの発言者リスト 所属中メンバー
			GuildData.GuildMember	gmember = null;
			// The message uid is compared by its string form, first against current members and,
			// failing that, against members who have left.
			gmember = homeData.guildMembers.FirstOrDefault(_m => _m.uid == data.uid.ToString());

			//所属メンバーならば
			if(gmember!=null){
				m.Init(
					gmember,
					gmember.name,
					this.loaders.iconAsset,
					data,
					gmember.uid == this.uid,
					gmember.IsMaster(),
					gmember.IsSubMaster()
				);
			}else{
				//脱退メンバーの発言者リスト
				GuildData.LeavedUser	lmember = null;
				// If the speaker is in neither list, lmember is null and an empty name is shown.
				// Non-members are never flagged as self, master or sub-master.
				lmember = homeData.leavedMembers.FirstOrDefault(_l => _l.uid == data.uid.ToString());

				//削除済みコメントの参照
				string	username = (lmember!=null)?lmember.name : string.Empty;
				
				m.Init(
					lmember,
					username,
					this.loaders.iconAsset,
					data,
					false,
					false,
					false
				);
			}
		}
	}

	/*
	コンテナ - メッセージのサイズ取得 - 過去ログから取得
	 */
	public int OnItemSize(int realIndex) 
	{
		// 216 is the fallback when no messages exist; otherwise each message's stored size is
		// used.
		int size = 216;

		if(this.messages != null && this.messages.Count > 0)
		{
			size = this.messages[realIndex].size;
		}
		return size;
	}

	/*
	コンテナ - メッセージの現在の位置取得 - 
	*/
	public int OnRealIndex(float pos) 
	{
		// The cast happens before the integer division, so pos -650 gives 650 / 216 = 3.
		int realIndex = (int)Mathf.Abs(pos) / 216;

		if(this.messages != null && this.messages.Count > 0)
		{
			// Near the end of the list, the fixed-step estimate is replaced by the index of the
			// last message whose pos is at or above pos. For example, with positions 0, -300 and
			// -500 and pos -350, the result is index 1.
			float end = this.messages.Last().pos - this.messages.Last().size;
			if (pos >= end) 
			{
				var anable = this.messages.Select((m,idx)=>new gd<MessageRoomData.MessageData,int>(m, idx)).LastOrDefault(m=>m.m.pos >= pos);
				//resultのindex取得
				if (anable != null) realIndex = anable.idx;
			}
		}

		return realIndex;
	}

	/*
	コンテナ - メッセージの位置取得 - 
	*/
	public float OnRealItemPos(int realIndex) 
	{
		// Out-of-range indexes and empty lists fall back to the fixed step, so realIndex 2 gives
		// -432.
		float pos = -216 * realIndex;

		if(this.messages != null && this.messages.Count > 0)
		{
			if(realIndex >= 0 && realIndex < this.messages.Count)
			{
				pos = this.messages[realIndex].pos;
			}
		}
		return pos;
	}

	/*
	メッセージ入力中なら送信ボタンを有効にする
	*/
	public void UpdateSendButtonEnabled()
	{
		// Awake registers this method by name, so renaming it breaks the toggle. The button is
		// hidden, not just disabled, while the input is null or empty.
		this.SendButton.SetActive(!string.IsNullOrEmpty(this.input.value));
	}

} // GuildHomeChatRoom
