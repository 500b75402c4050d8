/*
 * Runs the continue screen that follows a failed quest battle. OnStartScene either asks the server
 * for continue info or, when it is given a RetryParam, requests a no-cost retry straight away. The
 * server's retry status then chooses one path: automatic retry through QuestContinueInfomation,
 * retire, special-quest lose, or the normal choice between paying items or coins. Each path ends
 * in one of three places: Continue, which re-adds the Battle scene; OnReceiveRetireData; or a
 * change to the QuestResult scene. battleParam and playRetry are the state shared by all these
 * paths.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class QuestContinue : MonoBehaviour
{
	/// <summary>
	/// Boot parameter for re-entering an existing battle; when OnStartScene receives it, the info
	/// request is skipped and a retry is requested directly.
	/// </summary>
	public class RetryParam
	{
		public Battle.Param battleParam;
	}

	/// <summary>
	/// Handed back to the Battle scene by Continue; its loader's first onFinish parameter carries
	/// the QuestRetryParam that retry results are written into.
	/// </summary>
	private Battle.Param battleParam;

	public GameObject popup;
	public GameObject continueView;
	public GameObject retireConfirmView;
	public GameObject itemContinueConfirmView, coinContinueConfirmView;

	public GameObject backGround;
	public TweenAlpha hintView;
	public UILabel hintLabel;

	public GameObject itemLock;
	public UIToggle itemToggle, coinToggle;
	public UILabel item;
	public UILabel coin;
	public UILabel beforeItem, afterItem;
	public UILabel beforeCoin, afterCoin;

	public UILabel rare1;
	public UILabel rare2;
	public UILabel rare3;
	public UILabel rare4;

	public QuestContinueInfomation infomation;	// ミラージュ系のちょっとしゃれた演出

	public AssetBundleLoader loader;
	public GameObject replayPanel;

	/// <summary>
	/// Item and coin counts plus per-continue costs; the consume values are subtracted only for the
	/// "after" labels.
	/// </summary>
	private int itemNum;
	private int coinNum;
	private int itemConsumeNum;
	private int coinConsumeNum;
	/// <summary>
	/// Server result of the retry request; null until OnReceiveContinueData runs, and Continue
	/// treats null as a replay of the stored direction.
	/// </summary>
	private QuestData.PlayRetry playRetry;
	private List<QuestData.DropItem> dropList;

	/// <summary>
	/// Starts as POSSIBLE, so a response without "retrystatus" shows the normal choice and a later
	/// retire is recorded as a retire.
	/// </summary>
	private QuestData.RETRYTYPE retryStatus = QuestData.RETRYTYPE.POSSIBLE;

	void Awake()
	{
		// Kept hidden until OnLoadAsset or the FAIL_END path shows it.
		NGUITools.SetActive(popup, false);
	}

	void OnStartScene(object bootParam)
	{
		// コンティニュー画面重複対策Move
		var param = bootParam as RetryParam;
		// Without a RetryParam, bootParam is read as Battle.Param (null if it is neither), and
		// OnReceiveData picks the path from the server's answer.
		if (param == null)
		{
			// Battle 強制終了
			battleParam = bootParam as Battle.Param;

			SetupRetryPanel();

			// Info取得
			var service = new ProtocolService.DefaultService();
			service.url = "quest/play/continue/";
			service.onRecieveResponse += OnReceiveData;
			service.isLoading = true;
			ProtocolManager.Request(service);
		}
		else
		{
			// Battle重複対策
			battleParam = param.battleParam;

			SetupRetryPanel();

			// 自動リトライ判定
			RequestContinue("2");
		}
	}

	/// <summary>
	/// The replay panel is shown only when the direction has at least one action, player and enemy,
	/// because OnPressReplay reruns that direction.
	/// </summary>
	void SetupRetryPanel()
    {
		bool flag = false;
		if (battleParam != null)
        {
			var direction = battleParam.direction;
			if (direction != null)
            {
				if (direction.actions.Count > 0 && direction.players.Count > 0 && direction.enemies.Count > 0)
                {
					flag = true;
				}
            }
		}

		replayPanel.gameObject.SetActive(flag);
	}

	/// <summary>
	/// Coins come from local player data, while item stock and costs come from the response. AUTO,
	/// FAIL_END and SP_END return early, so labels and the asset load are set up only for other
	/// statuses. Missing keys leave earlier values (zero on first use).
	/// </summary>
	public void OnReceiveData(ProtocolService.ProtocolServiceBase service)
	{
		coinNum = MonoSingleton<DataManager>.instance.playerData.coin;

		var data = service.responseObject.param;

		object value; // 複数の型が出現する可能性がある

		if (data.TryGetValue("retrystatus", out value))
		{
			// The value's type varies, so it is converted through its string form; int.Parse
			// throws on non-numeric text.
			retryStatus = (QuestData.RETRYTYPE)(int.Parse(value.ToString()));

			switch (retryStatus)
			{
			case QuestData.RETRYTYPE.AUTO:
				ShowInfomation(data);
				return;

			case QuestData.RETRYTYPE.FAIL_END:
				// The popup is activated here because OnRetire works on views inside it and
				// OnLoadAsset does not run on this path.
				popup.SetActive(true);
				OnRetire();
				return;

			case QuestData.RETRYTYPE.SP_END:
				OnLoseClear();
				return;
			}
		}

		if (data.TryGetValue("item", out value))
		{
			itemNum = int.Parse(value.ToString());
		}

		if (data.TryGetValue("retry_item", out value))
		{
			itemConsumeNum = int.Parse(value.ToString());
		}

		if (data.TryGetValue("retry_coin", out value))
		{
			coinConsumeNum = int.Parse(value.ToString());
		}

		if (data.TryGetValue("drop_list", out value))
		{
			// Each rarity label shows the summed num for that rarity; drops {rare 2, num 3} and
			// {rare 2, num 1} give "4" in rare2 and "0" in the others. Rarities outside 1–4 are
			// not shown.
			dropList = (value as object[]).Select(e => new QuestData.DropItem(e as IDictionary<string, object>)).ToList();
			rare1.text = dropList.Where(i => i.rare == 1).Sum(i => i.num).ToString();
			rare2.text = dropList.Where(i => i.rare == 2).Sum(i => i.num).ToString();
			rare3.text = dropList.Where(i => i.rare == 3).Sum(i => i.num).ToString();
			rare4.text = dropList.Where(i => i.rare == 4).Sum(i => i.num).ToString();
		}

		// Set replaces any earlier onLoad handlers, so the popup appears only once the loader
		// finishes.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

	/// <summary>
	/// Passes b_pid and a_pid from the "battalion" map to infomation, which later calls
	/// RequestContinue("2"); without that key nothing is shown and no retry is requested.
	/// </summary>
	void ShowInfomation(IDictionary<string, object> data)
	{
		object value; // 複数の型が出現する可能性がある

		if (data.TryGetValue("battalion", out value))
		{
			var battalion = value as IDictionary<string, object>;

			string currentBannerID = string.Empty;
			string bannerId = string.Empty;

			if (battalion.TryGetValue("b_pid", out value))
				currentBannerID = value.ToString();

			if (battalion.TryGetValue("a_pid", out value))
				bannerId = value.ToString();

			infomation.Init(this, currentBannerID, bannerId);
		}
	}

	public void OnLoadAsset()
	{
		// With no items the item option is locked and the coin option preselected; otherwise the
		// item option is preselected.
		itemLock.SetActive(itemNum == 0);
		if (itemNum == 0)
        {
			coinToggle.value = true;
        }
        else
        {
			itemToggle.value = true;
		}
		// "#,0" adds group separators and keeps one digit, so 1234 becomes "1,234" and 0 becomes
		// "0"; the after value goes negative when the cost exceeds stock.
		item.text = itemNum.ToString("#,0");

		beforeItem.text = itemNum.ToString("#,0");
		afterItem.text = (itemNum - itemConsumeNum).ToString("#,0");
		ResetCoinNumLabels();

		NGUITools.SetActive(popup, true);

		ShowContinue();
	}

	/// <summary>
	/// Also run after a shop purchase so the labels match the reloaded balance.
	/// </summary>
	void ResetCoinNumLabels()
	{
		coin.text = coinNum.ToString("#,0");
		beforeCoin.text = coinNum.ToString("#,0");
		afterCoin.text = (coinNum - coinConsumeNum).ToString("#,0");
	}

	/// <summary>
	/// Returns to the choice view with every confirm view hidden; used after loading and by
	/// OnCancel.
	/// </summary>
	public void ShowContinue()
	{
		NGUITools.SetActive(continueView, true);
		NGUITools.SetActive(retireConfirmView, false);
		NGUITools.SetActive(coinContinueConfirmView, false);
		NGUITools.SetActive(itemContinueConfirmView, false);
	}

	public void RequestContinue(string type)
	{
		var service = new ProtocolService.DefaultService();
		service.url = "quest/play/retry/";
		service.onRecieveResponse += OnReceiveContinueData;

		service.request.param.Add("type", type);	// 0:goldを使用 1:itemを使用 2:使わずに継続
		service.isLoading = true;
		ProtocolManager.Request(service);
	}

	/// <summary>
	/// The retry result is stored before Continue so the next battle uses its battle data.
	/// </summary>
	public void OnReceiveContinueData(ProtocolService.ProtocolServiceBase service)
	{
		var data = service.responseObject.param;

		playRetry = new QuestData.PlayRetry(data);

		Continue();
	}

	/// <summary>
	/// Continues with playRetry unchanged, which Continue treats as a replay when it is still null.
	/// </summary>
	public void OnRecieveContinueError(ProtocolService.ProtocolServiceBase service)
	{
		Continue();
	}


	public void OnPressReplay()
	{
		Continue();
	}

	/// <summary>
	/// Removes the continue and battle scenes, then re-adds Battle with the same battleParam. With
	/// a retry result, the result goes into the loader's QuestRetryParam and its battleData becomes
	/// the direction; without one, isReplay makes Battle rerun the existing direction.
	/// </summary>
	public void Continue()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.QuestContinue);
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Battle);

		if (battleParam != null && battleParam.loader != null)
		{
			// Requires at least one onFinish delegate with one parameter; indexing throws
			// otherwise.
			var retry = battleParam.loader.onFinish[0].parameters[0].obj as QuestRetryParam;
			if (retry != null) retry.retry = playRetry;

			if (playRetry != null)
			{
				battleParam.isReplay = false;
				battleParam.direction = playRetry.battleData;
			}
            else
            {
				battleParam.isReplay = true;
			}
		}

		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Battle, battleParam);
	}

	public void OnClickContinue()
    {
		continueView.SetActive(false);

		if (coinToggle.value == true)
        {
			OnCoinContinue();
		}
		else
        {
			OnItemContinue();
		}
	}

	public void OnItemContinue()
	{
		itemContinueConfirmView.SetActive(true);
	}

	public void OnExecuteItemContinue()
    {
		RequestContinue("1");
	}

	/// <summary>
	/// If the balance is below the cost (for example 3 coins against 5), the shop popup opens;
	/// onReloadStone refreshes coinNum and the labels, and onFinish shows the choice view again.
	/// Otherwise the coin confirmation is shown.
	/// </summary>
	public void OnCoinContinue()
	{
		if (coinNum < coinConsumeNum)
        {
			var shopChargePopup = MonoSingleton<ApplicationManager>.instance.gotoShopPopup;
			shopChargePopup.Show(string.Empty);
			shopChargePopup.onFinish = () => continueView.SetActive(true);
			shopChargePopup.onReloadStone = () => 
			{
				coinNum = MonoSingleton<DataManager>.instance.playerData.coin;
				ResetCoinNumLabels();
			};
		}
        else
        {
			NGUITools.SetActive(coinContinueConfirmView, true);
		}
	}

	public void OnExecuteCoinContinue() 
	{
		RequestContinue("0");
	}

	public void OnRetireConfirm()
	{
		NGUITools.SetActive(continueView, false);
		NGUITools.SetActive(retireConfirmView, true);
	}

	/// <summary>
	/// Localization keys; one is picked at random for the hint shown on retire.
	/// </summary>
	private static List<string> hintString = new List<string>
	{
		"QST_HINT1", "QST_HINT2", "QST_HINT3", "QST_HINT4"
	};

	/// <summary>
	/// Hides the confirm view and background and plays the hint tween; the retire request is sent
	/// later from OnTouchHint. An empty list skips straight to the request. Random.Range with ints
	/// excludes the maximum, so the index runs from 0 to Count-1.
	/// </summary>
	public void OnRetire()
	{
		if (hintString.Count > 0)
        {
			retireConfirmView.SetActive(false);
			backGround.SetActive(false);
			this.hintLabel.text = Localization.Get(hintString[UnityEngine.Random.Range(0, hintString.Count)]);

			this.hintView.gameObject.SetActive(true);
			this.hintView.ResetToBeginning();
			this.hintView.PlayForward();
		}
        else
        {
			OnTouchHint();
		}
    }

	public void OnTouchHint()
	{
		var service = new ProtocolService.DefaultService();
		service.url = "quest/play/retire/";
		service.onRecieveResponse += OnReceiveRetireData;

		service.isLoading = true;
		ProtocolManager.Request(service);
	}

	/// <summary>
	/// Reuses playRetry if a retry already came back; otherwise it builds an empty one whose next
	/// is CONTINUE for AUTO and RETIRE for any other status. The result goes into the
	/// QuestRetryParam before OnBattleFinish, and the scenes are removed last.
	/// </summary>
	public void OnReceiveRetireData(ProtocolService.ProtocolServiceBase service)
    {
		// 通常終了の時はRESULTがリトライチェック時に送られてくるので代入する
		QuestData.PlayRetry retry = null;
		if (playRetry != null)
        {
			retry = playRetry;
		}
        else
        {
			retry = new QuestData.PlayRetry(new Dictionary<string, object>());
			retry.next = retryStatus == QuestData.RETRYTYPE.AUTO
				? QuestData.RESULTTYPE.CONTINUE
				: QuestData.RESULTTYPE.RETIRE;
		}
		
		retry.isRetire = !(retryStatus == QuestData.RETRYTYPE.AUTO);

		MonoSingleton<SoundManager>.instance.StopBGM(true, 1);

		// The bool cast uses Unity's object test, which is false for a null or destroyed loader.
		if (battleParam != null && (bool)battleParam.loader)
		{
			var retryParam = battleParam.loader.onFinish[0].parameters[0].obj as QuestRetryParam;
			if (retryParam != null)
			{
				retryParam.retry = retry;
			}

			battleParam.loader.OnBattleFinish();
		}

		// Battle重複対策
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.QuestContinue);
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Battle);
	}

	public void OnCancel()
	{
		ShowContinue();
	}

	/// <summary>
	/// Marks the result LOSE_CLEAR, hands it to the loader and finishes the battle, then requests
	/// the special-quest lose data handled by OnReceiveSpecialQuestLoseExecute.
	/// </summary>
	public void OnLoseClear()
	{
		QuestData.PlayRetry retry = null;
		if (playRetry != null)
		{
			retry = playRetry;
		}
		else
		{
			retry = new QuestData.PlayRetry(new Dictionary<string,object>());
		}
		retry.next = QuestData.RESULTTYPE.LOSE_CLEAR;

		MonoSingleton<SoundManager>.instance.StopBGM(true, 1);

		if(battleParam != null && battleParam.loader)
		{
			var retryParam = battleParam.loader.onFinish[0].parameters[0].obj as QuestRetryParam;
			if(retryParam != null)
            {
				retryParam.retry = retry;
			}

			battleParam.loader.OnBattleFinish();
		}

		// Info取得
		var service = new ProtocolService.DefaultService();
		service.url = "quest/play/losesp/";
		service.onRecieveResponse += OnReceiveSpecialQuestLoseExecute;

		service.isLoading = true;
		ProtocolManager.Request(service);
	}

	/// <summary>
	/// Holds the lose response between its arrival and the asset load; it is cleared once consumed.
	/// </summary>
	private IDictionary<string, object> loseExecuteData;
	public void OnReceiveSpecialQuestLoseExecute(ProtocolService.ProtocolServiceBase service)
	{
		this.loseExecuteData = service.responseObject.param;

		// Queues the quest master bundle and replaces onLoad, so this load leads to the result
		// screen instead of OnLoadAsset.
		loader.Add("data/master/quest");
		EventDelegate.Set(loader.onLoad, OnLoadLoseExecuteAsset);
		loader.Load(true);
	}

	/// <summary>
	/// Builds the result boot data from the stored response and takes the battle direction from
	/// battleParam. It then loads the chapter master file named from chapterId (3 gives
	/// "chapter3.json") before switching to QuestResult.
	/// </summary>
	public void OnLoadLoseExecuteAsset()
	{
		var data = new QuestData.QuestResultBootParam(this.loseExecuteData);
		data.bossData = new QuestData.PlayBoss(null, this.loseExecuteData);
		data.bossData.battleData = this.battleParam.direction;
		this.loseExecuteData = null;

		var assetFileName = string.Format("chapter{0}.json", data.chapterId);
		var master = new QuestData.ChapterMaster(loader.LoadObject("data/master/quest", assetFileName) as TextAsset);
		data.bossData.SetMaster(master);

		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestResult, data);
	}
}
