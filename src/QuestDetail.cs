/*
 * Runs the quest detail scene. On start it requests the quest's details from the server, builds a
 * DetailData from the response, loads the assets that parsing queued, then shows the popup that
 * matches the area type. With no boot parameter it runs standalone for a fixed quest id: it loads
 * the quest master from an asset bundle and opens on the reward list. Closing runs the boot
 * parameter's onHide callback before the scene is removed.
 */
using QuestData;
using UnityEngine;

public class QuestDetail : MonoBehaviour
{
	public delegate void OnExecute();

	public class BootParam
	{
		public QuestData.Quest questData;

		public OnExecute onShow;

		public OnExecute onHide;

		public bool isInGame;

		public bool isStandalone;

		public int questId;

		public BootParam(QuestData.Quest questData, OnExecute onShow = null, OnExecute onHide = null, bool isInGame = false)
		{
			this.questData = questData;
			this.onShow = onShow;
			this.onHide = onHide;
			this.isInGame = isInGame;
			isStandalone = false;
		}
	}

	[SerializeField]
	private GameObject main;

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private ImageLoader imageLoader;

	[SerializeField]
	private QuestDetailPopup normalDetail;

	[SerializeField]
	private PopupEventQuestDetail eventDetail;

	[SerializeField]
	private PopupEventQuestDetail specialDetail;

	[SerializeField]
	private QuestDetailRewardPopup rewardPopup;

	[SerializeField]
	private GameObject returnButton;

	[SerializeField]
	private GameObject menuButton;

	private QuestData.Loaders loaders;

	private BootParam bootParam;

	private DetailData detailData;

	private void Awake()
	{
		// Everything stays hidden until the assets load, and the loaders are created once so
		// DetailData and the popups share one queue.
		main.SetActive(value: false);
		loaders = new QuestData.Loaders(loader);
		normalDetail.gameObject.SetActive(value: false);
		eventDetail.gameObject.SetActive(value: false);
		specialDetail.gameObject.SetActive(value: false);
		rewardPopup.gameObject.SetActive(value: false);
	}

	private void OnStartScene(object param)
	{
		bootParam = (param as BootParam);
		if (bootParam == null)
		{
			bootParam = new BootParam(null);
			bootParam.questId = 1010100;
			bootParam.isStandalone = true;
		}
		int num = bootParam.questId;
		// A supplied Quest overrides questId, so questId is only used when questData is null, as
		// in standalone runs.
		if (bootParam.questData != null)
		{
			num = bootParam.questData.questId;
		}
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "quest/detail/";
		defaultService.request.param.Add("qid", num.ToString());
		defaultService.request.param.Add("standalone", (!bootParam.isStandalone) ? "0" : "1");
		// DetailData queues assets during construction, so Load has to run after it. The master
		// path is also added before loading so that OnLoadAsset can read it.
		defaultService.onRecieveResponse += delegate(ProtocolService.ProtocolServiceBase response)
		{
			detailData = new DetailData(bootParam.questData, loaders, imageLoader, response.responseObject.param);
			if (bootParam.isStandalone)
			{
				loader.Add("data/master/quest");
			}
			loader.onLoad.Add(new EventDelegate(OnLoadAsset));
			loader.Load();
		};
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	private void OnLoadAsset()
	{
		// A standalone run has no quest master yet, so this reads the chapter JSON named from
		// chapter_id and attaches the quest found by area and quest id. This relies on the
		// response supplying a "quest" entry, because bootParam carried none.
		if (bootParam.isStandalone)
		{
			string fileName = $"chapter{detailData.chapter_id}.json";
			ChapterMaster chapterMaster = new ChapterMaster(loader.LoadObject("data/master/quest", fileName) as TextAsset);
			ChapterMasterArea area = chapterMaster.GetArea(detailData.area_id);
			ChapterMasterQuest quest = area.GetQuest(detailData.quest_id);
			detailData.questData.SetMaster(quest, detailData.chapter_id);
		}
		main.SetActive(value: true);
		ShowDetaiPopup();
		if (bootParam.isStandalone)
		{
			ShowRewardPopup();
			returnButton.SetActive(value: false);
		}
		if (bootParam.onShow != null)
		{
			bootParam.onShow();
		}
		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	public void ShowDetaiPopup()
	{
		// In-game use always shows the normal popup with the menu button, whatever the area type.
		if (bootParam.isInGame)
		{
			returnButton.SetActive(value: false);
			menuButton.SetActive(value: true);
			normalDetail.Show(loaders, imageLoader, detailData);
			return;
		}
		menuButton.SetActive(value: false);
		// An area type other than these three shows no popup.
		switch (detailData.areaType)
		{
		case QUESTTYPE.NORMAL:
			normalDetail.Show(loaders, imageLoader, detailData);
			break;
		case QUESTTYPE.EVENT:
			eventDetail.Show(loaders, imageLoader, detailData);
			break;
		case QUESTTYPE.SPECIAL:
			specialDetail.Show(loaders, imageLoader, detailData);
			break;
		}
	}

	public void ShowRewardPopup()
	{
		// Hiding all three detail popups lets OnReturn tell which view is open from the reward
		// popup's active state.
		returnButton.SetActive(value: true);
		normalDetail.gameObject.SetActive(value: false);
		eventDetail.gameObject.SetActive(value: false);
		specialDetail.gameObject.SetActive(value: false);
		rewardPopup.Show(loaders, detailData);
	}

	public void OnReturn()
	{
		// Standalone always closes. Otherwise, Return first goes from the reward list back to the
		// detail popup, and only closes the scene from the detail view.
		if (bootParam.isStandalone)
		{
			OnCloseScene();
		}
		else if (rewardPopup.gameObject.activeSelf)
		{
			rewardPopup.gameObject.SetActive(value: false);
			ShowDetaiPopup();
		}
		else
		{
			OnCloseScene();
		}
	}

	public void OnCloseScene()
	{
		if (bootParam.onHide != null)
		{
			bootParam.onHide();
		}
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.QuestDetail);
	}
}
