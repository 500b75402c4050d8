/*
 * Popup base that stores the TournamentData before showing; the parameterless Show is an obsolete
 * compile error, so callers must pass data.
 */
using System;

namespace Tournament
{
	public class TournamentPopup : UIPopup
	{

		protected TournamentData tdata;

		[Obsolete("cannot use this function.", true)]
		public override void Show(UIPopup.Callback callback)
		{
			// ローカルデータが必ず必要なため使用不可
		}

		public void Show(TournamentData data) { Show(data, null); }

		public virtual void Show(TournamentData data, UIPopup.Callback callback)
		{
			this.tdata = data;
			base.Show(callback);
		}
	}
}
