/**
 *	@file	MultiBattlePanel.cs
 *	@brief	マルチバトル　パネル
 *	@date	2016/02/26
 */
using System.Collections.Generic;

using UnityEngine;
using MultiBattle;

#if true

namespace MultiBattle
{
	/*
	 * @class	MultiBattlePanel
	 * @note	マルチバトル管理
	 * @date	2016/02/26
	 */
	public class MultiBattlePanel : MonoBehaviour
	{
		public enum CONTENT
		{
			HOME = 0,
			ROOMSELECT,
			ROOMFIND,
			MODESELECT,
			AREASELECT,
			TYPESELECT,
			ROOMCREATE,
			BATTLEREADY,
			BATTLEWAIT,
			BATTLEPLAY,
			BATTLERESULT,
			STORY,
		}

		public static Dictionary<CONTENT,int> petterns =
			new Dictionary<MultiBattlePanel.CONTENT, int>()
		{
			{CONTENT.HOME,			1},
			{CONTENT.ROOMSELECT,	2},
			{CONTENT.MODESELECT,	3},
			{CONTENT.AREASELECT,	4},
			{CONTENT.TYPESELECT,	5},
			{CONTENT.ROOMCREATE,	6},
		};

		public delegate void Callbak(MultiBattlePanel panel);

		[SerializeField] public CONTENT content;
		[SerializeField] public bool isUseChara;
		[SerializeField] public bool isUseQuote;
		[SerializeField] public bool isUseTicket;

        [SerializeField] public bool isUseBG = true;
        [SerializeField] public bool isUseFrame = true;

		[SerializeField] protected UIAnimation anim;

		protected MultiBattle parent;

		protected object fparam;

		protected Callbak onOpen;
		protected Callbak onClose;
		protected MultiBattlePanel from;

		public MultiBattlePanel() {
		}

		public virtual bool IsReady() {
			return true;
		}

		public virtual void OnActive() {
		}

		public virtual void OnInActive() {
		}

		public virtual void		OnBattleData() {
		}

		public virtual bool IsFooter() {
			return true;
		}

		public void Init(MultiBattle panel) {
			gameObject.SetActive(false);
			parent = panel;
		}

		public void Show(MultiBattlePanel from, Callbak callback, object param) {
			fparam		= param;
			this.from	= from;
			onOpen 	= callback;

            if (IsReady() == true) {
				OnShowReady();
			}
		}

		public int GetPatternID() {
			int value = 0;
			if(petterns.TryGetValue(content, out value) == true){
				return value;
			}
			return 0;
		}

		// プロパティ-------------------------------------------
		public ROOMTYPE roomType {
			get { return parent.roomType; }
			set { parent.roomType = value; }
		}

		public BATTLEMODE battleMode {
			get { return parent.battleMode; }
			set { parent.battleMode = value; }
		}

		public OWNERSHIP roomOwner{
			get { return parent.roomOwner; }
			set { parent.roomOwner = value; }
		}

		public MultiBattleData battleData {
			get { return parent.battleData; }
			set { parent.battleData = value; }
		}

		public RoomListData roomData {
			get { return parent.roomData; }
			set { parent.roomData = value; }
		}

		public AreaData areaData {
			get { return parent.areaData; }
			set { parent.areaData = value; }
		}

		public RoomStatus roomStatus {
			get { return parent.roomStatus; }
			set { parent.roomStatus = value; }
		}

		public MultiResultData resultData {
			get { return parent.resultData; }
			set { parent.resultData = value; }
		}

		public TicketIconAsset ticketAsset {
			get { return parent.ticketAsset; }
			set { parent.ticketAsset = value; }
		}

		public void StartCheck(){
			parent.StartCheck ();
		}

		public void StopCheck(){
			parent.StopCheck ();
		}

		public LevelData battleLevel{
			get{ return parent.battleLevel;}
			set{ parent.battleLevel = value;}
		}

		public string roomName{
			get{ return parent.roomName;}
			set{ parent.roomName = value;}
		}

		internal MultiBattleChatStamp chatUI {
			get { return parent.chat; }
		}

		internal void SetChatUIActive(bool value) {
			if(chatUI != null){
				chatUI.SetFooterActive (value);
			}
		}

		internal void DestroyChatUI() {
			parent.DestroyChatUI ();
		}

		//-------------------------------------------

		// コンテンツ表示する
		public void SetContent(MultiBattlePanel cont,object param = null) {
			parent.SetContent (this, cont, param);
		}

		// コンテンツ表示する
		public void SetContent(CONTENT cont,object param = null) {
			parent.SetContent (this, cont, param);
		}

		// 表示する
		public void OnShowReady()
		{
			//fromが指定されていて、thisでは無い時
			if(from	!= null && from != this)
			{
				from.Hide(OnHide);
			}
			else
			{
				OnHide(null);
			}
		}

		// 表示時処理
		private void OnHide(MultiBattlePanel from) {
			if(from	!= null && from != this)
			{
				from.gameObject.SetActive(false);
			}
			if(gameObject.activeSelf == false) {
				gameObject.SetActive(true);
				if(chatUI != null){
					chatUI.ChangeViewerMode(content);
				}
				anim.forward= true;

				OnActive();

				OnFinished();
			} else {
				OnActive();


				if(onOpen != null) {
					onOpen(this);
				}
			}
		}

		// 表示しない
		private void Hide(Callbak callback) {
			if(gameObject.activeSelf == true) {
				onClose		= callback;
				anim.forward = false;

				OnFinished();
			}
		}

		// コールバック
		private void OnFinished() {
			if(anim.forward == true) {
				if(onOpen != null) {
					onOpen(this);
				}
			} else {
				if(onClose != null) {
					onClose(this);
				}
				OnInActive();
			}
		}

		public virtual void OnLoadAsset() {
			OnShowReady ();
		}

		protected void StartMultiBattle(MultiBattlePanel curr) {
			parent.StartMultiBattle (curr);
		}

		protected void ExecuteBattle(BattleData.BattleDirection direct) {
			parent.PlayBattle (direct, OnBattleFinished);
		}

		public virtual void OnBattleFinished() {
			SceneManager sm = MonoSingleton<SceneManager>.instance;
			sm.ShowHeader(false);
			sm.ShowFooter(false);
		}

		//---------------------------------------------------------------------------
		// ホームに戻る
		public void OnPressHome() {
			SetContent(CONTENT.HOME);
		}

		// ヘルプ
		public void OnPressHelp() {
		}


	}
}


#endif
