/*
 * Runs the colosseum result scene. OnStartScene takes the boot parameter through mainView.Init,
 * counts achievements and starts one asset load that covers the main view, the optional tutorial
 * guide and the optional event popup. When loading ends, any event popup is shown first and the
 * main view starts after it closes. With a tutorial, the guide runs after the main view's
 * animation. The done and continue callbacks leave the scene, either back to the colosseum or on
 * to the next entry, possibly through a confirm popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// コロシアム結果.
/// </summary>
public class ColosseumResult : MonoBehaviour
{
    /// <summary>The result shown: lost, won, or the streak milestones (1 and 5 wins, 5 cleared).</summary>
    public enum ResultType { LOSE, WIN, COLO1, COLO5, COLO5_CLEAR }

    public class Action
    {
        public string evgname;

        public string assetName;

        public string objName;

        public string anim;

        public List<string> seids;

        /// <summary>
        /// Every field starts empty, so null data or a missing key leaves that field empty.
        /// </summary>
        public Action(IDictionary<string, object> data)
        {
            evgname = string.Empty;
            assetName = string.Empty;
            objName = string.Empty;
            anim = string.Empty;
            seids = new List<string>();

            if (data == null)
            {
                return;
            }

            object value;
            if (data.TryGetValue("asset", out value))
            {
                assetName = value.ToString();
            }
            if (data.TryGetValue("objname", out value))
            {
                objName = value.ToString();
            }
            if (data.TryGetValue("anims", out value))
            {
                anim = value.ToString();
            }
            if (data.TryGetValue("seids", out value))
            {
                foreach (object se in value as object[])
                {
                    seids.Add(se.ToString());
                }
            }
        }
    }
    /// <summary>
    /// 起動パラメータ.
    /// </summary>
    public class BootParam
    {
        /// <summary>
        /// Defaults to the select entry type; OnResultContinue branches on this value.
        /// </summary>
        public ColosseumData.ENTRYTYPE type = ColosseumData.ENTRYTYPE.SELECT;

        public bool win;

        public int swins;

        public int navi_id;

        public int resultType;

        public List<BattleData.BattleDirection> directions;

        public ColosseumData.Party party;

        public ColosseumData.ClassResultInfo classResultInfo;

        public ColosseumData.UserResultInfo userResultInfo;

        public List<ColosseumData.CharResultInfo> charResultList = new List<ColosseumData.CharResultInfo>();

        public List<ColosseumData.NaviAction> naviActions;

        public IDictionary<string, object> navigate;

        public int needWins;

        public bool noTrainingTips;

        public bool energy_flg;

        public string ticketMessage;
        public int ticket;
        public int energy;
        public int useTotal;

        public bool multi_flg;

        public int guild_score;

        public int evpoint;

        public int evtotalpoint;

        public int evrank;

        public string evpointDetail = string.Empty;
        public int detailFontSize = 22;

        public int cardGetExp;

        public string evgname = string.Empty;

        public Action groupAction;

        public ColosseumResultEventPopup.Data aftrEventData;

        public bool help_flg;

        public int backgroundId;

        public string treasureDrawText = string.Empty;
    }

    [SerializeField]
    AssetBundleLoader loader;

    [SerializeField]
    GameObject main;

    [SerializeField]
    ColosseumResultMainView mainView;

    [SerializeField]
    TutorialGuide tutorialGuide;

    [SerializeField]
    ColosseumBattleConfirm confirmPopup;

    [SerializeField]
    ColosseumResultEventPopup eventPopup;

    private ColosseumResult.BootParam resultParam;

    /// <summary>
    /// 初期化処理.
    /// </summary>
    void Awake()
    {
        // The main view stays hidden until StartResult, which runs after the assets have loaded
        // and any event popup has closed.
        this.main.gameObject.SetActive(false);
        this.mainView.onDone = new ColosseumResultMainView.OnDoneCallback(this.OnResultDone);
        this.mainView.onContinue = new ColosseumResultMainView.OnDoneCallback(this.OnResultContinue);
    }

    /// <summary>
    /// 起動.
    /// </summary>
    /// <param name="param">パラメータ</param>
    public void OnStartScene(object param)
    {
        // The parameter kept is whatever mainView.Init returns, and every later step reads that
        // value.
        this.resultParam = this.mainView.Init(param as ColosseumResult.BootParam);

        GPGSAchievement.CountPlus(GPGSAchievement.AchieveType.CARD_LV_MAX);
        GPGSAchievement.CountPlus(GPGSAchievement.AchieveType.COLOSSEUM_JOIN);
        if (resultParam.win)
        {
            GPGSAchievement.CountPlus(GPGSAchievement.AchieveType.COLOSSEUM_WIN_TOTAL_10);
            // swins above 9 means a streak of 10 or more wins.
            if (resultParam.swins > 9)
            {
                GPGSAchievement.CountPlus(GPGSAchievement.AchieveType.COLOSSEUM_WIN_STREAM_10);
            }
        }

        SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);

        // Called directly with null; the service argument is not read, so the assets load without
        // a server round trip.
        OnReceiveResponse(null);
    }

    public void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
    {
        // The shared loader is emptied first so that only this result's assets are loaded.
        this.loader.Clear();

        // With a navigate scenario the footer mark is not set here; OnFinishedAnimation clears it
        // later.
        if (this.resultParam.navigate != null)
        {
            // load hero data
            tutorialGuide.LoadCharScenario(this.resultParam.navigate);
            tutorialGuide.AddNaviAsset(loader);
        }
        else if (0 < resultParam.needWins)
        {
            Footer footer = SceneManager.instance.GetFooter();
            footer.EnableBattleNextMark(true, resultParam.needWins);
        }

        mainView.AddAssets(loader, resultParam);

        if (resultParam.aftrEventData != null)
        {
            eventPopup.AddAssets(loader, resultParam.aftrEventData);
        }

        // EventDelegate.Set replaces any earlier onLoad handlers, so only OnLoadAsset runs when
        // this load finishes.
        EventDelegate.Set(this.loader.onLoad, new EventDelegate.Callback(this.OnLoadAsset));
        this.loader.Load();
    }

    // リソースロード終了.
    public void OnLoadAsset()
    {
        if (this.resultParam.navigate != null)
        {
            tutorialGuide.OnLoadAssets(this.loader);
            // OnFinishedAnimation is set as mainView's finished hook, which leads on to the
            // tutorial guide.
            mainView.onFinishedHook = OnFinishedAnimation;
        }

        if (resultParam.aftrEventData != null)
        {
            eventPopup.OnLoadAssets(loader, resultParam.aftrEventData);

            // The loading screen is hidden before the event popup appears; StartResult is passed
            // to Show as the step that runs after the popup.
            SceneManager.instance.HideLoading();

            eventPopup.Show(StartResult, resultParam.aftrEventData);
        }
        else
        {
            StartResult();
        }
    }

    void StartResult()
    {
        this.main.gameObject.SetActive(true);
        // main is activated before the loaded assets are handed to the view.
        this.mainView.OnLoadAssets(this.loader, this.resultParam);

        SceneManager.instance.HideLoading();
    }

    void OnFinishedAnimation()
    {
        Footer footer = SceneManager.instance.GetFooter();
        footer.EnableBattleButton();
        footer.EnableBattleNextMark(false, 0);

        // Guide 0 runs, and OnFinishedGuide continues once it ends.
        tutorialGuide.StartFirstGuide(0, true, OnFinishedGuide);
    }

    void OnFinishedGuide()
    {
        // Clearing the hook first means a later read of onFinishedHook finds null, so the guide is
        // not started a second time.
        mainView.onFinishedHook = null; // removed hook
        mainView.OnAnimationFinished();
    }

    /// <summary>
    /// リザルト終了.
    /// </summary>
    public void OnResultDone()
    {
        SceneManager.instance.ChangeScene(SceneId.Colosseum, Colosseum.bootParam);
    }

    public void OnResultContinue()
    {
        // There are three cases. SHINOU mode always confirms with a count of 1. A RANDOM entry
        // confirms, passing the energy amount only when energy_flg is set. Any other entry goes
        // straight to the select entry scene without a popup.
        if (Colosseum.bootParam.mode == ColosseumData.MODE.SHINOU)
        {
            this.confirmPopup.Show(false, 1, this.resultParam.ticket, this.resultParam.ticketMessage, this.OnCloseConfirm);
        }
        else if (this.resultParam.type == ColosseumData.ENTRYTYPE.RANDOM)
        {
            if (this.resultParam.energy_flg)
            {
                this.confirmPopup.Show(this.resultParam.multi_flg,
                                        this.resultParam.useTotal,
                                        this.resultParam.energy,
                                        this.resultParam.ticket,
                                        this.resultParam.ticketMessage,
                                        this.OnCloseConfirm);
            }
            else
            {
                this.confirmPopup.Show(this.resultParam.multi_flg, this.resultParam.useTotal, this.resultParam.ticket, this.resultParam.ticketMessage, this.OnCloseConfirm);
            }
        }
        else
        {
            SceneManager.instance.ChangeScene(SceneId.ColosseumEntry, new ColosseumData.EntryBootParam(ColosseumData.ENTRYTYPE.SELECT, false));
        }
    }

    private void OnCloseConfirm(object obj)
    {
        // Only a "yes" answer moves on, passing the entry type and the useTotal chosen in the
        // popup to the entry scene; any other answer leaves the result screen as it is.
        if (obj.ToString() == "yes")
        {
            SceneManager.instance.ChangeScene(SceneId.ColosseumEntry, new ColosseumData.EntryBootParam(this.resultParam.type, true, this.confirmPopup.useTotal));
        }
    }

    /// <summary>
    /// Goes to the same destination as OnResultDone.
    /// </summary>
    public void OnExpDone()
    {
        SceneManager.instance.ChangeScene(SceneId.Colosseum, Colosseum.bootParam);
    }
}
