/*
 * Invitation scene. OnStartScene requests invitation data, fills the remaining-count label and
 * queues a bundled banner when the response has no banner URL. On loader completion it shows the
 * main panel, marks the reward boxes and sets the banner, either from the bundle or by downloading
 * the URL. The loading overlay shown at the request is hidden in that completion handler.
 * OnSendInvitation shares the server-supplied text and URL.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendInvitation : MonoBehaviour
{
	[SerializeField]
	private AssetBundleLoader loader;
	[SerializeField]
	private ImageLoader imageLoader;
	[SerializeField]
	private GameObject main;
	[SerializeField]
	private UITexture bannerTexture;
	[SerializeField]
	private UILabel remainLabel;
	[SerializeField]
	private List<RewardBox> rewardBoxes = new List<RewardBox>();
	private BonusData.Loaders loaders;
	private InvitationData invitationData;
	
	private void Awake()
	{
		main.SetActive(false);
	}
	
	public void OnStartScene()
	{
		loaders = new BonusData.Loaders(loader);
		var service = new ProtocolService.DefaultService();
		service.url = "invitation/";
		service.onRecieveResponse += response =>
		{
			invitationData = new InvitationData(loaders, response.responseObject.param);
			// format is used as a composite format string, with remain as its first argument.
			remainLabel.text = string.Format(invitationData.format, invitationData.remain);
			if(string.IsNullOrEmpty(invitationData.bannerUrl))
			{
				loader.Add("common/notice/invitation");
			}
			loader.onLoad.Add(new EventDelegate(() =>
			{
				main.SetActive(true);
				for(int i = 0; i < rewardBoxes.Count; i++)
				{
					// The last remain boxes are closed and the rest are open. With 5 boxes and
					// remain 2 the limit is 3, so boxes 1 to 3 open and 4 and 5 close; a remain at
					// or above the count closes all of them.
					rewardBoxes[i].isClose = (i + 1) > rewardBoxes.Count - invitationData.remain;
				}
				if(string.IsNullOrEmpty(invitationData.bannerUrl))
				{
					bannerTexture.mainTexture = loader.LoadObject("common/notice/invitation", "invitation.png") as Texture2D;
				}
				else{
					imageLoader.LoadTexture(bannerTexture, invitationData.bannerUrl, false);
				}
				SceneManager.instance.HideLoading();
			}));
			loader.Load();
		};
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading();
	}
	
	public void OnSendInvitation()
	{
		// invitationData is set only in the response handler, so this needs OnStartScene's request
		// to have completed.
		SocialConnector.Share(invitationData.text, invitationData.url);
	}

	public void OnClose()
	{
		SceneManager.instance.RemoveScene(SceneId.FriendInvitation);
	}
	
	private class InvitationData
	{
		public int remain = 0;
		public string url = string.Empty;
		public string text = string.Empty;
		public string format = string.Empty;
		private List<BonusData.Item> rewards = new List<BonusData.Item>();
		public string bannerUrl = string.Empty;
		
		/// <summary>
		/// Each key is optional and keeps its default when absent; remain goes through int.Parse,
		/// which throws on a non-numeric value.
		/// </summary>
		public InvitationData(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			object message;
			if(data.TryGetValue("url", out message))
			{
				url = message.ToString();
			}
			if(data.TryGetValue("text", out message))
			{
				text = message.ToString();
			}
			if(data.TryGetValue("format", out message))
			{
				format = message.ToString();
			}
			if(data.TryGetValue("remain", out message))
			{
				remain = int.Parse(message.ToString());
			}
			if(data.TryGetValue("banner", out message))
			{
				bannerUrl = message.ToString();
			}
		}
	}
	
	[System.Serializable]
	private class RewardBox
	{
		[SerializeField]
		private GameObject closeSprite;
		[SerializeField]
		private GameObject openSprite;
		
		public bool isClose
		{
			get
			{
				return closeSprite.activeSelf;
			}
			set
			{
				closeSprite.SetActive(value);
				// openSprite always shows the opposite of closeSprite's own active flag.
				openSprite.SetActive(!closeSprite.activeSelf);
			}
		}
	}
}
