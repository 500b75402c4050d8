/*
 * Tournament entry confirmation popup. Show replaces the message only for non-empty text, and Yes
 * closes it with "yes".
 */
using UnityEngine;

namespace Tournament
{
	public class EntyConfirm : TournamentPopup
	{
		[SerializeField]
		private UILabel message;

		public override void Show(TournamentData data, UIPopup.Callback callback) {

			if (!string.IsNullOrEmpty (data.confirmMessage)) {
				this.message.text = data.confirmMessage;
			}

			base.Show(data, callback);
		}

		public void OnPressYes ()
		{
			Close("yes");
		}				
	}
}
