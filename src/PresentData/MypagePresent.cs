/*
 * Runs the present box scene, which has several tabbed scroll views. OnStartScene clears the
 * shared asset loader, picks the first tab and asks it for its index, and points every tab's
 * pack-open click at the pack popup. requestProtocol sends a service with the loading overlay
 * shown. Its response feeds the tutorial guide and starts the asset load, and OnLoadAsset then
 * reveals the screen, renders the active tab and hides the overlay. The single-get and get-all
 * buttons share one confirm popup by swapping its yes callback. PresentData.ItemFilter holds a
 * filter's mid and names, with built-in defaults that Load replaces.
 */
using UnityEngine;
using System.Collections.Generic;

using LitJson;

using Protocol;

public class Present : MonoBehaviour
{
    [SerializeField]
    private AssetBundleLoader loader;
    [SerializeField]
    private GameObject main;
    [SerializeField]
    private ConfirmPopup confirmPopup;
    [SerializeField]
    private GameObject sortPopup;
    [SerializeField]
    private GameObject limitHavePopup;
    [SerializeField]
    private PresentPackItemOpenPopup packOpenPopup;
    [SerializeField]
    private TutorialGuide tutorialGuide;

    [SerializeField]
    private List<PresentScrollView> viewList = new List<PresentScrollView>();
    public PresentScrollView ActiveTabView { get; private set; }

    private BonusData.Loaders loaders;

    void Awake()
    {
        // The main screen stays hidden until OnLoadAsset turns it on after the assets have loaded.
        main.gameObject.SetActive(false);

        // A single Loaders instance wraps the loader and is handed out through GetLoaders to the
        // history list and the pack popup.
        loaders = new BonusData.Loaders(loader);
    }

    public BonusData.Loaders GetLoaders()
    {
        return loaders;
    }

    public void OnStartScene(object param)
    {
        loader.Clear();

        ActiveTabView = viewList[0];
        ActiveTabView.RequestIndex(false);

        // Every tab routes its pack-open click here, so the popup always receives this scene's
        // shared loaders.
        viewList.ForEach
        (
            p => p.onClickPackOpen = OnClickPackItem
        );
    }


    public void requestProtocol(ProtocolService.ProtocolServiceBase service)
    {

        // The handler is subscribed before the request goes out so the response reaches
        // OnReceiveProtocol. The overlay is shown here and hidden again only in OnLoadAsset.
        service.onRecieveResponse += OnReceiveProtocol;
        service.isLoading = false;
        ProtocolManager.Request(service);
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
    }

    private void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
    {
        tutorialGuide.ParseFirstGuide(loader, service.responseObject.param);
        // EventDelegate.Set replaces the current onLoad handlers, so repeated responses do not
        // stack calls to OnLoadAsset.
        EventDelegate.Set(loader.onLoad, OnLoadAsset);

        loader.Load(true);
    }

    public void OnLoadAsset()
    {
        tutorialGuide.OnLoadFirstGuide(loader, false);
        
        main.gameObject.SetActive(true);

        ActiveTabView.SetSortAndFilterName();
        ActiveTabView.RendererItemPanel();

        MonoSingleton<SceneManager>.instance.HideLoading();

        // The first-time guide starts only after the loading overlay has been hidden.
        if (tutorialGuide.isFirstGuide)
        {
            tutorialGuide.StartFirstGuide();
        }
    }

    delegate void OnReadyCallback();

    public void OnClickItemGetButton()
    {
        // Nothing happens when the active tab is empty. The yes callback is reassigned on each
        // click because the same popup also serves get-all.
        if (ActiveTabView.ItemCount > 0)
        {
            confirmPopup.onClickYes = OnItemGet;
            confirmPopup.Show();
        }
    }

    public bool OnItemGet()
    {
        ActiveTabView.RequestGetItems();

        return true;
    }

    public void OnClickAllGetButton()
    {
        if (ActiveTabView.ItemCount > 0)
        {
            confirmPopup.onClickYes = OnAllGet;
            confirmPopup.Show();
        }
    }

    public bool OnAllGet()
    {
        ActiveTabView.RequestGetAll();

        return true;
    }

    public void OnClickCancel()
    {
        // The scene removes itself using the id stored on its SceneRoot.
        SceneId removeId = gameObject.GetComponent<SceneRoot>().sceneId;
        MonoSingleton<SceneManager>.instance.RemoveScene(removeId);
    }

    public void OnChangeValue(PresentScrollView view, UIToggle toggle)
    {
        // The index is requested again only when the tab really changes. The toggle is forced on
        // in both cases, so tapping the current tab keeps it selected.
        if (ActiveTabView != view)
        {
            ActiveTabView = view;
            ActiveTabView.RequestIndex(false);
        }

        toggle.value = true;
    }

    public void SetActive(PresentScrollView target)
    {
        // Only the target view stays active, and every other view is deactivated.
        viewList.ForEach
        (
            p => p.gameObject.SetActive(target == p)
        );
    }

    public void OpenSortPopup()
    {
        sortPopup.SetActive(true);
    }

    public void closeSortPopup()
    {
        sortPopup.SetActive(false);
    }

    public void ChangeSortSettings(PresentSortMenu.TYPE type, PresentOrderType.ORDER order, PresentFilterType.FILTER filter)
    {
        ActiveTabView.SetSortSettings(type, order, filter);
    }
    
    /// <summary>
    /// With an empty msg the labels are left as they are and the popup opens with its previous
    /// text.
    /// </summary>
    public void OpenFilledPopup(string msg, int cnt = 0, bool isPackContain = false)
    {
        if (!string.IsNullOrEmpty(msg))
        {
            // Passing true also finds labels under inactive children, which matters because
            // PackDesc may have been hidden by an earlier call.
            foreach (UILabel item in limitHavePopup.GetComponentsInChildren<UILabel>(true))
            {
                if (item.name == "OverflowItem")
                {
                    item.text = msg;
                }
                else
                if (item.name == "OverflowCount")
                {
                    // For example, cnt 3 shows "ほか3件", and cnt 0 or less clears the label.
                    if (cnt > 0)
                        item.text = "ほか" + cnt + "件";
                    else
                        item.text = string.Empty;
                }
                else 
                if (item.name == "PackDesc")
                {
                    item.gameObject.SetActive(isPackContain);
                }
            }
        }

        limitHavePopup.SetActive(true);
    }

    public void CloseFilledPopup()
    {
        limitHavePopup.SetActive(false);
    }

    public void OnClickPackItem(PresentData.Item pack)
    {
        packOpenPopup.Show(this, loaders, pack);
    }
    
}


namespace PresentData
{


    public class ItemFilter
    {
        /// <summary>
        /// These defaults stay in place for any key that Load does not find.
        /// </summary>
        public int mid = 700001;
        public string name = "バトルチケット";
        public string toggleName = "バトル\nチケット";

        public void Load(IDictionary<string, object> data)
        {
            object obj;

            if (data.TryGetValue("mid", out obj))
            {
                // mid is parsed from the value's string form, so both numeric and string JSON
                // values work.
                mid = int.Parse(obj.ToString());
            }
            
            if (data.TryGetValue("name", out obj))
            {
                name = obj.ToString();
            }

            if (data.TryGetValue("tname", out obj))
            {
                toggleName = obj.ToString();
            }
        }
    }

}
