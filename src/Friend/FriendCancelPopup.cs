/*
 * Confirms withdrawing a sent friend request. Show fills the prompt with the target user's name,
 * and OnYes posts that user's uid to friend/appreqremove/; when the reply arrives it runs onCancel
 * and hides itself.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Friend
{
	public class FriendCancelPopup : FriendPopup
	{
		public OnCancel onCancel = null;
		public FriendData.FriendUser user = null;

		[SerializeField]
		private UILabel	descLabel	= null;

		public delegate void OnCancel();

		public override void Show()
		{
			// user must be assigned before Show; FriendAppView sets it just before calling.
			descLabel.text = user.name + Localization.Get("FRND_APPLY_CANCEL");
			base.Show();
		}

		public void OnYes()
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "friend/appreqremove/";
			service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response) =>
			{
				Dictionary<string, object> dic = response.responseObject.param;
				object tempObj;
				if (dic.TryGetValue("status", out tempObj))
				{
					status = int.Parse(tempObj.ToString());
				}
				
				if (onCancel != null)
				{
					onCancel();
				}
				this.Hide();
			};
			service.request.param.Add("friendid", user.uid);
			ProtocolManager.Request(service);
		}
	}
}
