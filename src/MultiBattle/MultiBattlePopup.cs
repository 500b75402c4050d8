/**
 *	@file	MultiBattlePopup.cs
 *	@brief	マルチバトル　ポップアップ
 *	@date	2016/02/26
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UniRx;

#if true
namespace MultiBattle
{
	public class MultiBattlePopup : MonoBehaviour
	{
		public class Param
		{
			public object		param;
			public	UIPopup.Callback	callback;
			public	POPUPTYPE	type	= POPUPTYPE.HISTORY;

			public Param(POPUPTYPE type, object param, UIPopup.Callback callback = null) {
				this.type	 = type;
				this.param	 = param;
				this.callback = callback;
			}
		}

		public static void ShowAbility(UIPopup.Callback callback)
		{
			var param = new Param(POPUPTYPE.ABILITY, new MultiBattlePopupAbility.Param(), callback);
			SceneManager.instance.AddScene(SceneId.MultiBattlePopup, param);
		}

		public static void ShowInvite(UIPopup.Callback callback)
		{
			var param = new Param(POPUPTYPE.INVITE, new MultiBattlePopupInvite.Param(), callback);
			SceneManager.instance.AddScene(SceneId.MultiBattlePopup, param);
		}

		public static void ShowHistory(UIPopup.Callback callback)
		{
			var param = new Param(POPUPTYPE.HISTORY, null, callback);
			SceneManager.instance.AddScene(SceneId.MultiBattlePopup, param);
		}

		/*
		 * @brief	フレンド選択を表示
		 */
		public static void ShowFriend(UIPopup.Callback callback)
		{
			var param = new Param(POPUPTYPE.FRIEND, new MultiBattlePopupFriend.Param(), callback);
			SceneManager.instance.AddScene(SceneId.MultiBattlePopup, param);
		}

		public static void ShowReward(int area,int level, UIPopup.Callback callback) {
			var param = new Param(POPUPTYPE.REWARD, new MultiBattlePopupReward.Param(area,level), callback);
			SceneManager.instance.AddScene(SceneId.MultiBattlePopup, param);
		}

		public static void ShowTicket(TicketData data,int total,int use, UIPopup.Callback callback) {
			var param = new Param(POPUPTYPE.TICKET, new MultiBattlePopupTicket.Param(data,total,use), callback);
			SceneManager.instance.AddScene(SceneId.MultiBattlePopup, param);
		}

		public static void ShowParty(UIPopup.Callback callback) {
			var param = new Param(POPUPTYPE.PARTY, null,callback);
			SceneManager.instance.AddScene(SceneId.MultiBattlePopup, param);
		}

		public static void ShowConfirm(TicketData data, int total, int use, float time, UIPopup.Callback callback) {
			var param = new Param(POPUPTYPE.CONFIRM, new MultiBattlePopupConfirm.Param(data,total,use,time), callback);
			SceneManager.instance.AddScene(SceneId.MultiBattlePopup, param);
		}

		public static void ShowInfo(long roomid, int index, UIPopup.Callback callback = null) {
			var param = new Param(POPUPTYPE.INFO, new MultiBattlePopupInfo.Param(roomid, index), callback);
			SceneManager.instance.AddScene(SceneId.MultiBattlePopup, param);
		}

		public static void ShowAlert(string msg,UIPopup.Callback callback = null) {
			var param = new Param(POPUPTYPE.ALERT, new MultiBattlePopupAlert.Param(msg), callback);
			SceneManager.instance.AddScene(SceneId.MultiBattlePopup, param);
		}

		public static void RemovePopup() {
			try {
				if(popup != null) {
					popup.OnRemovePopup();
				}
			}
			catch(Exception) {
			}
			popup = null;
			SceneManager.instance.RemoveScene(SceneId.MultiBattlePopup);
		}

		//-------------------------------------------------------------------------
		[SerializeField] public GameObject maskSprite;

		Param	bootParam;

		static MultiBattlePopupBase popup;

		[SerializeField] List<MultiBattlePopupBase> popups = new List<MultiBattlePopupBase>();

		//-------------------------------------------------------------------------------------------------
		void Awake()
		{
			foreach(var p in popups) {
				p.transform.gameObject.SetActive(false);
			}
		}

		public	void OnStartScene(object param) {
			bootParam	= param as Param;

			popup = null;
			if(bootParam != null) {
				UIPopup.Callback popupCallback = OnClosePopup;
				foreach(var p in popups) {
					if(p.popupType == bootParam.type) {
						popup = p;
						maskSprite.SetActive(popup.useMask);
						popup.Show(bootParam.param, popupCallback);
						return;
					}
				}
			}

			Observable.NextFrame().Subscribe(_ => { OnClosePopup(null); });
		}

		void OnRemoveScene() {
			popup = null;
		}

		private	void	OnClosePopup(object param) {
			SceneManager sm = MonoSingleton<SceneManager>.instance;
			sm.RemoveScene(SceneId.MultiBattlePopup);
			if(bootParam != null && bootParam.callback != null) {
				bootParam.callback(param);
			}
		}

	} // class MultiBattlePopup

} // namespace MultiBattle
#endif
