/**
 *	@file	MultiBattlePopupAlert.cs
 *	@brief	マルチバトル　アラートポップアップ
 *	@date	2016/02/26
 */

using UnityEngine;

#if true
namespace MultiBattle
{
	public class MultiBattlePopupAlert : MultiBattlePopupBase
	{
		public class Param {
			public string msg;

			public Param(string msg) {
				this.msg	= msg;
			}
		}

		[SerializeField] UILabel	msgLabel;

		public override void Show(object param,UIPopup.Callback callback) {
			onClose			= callback;

			Param target	= param as Param;

			if(target == null) {
				Close(string.Empty);
				return;
			}

			gameObject.SetActive(true);

			msgLabel.text	= target.msg;

			Show(onClose);

		}
	}
}
#endif
