/*
 * Shows guild tournament ranking rewards in a scrolling list and lets the player claim them. Init
 * turns a server array into ranker row Data sorted by sort, and it must run first because Show
 * returns early until it has. Show resets the scroll content, sets its index range to the reward
 * count and creates up to six row objects. The scroll content is given OnInitializeItem to bind
 * rows by real index, and item taps are sent to the item detail popup. The receive button posts to
 * the tournament reward endpoint and shows the returned messages text in the nested popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class GuildTournamentRewardsPopup : MonoBehaviour
{
	[SerializeField]
	private UIScrollView view;
	[SerializeField]
	private UIScrollContent viewContent;
	[SerializeField]
	private UIScrollBar scrollBar;
	[SerializeField]
	private GameObject rewardPrefab;

	[SerializeField]
	private QuestResultItemPopup itemDetailPopup;

	[SerializeField]
	private GameObject rewardButton;
	[SerializeField]
	private GameObject closeButton;

	private BonusData.Loaders loaders;
	private bool initialized = false;

	/// <summary>
	///  ランキング報酬受取完了メッセージ表示
	/// </summary>
	[Serializable]
	class ReceievedPopup
	{
		[SerializeField]
		private GameObject popupBase;
		[SerializeField]
		private UILabel resultLabel;

		public void Show(string message)
		{
			popupBase.SetActive(true);
			resultLabel.text = message;
		}

		public void Hide()
		{
			popupBase.SetActive(false);
		}
	}
	[SerializeField]
	private ReceievedPopup recievedPopup;

	List<GuildTournamentRankerPrefab.Data> rewards = new List<GuildTournamentRankerPrefab.Data>();

	public bool isInitialized 
	{ 
		get
		{
			return initialized;
		}
	}
	public void Init(BonusData.Loaders loaders, object data)
	{
		this.loaders = loaders;

		rewards = (data as object[]).Select(d => new GuildTournamentRankerPrefab.Data(loaders, d as IDictionary<string, object>)).ToList();
		// LINQ OrderBy is stable, so rows with equal sort values keep the server's order.
		rewards = rewards.OrderBy(r => r.sort).ToList();

		view.restrictWithinPanel = true;
		view.disableDragIfFits = true;

		initialized = true;
	}
	public void Show(bool history = false)
	{
		if(!initialized) return;

		recievedPopup.Hide();

		gameObject.SetActive(true);

		// History mode hides the claim button and shows the close button; normal mode does the
		// reverse.
		rewardButton.gameObject.SetActive(!history);
		closeButton.gameObject.SetActive(history);

		viewContent.ResetAll();
		viewContent.onInitializeItem = OnInitializeItem;
		viewContent.minIndex = 0;
		viewContent.maxIndex = rewards.Count - 1;
		// At most six row objects are created: with 3 rewards only 3 are made, and with 20 rewards
		// six are made while maxIndex is 19.
		int min = Math.Min(rewards.Count, 6);
		for(int i = 0 ; i < min ; i ++ )
		{
			var obj = NGUITools.AddChild(view.gameObject, rewardPrefab);
			// The wrapIdx value of 0 has no effect because OnInitializeItem uses only realIdx.
			OnInitializeItem(obj, 0, i);
		}

		viewContent.SortBasedOnScrollMovement();
		view.ResetPosition();
	}

	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		var rankerPrefab = obj.GetComponent<GuildTournamentRankerPrefab>();
		rankerPrefab.Init(loaders, rewards[realIdx]);
		rankerPrefab.onClickRewardItemIcon = (mid) => 
		{
			itemDetailPopup.Show(loaders.loader, mid);
		};
	}

	public void OnClickReceiveButton()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/tournamentreward/";
		service.onRecieveResponse += (response) => 
		{
			var message = string.Empty;

			var param = service.responseObject.param;
			object obj;

			// A response without a messages key shows an empty message.
			if(param.TryGetValue("messages", out obj)) message = obj.ToString();

			recievedPopup.Show(message);
		};
		service.isLoading = false;
		ProtocolManager.Request(service);
	}

	public void OnClose()
	{
		recievedPopup.Hide();

		gameObject.SetActive(false);
	}
}
