/*
 * Confirmation popup for removing a friend: user must be set before Show, and OnYes sends the
 * removal and, once a response arrives, invokes onRemove and hides.
 */
using UnityEngine;
using ProtocolService;

namespace Friend
{
	public class FriendRemovePopup : FriendPopup 
	{
		public delegate void OnRemove();
		public FriendRemovePopup.OnRemove onRemove;
		
		public FriendData.FriendUser user;
		
		[SerializeField]
		private UILabel descLabel;
		
		public override void Show()
		{
			descLabel.text = user.name + Localization.Get("FRND_CANCEL");
			base.Show();
		}
		
		public void OnYes()
		{
			var service = new DefaultService();
			service.url = "friend/remove/";
			service.request.param.Add("friendid", user.uid);
			service.onRecieveResponse += response =>
			{
				if(onRemove != null)
				{
					onRemove();
				}
				Hide();
			};
			ProtocolManager.Request(service);
		}
	}
}
