/**
 *	@file	MultiBattlePopupBase.cs
 *	@brief	マルチバトル　ポップアップ基底
 */

using UnityEngine;

#if true
namespace MultiBattle
{
	public class MultiBattlePopupBase : UIPopup
	{
		[SerializeField] public POPUPTYPE	popupType	= POPUPTYPE.HISTORY;
		[SerializeField] public bool		useMask		= true;

		public MultiBattlePopupBase() {
		}

		public virtual void Show(object param,UIPopup.Callback callback) {
			base.Show(callback);
		}

		public virtual void OnRemovePopup() {
		}
	}
}
#endif
