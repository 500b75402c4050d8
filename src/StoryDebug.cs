/*
 * Debug scene that lists scenarios from the server and starts the one tapped. On scene start it
 * requests "debug/scenario/" and shows a loading overlay; OnReceive turns the reply into numbered
 * Data rows, builds the scroll list and hides the overlay. A tap marks that row, unmarks the
 * others and pushes the Story scene with a BootParam whose onFinished removes the scene again and
 * restores this scene's BGM.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class StoryDebug : MonoBehaviour {

	[SerializeField]
	private AssetBundleLoader loader;

    // オブジェクト群
    [SerializeField]
    private GameObject main;
    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private GameObject itemPrefab;

    private List<StoryDebugScenario.Data> dataList = new List<StoryDebugScenario.Data>();

    private void Awake()
    {
       // Kept hidden until the scenario list arrives in OnReceive.
       this.main.gameObject.SetActive(false);
    }

    private void OnStartScene(object param)
    {
        ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        service.url = "debug/scenario/";
        service.onRecieveResponse += this.OnReceive;
        service.isLoading = false;
        ProtocolManager.Request(service);     

        // ロード中演出
        SceneManager sm = MonoSingleton<SceneManager>.instance;
        sm.ShowLoading(true,Loading.TYPE.CONNECT,0.0f);
    }

    private void OnReceive(ProtocolService.ProtocolServiceBase service)
    {
        IDictionary<string, object> response = service.responseObject.param;
        object val;

        if (response.TryGetValue("scenario", out val))
        {
            foreach (object item in val as Array)
            {
                // Numbers are 1-based and count only kept rows, since skipped names never reach
                // dataList: [a, sample_x, b] numbers a as 1 and b as 2.
                StoryDebugScenario.Data data = new StoryDebugScenario.Data(item as IDictionary<string, object>, this.dataList.Count + 1);

                // "sample_" で始まるシナリオはデバッグページで無視する
                if (data.name.StartsWith("sample_")) continue;

                this.dataList.Add(data);
            }
        }

        // データが取れたのでUI構築
        UIScrollContent content = this.scrollView.GetComponent<UIScrollContent>();
        content.onInitializeItem = this.OnInitializeItem;
        content.minIndex = 0;
        content.maxIndex = this.dataList.Count - 1;

	    // Creates at most 10 row objects, filled with dataList indexes 0 to 9; minIndex and
	    // maxIndex bound the indexes the content may request, with maxIndex -1 for an empty list.
	    int scrollCount = Math.Min(this.dataList.Count, 10);
	    for (int i = 0; i < scrollCount; ++i) 
	    {
		    GameObject item = NGUITools.AddChild(this.scrollView.gameObject, this.itemPrefab);
		    OnInitializeItem(item, 0, i);
	    }

        this.main.gameObject.SetActive(true);
        content.SortBasedOnScrollMovement();
        this.scrollView.ResetPosition();

        // ロード中演出止める
        SceneManager sm = MonoSingleton<SceneManager>.instance;
        sm.HideLoading(0.0f,false);
    }

    // スクロール内でアイテム生成
    private void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
    {
        // realIdx indexes dataList directly; wrapIdx is not used.
        StoryDebugScenario.Data data = this.dataList[realIdx];
        StoryDebugScenario item = obj.GetComponent<StoryDebugScenario>();
        if (item != null)
        {
            item.Init(data, this.OnTapScenario);
        }
    }

    private void OnTapScenario(StoryDebugScenario scenario)
    {
        UIScrollContent content = this.scrollView.GetComponent<UIScrollContent>();
        // Only existing row objects are unmarked; their Data.select is cleared too, so a row
        // filled later reads the right state back in Init.
        foreach (Transform child in content.childrens)
        {
            StoryDebugScenario item = child.GetComponent<StoryDebugScenario>();
            if (item == null) continue;

            item.SelectMark(false);
        }
        scenario.SelectMark(true);
        this.StartStory(scenario.data);
    }

    // シナリオ開始
    private void StartStory(StoryDebugScenario.Data data)
    {
        // Starts from the BootParam defaults except isNoNeedToCheckSkip, which the debug run turns
        // off; checkLoadData is turned on below.
        StoryData.BootParam param = new StoryData.BootParam() {
            isNoNeedToCheckSkip = false,
        };
        param.scenarioName = data.name;
        param.onFinished = OnFinishedStory;
        param.checkLoadData = true;
        MonoSingleton<SceneManager>.instance.AddScene(SceneId.Story, param);
    }

    private void OnFinishedStory()
    {
        MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Story);
        SceneRoot sceneRoot = this.GetComponentInParent<SceneRoot>();
        // Restores the BGM set on the SceneRoot above this object.
        MonoSingleton < SoundManager>.instance.PlayBGM(sceneRoot.bgmId);
    }
}
