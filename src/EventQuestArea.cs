/*
 * Drives the event-quest scene. OnStartScene asks the server for the area list.
 * OnReceiveEvQuestArea builds the quest data and queues the background and master bundles.
 * OnLoadAsset fills the top popup and replays any selection carried in the boot parameter. Popups
 * form a chain linked by next and prev: ChangePopup hands the incoming popup MovePopup as its
 * onFinishedInit and readies it, and MovePopup slides both popups sideways while a full-screen
 * mask blocks taps. Item counts from the server are kept in a local list so they can be read and
 * updated without another request.
 */
using Commons;
using Spine.Unity;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class EventQuestArea : MonoBehaviour
{
	[SerializeField] private GameObject main;
	[SerializeField] private AssetBundleLoader loader;
	[SerializeField] private ImageLoader imageLoader;
	[SerializeField] private UILabel topTitle;
	[SerializeField] private GameObject unlockItemGroup;
	[SerializeField] private UITexture bgTexture;
	[SerializeField] private SpineUtility spine;
	[SerializeField] private PopupEventQuestSelect questPopup;
	[SerializeField] private PopupEventQuestSupportSelect supportPopup;
	[SerializeField] private PopupEventQuestConfirm decidePartyPopup;
	[SerializeField] private EventQuestUnlockConfirmPopup unlockConfirmPopup;
	[SerializeField] private QuestRestartConfirmPopup restartPopup;
	[SerializeField] private EventQuestUnlockByItemConfirmPopup unlockConfirmByItemPopup;

	[SerializeField] private GameObject lockInfo;
	[SerializeField] private UILabel lockInfoDetail;

	public EventQuestTopPopup startPopup;
	public GameObject popupLayer;
	[SerializeField] private HelpButton helpButton;
	/// <summary>
	/// Full-screen blocker raised by ChangePopup and lowered by FinishChangePopup, so taps are
	/// ignored while popups slide.
	/// </summary>
	[SerializeField] GameObject allOverClickMask;
	/// <summary>
	/// Starts as startPopup and is replaced by MovePopup with each incoming popup.
	/// </summary>
	[System.NonSerialized] private QuestPopup currentPopup;
	[System.NonSerialized] private QuestData.Loaders loaders;
	[System.NonSerialized] private QuestData.EventQuestData evQuestData;
	[System.NonSerialized] public QuestData.EventArea currentAreaData;
	[System.NonSerialized] private QuestData.ChapterMaster master;
	/// <summary>
	/// Null until OnStartScene; isSpecialQuest reads false while it is null.
	/// </summary>
	EventQuestBootParam bootParam = null;
	/// <summary>
	/// Set from the area response and passed to restartPopup once the assets have loaded.
	/// </summary>
	bool isEnableRestart = false;

	/// <summary>
	/// One dictionary per item from the area response, each holding the keys itemMid and
	/// userItemNum.
	/// </summary>
	List<Dictionary<string, int>> userItemInfoList = new List<Dictionary<string, int>>();

	private const string bgSpineAssetName = "common_bg/spine/common";

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		// The main content stays hidden until OnLoadAsset has the background and data ready.
		main.gameObject.SetActive(false);
		loaders = new QuestData.Loaders(loader);
	}

	/// <summary>
	/// シーン開始時の追加データ
	/// </summary>
	private void OnStartScene(object param)
	{
		currentPopup = startPopup;

		allOverClickMask.SetActive(false);

		// Cleared so that a restarted scene does not keep counts from an earlier response.
		userItemInfoList.Clear();

		// A missing or wrongly typed parameter becomes a default one, so later reads of bootParam
		// need no null check.
		bootParam = param as EventQuestBootParam;
		if (bootParam == null)
		{
			bootParam = new EventQuestBootParam();
		}

		//特別任務はタイトル表示を変更
		topTitle.text = Localization.Get(isSpecialQuest ?
			"EQUEST_SELECT_S_QUEST" :
			"EQUEST_SELECT_QUEST");

		//特別任務はヘルプ表示を変更
		if (isSpecialQuest)
		{
			helpButton.SetId(HelpButton.HelpId.QUEST_EVENT_S);
		} else
		{
			helpButton.SetId(HelpButton.HelpId.QUEST_EVENT);
		}

		//特別任務は挑戦権不足による解放はなし
		unlockItemGroup.SetActive(!isSpecialQuest);

		questPopup.Init(isSpecialQuest, loader, imageLoader);

		//フッターメニュー設定
		Footer footer = MonoSingleton<SceneManager>.instance.GetFooter();
		footer.SetActiveButton(Footer.TYPE.QUEST);

		//リクエスト
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "quest/eventarea/";
		service.onRecieveResponse += OnReceiveEvQuestArea;
		// Tells the server which list to return: 1 for special quests, 0 otherwise.
		service.request.param.Add("special", (isSpecialQuest ? "1" : "0"));
		service.isLoading = false;
		ProtocolManager.Request(service);
		// The connect overlay shown here is hidden again at the end of OnLoadAsset.
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	/// <summary>
	/// レスポンス
	/// </summary>
	public void OnReceiveEvQuestArea(ProtocolService.ProtocolServiceBase service)
	{
		var res = service.responseObject.param;

		// Clears earlier requests before queuing the quest master. The background, spine and
		// party-popup assets are added after parsing, and a single Load(true) fetches them all.
		loader.Clear();
		loader.Add("data/master/quest");
		evQuestData = new QuestData.EventQuestData(loaders, imageLoader, res);

		//特別任務合戦再挑戦宣言可能かレスポンス値から判定する
		object ojtemp;
		if (res.TryGetValue("isenable_restart", out ojtemp))
		{
			// Any value other than 1 disables restart; if the key is absent, the previous value
			// stays.
			isEnableRestart = int.Parse(ojtemp.ToString()) == 1;
		}

		//支払いに必要なアイテム最新情報を保存
		if (res.TryGetValue("user_item_info_list", out ojtemp))
		{
			// A missing item_mid or user_item_num is recorded as 0. For example, an entry with
			// only item_mid 5 adds itemMid 5 with userItemNum 0.
			foreach (IDictionary<string, object> _Info in ojtemp as object[])
			{
				object obj;

				var user_item_mid = 0;
				var user_item_num = 0;
				if (_Info.TryGetValue("item_mid", out obj))
				{
					user_item_mid = int.Parse(obj.ToString());
				}
				if (_Info.TryGetValue("user_item_num", out obj))
				{
					user_item_num = int.Parse(obj.ToString());
				}

				userItemInfoList.Add(new Dictionary<string, int>() {
					{ "itemMid", user_item_mid },
					{ "userItemNum", user_item_num }
				});
			}
		}

		//ロード
		loader.Add(string.Format("quest/evbg/{0}", (isSpecialQuest ? 2 : 1)));
		loader.Add(bgSpineAssetName);
		decidePartyPopup.AddAssets(loader);
		loader.Load(true);
	}
	/// <summary>
	/// ロード完了イベント
	/// </summary>
	public void OnLoadAsset()
	{
		// SetMaster reads from the bundles queued above, so it must run after loading has
		// finished.
		evQuestData.SetMaster(loader);

		main.gameObject.SetActive(true);
		bgTexture.mainTexture = loader.LoadObject(string.Format("quest/evbg/{0}", (isSpecialQuest ? 2 : 1)), "bg") as Texture2D;

		// Skips creation when the spine already exists, for example when this runs a second time.
		if (!spine.created)
		{
			spine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect(bgSpineAssetName, "motion"), loader), "UIback");
		}

		//初期化
		startPopup.Init(loader, evQuestData);
		startPopup.Ready();

		// The support popup starts off-screen to the right, at the same 854 offset that a forward
		// slide uses.
		supportPopup.transform.localPosition = new Vector3(854, 0);
		supportPopup.gameObject.SetActive(true);
		supportPopup.Ready();

		// A selection is restored only when both the chapter id and the area id are positive. The
		// quest id is applied only if SetSelected found that area and moved on to the next popup.
		if (0 < bootParam.qcidSelected && 0 < bootParam.qaidSelected)
		{
			var selected = startPopup.SetSelected(bootParam.qcidSelected, bootParam.qaidSelected);

			if (selected && 0 < bootParam.qidSelected)
			{
				questPopup.SetSelected(bootParam.qidSelected);
			}
		}

		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

		restartPopup.Init(isEnableRestart, false);
	}

	/// <summary>
	/// 次のポップアップに切り替え
	/// </summary>
	public void NextPopup(QuestPopup popup)
	{
		// Moves forward: the popup's next slides in from the right.
		ChangePopup(popup, popup.next, true);
	}
	private void ChangePopup(QuestPopup hide, QuestPopup show, bool next)
	{
		// The mask goes up before the move; FinishChangePopup is what lowers it.
		allOverClickMask.SetActive(true);

		// The incoming popup is parked off-screen until its Ready calls onFinishedInit, which runs
		// MovePopup. Going forward it sits to the right (854); going back it sits to the left
		// (-854).
		show.transform.localPosition = new Vector3(next ? 854 : -854, 0, 0);
		show.nextFlag = next;
		show.onFinishedInit = this.MovePopup;
		show.gameObject.SetActive(true);
		show.Ready();
	}
	public void FinishChangePopup()
	{
		allOverClickMask.SetActive(false);
	}

	/// <summary>
	/// Slides hide out and show in over 0.3 seconds in opposite directions. Going forward, hide
	/// ends at -854 and show starts at 854; going back, the signs swap.
	/// </summary>
	private void MovePopup(QuestPopup hide, QuestPopup show, bool next)
	{
		//移動グラフィック表示
		float hideTarget;
		float showTarget;
		if (next)
		{
			hideTarget = -854;
			showTarget = 854;
		}
		else
		{
			hideTarget = 854;
			showTarget = -854;
		}

		TweenPosition showTween = null;
		if (show != null)
		{
			showTween = show.gameObject.GetComponent<TweenPosition>();
			showTween.from = new Vector3(showTarget, 0, 0);
			showTween.to = Vector3.zero;
			showTween.duration = 0.3f;
			show.gameObject.transform.localPosition = showTween.from;
		}

		if (hide != null)
		{
			TweenPosition hideTween = hide.gameObject.GetComponent<TweenPosition>();
			hideTween.from = Vector3.zero;
			hideTween.to = new Vector3(hideTarget, 0, 0);
			hideTween.duration = 0.3f;
			// When the hide tween ends, OnHideFinished is called by name to deactivate the popup.
			// The true passed to Add makes the delegate one-shot, so reused tweens do not pile up
			// callbacks.
			EventDelegate ed = new EventDelegate();
			ed.target = this;
			ed.methodName = "OnHideFinished";
			ed.parameters[0].obj = hide;
			EventDelegate.Add(hideTween.onFinished, ed, true);
			hideTween.ResetToBeginning();
			hideTween.PlayForward();
		}

		// スクロールビュー系はボタンを押さないとスクロールバーから移動が始まらないので
		// 強制セット初期化押さないと移動中にボタンが押せる
		if (showTween != null)
		{
			showTween.ResetToBeginning();
			showTween.PlayForward();
		}

		// currentPopup follows the shown popup even when it is null.
		currentPopup = show;
	}

	public void OnHideFinished(QuestPopup hide)
	{
		hide.gameObject.SetActive(false);
	}

	public void OnReturnQuestTop()
	{
		//戻る
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Quest, null);
	}

	public void OnClickReturn()
	{
		// Return leaves the scene from the area list or when no popup is current; from any other
		// popup it slides back to prev.
		if (currentPopup == startPopup || currentPopup == null)
		{
			//戻る
			OnReturnQuestTop();
		} else
		{
			//戻る
			ChangePopup(currentPopup, currentPopup.prev, false);
		}
	}

	public void OnClickCancel()
	{
		// After this, currentPopup is null, and OnClickReturn then leaves the scene.
		if (currentPopup != null)
		{
			currentPopup.gameObject.SetActive(false);
			currentPopup = null;
		}
	}

	public QuestData.EventQuestData GetQuestData()
	{
		return evQuestData;
	}
	public QuestData.EventArea GetAreaData()
	{
		return currentAreaData;
	}
	public bool isSpecialQuest { get { return (bootParam != null ? bootParam.isSpecialQuest : false); } }
	public QuestData.Loaders GetLoaders()
	{
		return loaders;
	}
	public void ShowUnlockConfirmPopup(EventQuestItem item)
	{
		unlockConfirmPopup.Show(item, evQuestData);
	}
	/// <summary>
	/// An empty list gives empty text but still shows the panel.
	/// </summary>
	public void ShowLockInfo(List<string> messages)
	{
		StringBuilder sb = new StringBuilder();
		foreach (var msg in messages)
		{
			sb.AppendLine(msg);
		}
		if (0 < sb.Length)
		{
			//最後の1文字だけ削る
			sb.Remove(sb.Length - 1, 1);
		}
		lockInfoDetail.text = sb.ToString();
		lockInfo.SetActive(true);
	}
	public void HideLockInfo()
	{
		lockInfo.SetActive(false);
	}
	public void ShowUnlockByItemConfirmPopup(QuestSelectItem item, QuestData.Quest questData)
	{
		unlockConfirmByItemPopup.Show(imageLoader, loader, item, questData);
	}

	/// <summary>
	/// Returns the count of the first entry with this itemMid, or 0 when no entry matches.
	/// </summary>
	public int getUserItemNumFromList(int itemMid)
	{
		var userItemNum = 0;

		foreach (Dictionary<string, int> itemInfoDic in userItemInfoList)
		{
			if (itemInfoDic["itemMid"] == itemMid)
			{
				userItemNum = itemInfoDic["userItemNum"];
				break;
			}
		}
		return userItemNum;
	}
	/// <summary>
	/// Changes only the first matching entry; an unknown itemMid is ignored rather than added.
	/// </summary>
	public void updateUserItemNumInList(int itemMid, int updatedNum)
	{
		for (int i = 0; i < userItemInfoList.Count; i++)
		{
			if (userItemInfoList[i]["itemMid"] == itemMid)
			{
				userItemInfoList[i]["userItemNum"] = updatedNum;
				break;
			}
		}
	}
}
