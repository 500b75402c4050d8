/**
 *	@file	MultiBattlePopupConfirm.cs
 *	@brief	マルチバトル　トレイン確認ポップアップ
 *	@date	2016/02/26
 */
using System.Collections.Generic;

using UnityEngine;

#if true
namespace MultiBattle
{
	public class MultiBattlePopupConfirm : MultiBattlePopupBase
	{
		public class Param {
			public TicketData	ticketData;
			public int totalTicket;
			public int	useTicket;
			public float dispTime;

			public Param(TicketData data,int total,int use,float time = 1.0f) {
				ticketData	= data;
				totalTicket	= total;
				useTicket	= use;
				if(time < 1.0f) {
					time	= 1.0f;
				}
				dispTime	= time;
			}
		}

		[SerializeField] UILabel	msgLabel;
		[SerializeField] UILabel	fromLabel;
		[SerializeField] UILabel	toLabel;
		[SerializeField] UILabel	ticketName;

		Param	bootParam;

		[SerializeField] List<UITexture> bigIcons		= new List<UITexture>();
		[SerializeField] List<UITexture> smallIcons		= new List<UITexture>();

		public override void Show(object param,UIPopup.Callback callback) {
			onClose			= callback;

			bootParam	= param as Param;

			if(bootParam == null) {
				Close(string.Empty);
				return;
			}

			gameObject.SetActive(true);

			if(bootParam.ticketData != null) {
				ticketName.text		= bootParam.ticketData.master.name;
				foreach(UITexture texture in bigIcons) {
					texture.mainTexture		= bootParam.ticketData.bigIcon;
				}
				foreach(UITexture texture in smallIcons) {
					texture.mainTexture		= bootParam.ticketData.smallIcon;
				}
			} else {
				ticketName.text		= Localization.Get("CMN_KIZUNA_TICKET");
			}


			int total	= bootParam.totalTicket;
			int next	= bootParam.totalTicket - bootParam.useTicket;

			fromLabel.text		= total.ToString();
			toLabel.text		= next.ToString();

			msgLabel.text	= string.Format(Localization.Get("MULTI_BTL_CONFIRM_MSGFORMAT"), ticketName.text, bootParam.useTicket.ToString());

			Show(onClose);

			Invoke("OnDispFinished",bootParam.dispTime);

		}
		/*
		 * @brief	表示時間が過ぎたので終わり
		 */
		private void OnDispFinished() {
			Close(string.Empty);
		}


	}
}
#endif
