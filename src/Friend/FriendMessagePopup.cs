/*
 * Popup that activates itself and then shows the given text.
 */
using UnityEngine;

namespace Friend
{
	public class FriendMessagePopup : FriendPopup
	{
		public UILabel message;
		
		public void Show(string msg)
		{
			base.Show();
			message.text = msg;
		}
	}
}
