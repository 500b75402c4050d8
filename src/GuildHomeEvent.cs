/*
 * Lists current guild events in a scroll view and controls the guild mission button. Show resets
 * the list and requests guild/event/. OnReceiveResponse builds GuildEventItem.Data entries,
 * creates up to six row objects, then calls the callback given to Show with OPEN. Tapping a row
 * opens the banner link, the guild-internal ranking or the event's own scene. OnClickReturn
 * reports RETURN through the same callback, so Show must have run first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GuildHomeEvent : MonoBehaviour {

	public enum EVENT
	{
		OPEN   = 1,
		RETURN = 2,
	}

	/// <summary>
	/// Both OPEN and RETURN go through the single callback supplied to Show.
	/// </summary>
	public delegate void OnEventCallback(EVENT ev);

	[SerializeField]
	private GuildHome   guildHome;
	[SerializeField]
	private ImageLoader imageLoader;
	[SerializeField]
	private UIScrollView	scrollView;
	[SerializeField]
	private UIScrollBar		scrollBar;
	[SerializeField]
	private GameObject		itemObject;
	[SerializeField]
	private Commons.LongTap missionBtn;
	private OnEventCallback onEvent;

	private List<GuildEventItem.Data> events = new List<GuildEventItem.Data>();

	public void Show(OnEventCallback callback)
	{
		scrollView.enabled = true;
		scrollBar.gameObject.SetActive(true);

		onEvent = callback;

		// Scroll初期化
		UIScrollContent scroll = scrollView.GetComponent<UIScrollContent>();
		scroll.ClearAll();

		// Cleared before the request so a response never adds to a previous list.
		events.Clear();

		ProtocolService.DefaultService request = new ProtocolService.DefaultService();
		request.url = "guild/event/";
		request.onRecieveResponse += OnReceiveResponse;
		request.isLoading = false;
		ProtocolManager.Request(request);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);

	}

	private void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		// ギルドイベント情報の展開
		var param = service.responseObject.param;
		object value;

		// 発生中のイベント
		GuildEventItem.Data lastData = null;
		if (param.TryGetValue("events", out value))
		{
			object[] eventsArray = value as object[];
			foreach (object eventData in eventsArray)
			{
				GuildEventItem.Data data = new GuildEventItem.Data(eventData as IDictionary<string, object>);
				this.events.Add(data);
				// Only the final event in the array gets hideBorder, so the bottom row is drawn
				// without its border.
				lastData = data;
			}
		}

		if (lastData != null)
		{
			lastData.hideBorder = true;
		}

		// クエストのタップ状態
		if (param.TryGetValue("mission", out value))
		{
			// 0 hides the mission button, 1 shows it enabled, and any other value shows it
			// disabled.
			int questMissionStatus = int.Parse(value.ToString());
			if (questMissionStatus == 0)
			{
				missionBtn.gameObject.SetActive(false);
			}
			else
			{
				missionBtn.gameObject.SetActive(true);
				missionBtn.isEnabled = (questMissionStatus == 1);
			}
		}

		this.gameObject.SetActive(true);

		UIScrollContent scroll = scrollView.GetComponent<UIScrollContent>();
		scroll.ClearAll();
		scroll.minIndex = 0;
		// With no events, maxIndex is -1 and no rows are created.
		scroll.maxIndex = events.Count - 1;
		scroll.onInitializeItem = OnInitializeItem;
		// At most six row objects are created; later indexes reuse them through OnInitializeItem
		// as the view scrolls.
		int size = Mathf.Min(6, events.Count);
		for (int i = 0; i < size; ++i)
		{
			GameObject item = NGUITools.AddChild(scrollView.gameObject, itemObject);
			OnInitializeItem(item, 0, i);
		}
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

		scroll.SortBasedOnScrollMovement();
		scrollView.ResetPosition();

		// With one event the bar is set to 0.7. With zero or two events, scrolling and the bar are
		// turned off. Three or more keep both.
		if (events.Count == 1)
		{
			scrollBar.value = 0.7f;
		}
		else if (events.Count <= 2)
		{
			scrollView.enabled = false;
			scrollBar.gameObject.SetActive(false);
		}

		// Called only after loading is hidden and the list is laid out.
		onEvent(EVENT.OPEN);
	}

	public void Hide()
	{
		this.gameObject.SetActive(false);
	}

	public void OnClickReturn()
	{
		onEvent(EVENT.RETURN);
	}

	/// <summary>
	/// ミッションボタンを押したときの挙動
	/// </summary>
	public void OnClickGuildMission()
	{
		var param = new Mission.BootParam(MissionData.Category.GUILD);
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Mission, param);
	}

	private void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
	{
		GuildEventItem item = obj.GetComponent<GuildEventItem>();
		if (item != null)
		{
			// realIndex indexes events directly, and the tap handlers are reassigned every time a
			// row is reused.
			item.Init(imageLoader, events[realIndex]);
			item.onTapBanner  = OnTapBanner;
			item.onTapRanking = OnTapRanking;
			item.onTapEvent   = OnTapEvent;
		}
	}

	private void OnTapBanner(GuildEventItem.Data data)
	{
		AnnounceWebView.BootParam pBootParam = new AnnounceWebView.BootParam();
		pBootParam.url = data.imgTapUrl;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.AnnounceWebView, pBootParam);
	}

	private void OnTapRanking(GuildEventItem.Data data)
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, Ranking.CommonRanking.CreateGuildInsideRankingParam(data.eventId));
	}

	private void OnTapEvent(GuildEventItem.Data data)
	{
		data.ChangeEventScene();
	}
}
