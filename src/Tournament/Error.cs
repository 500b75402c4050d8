using System;

using UnityEngine;

using UIPopupManager = Pd.UIPopupManager;

namespace Tournament
{
	/// <summary>
	/// トーナメントエラーポップアップ
	/// </summary>
	public class Error : TournamentPopup
	{	
		[SerializeField]
		private UILabel msgLabel;

		/// <summary>
		/// The error flag turns any call to the plain signature into a compile error, so callers
		/// must pass a message.
		/// </summary>
		[Obsolete("cannot use this function.",true)]
		public override void Show(TournamentData data, UIPopup.Callback callback) { } // --> 基底クラスのメソッドのオーバーライド. Obsolete 属性の使い方.

		public virtual void Show(string msg,TournamentData data, UIPopup.Callback callback) // UIPopup.Show 相当のメソッド(カスタマイズされたもの)
		{
			// The label is set before the base Show so the popup never appears with stale text.
			msgLabel.text = msg;
			base.Show(data,callback); // 基底クラス (TournamentPopup) の Show メソッドで、ポップアップ表示
		}
	}
}
