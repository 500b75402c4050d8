/*
 * Drives the rarity-change screen: once a scene starts, it loads a background texture and a Spine
 * animation, then walks the player through a base selection view, a confirmation view and one of
 * two result views. Each child view reports back through an OnViewEventCallback. The handlers here
 * hide the previous view, show the next one and pass the selected id along as the event object.
 * The static godMode decides which result view receives a confirmed id, and OnStartScene resets it
 * to CHARACTER.
 */
using UnityEngine;

public class ChangeRarity : MonoBehaviour
{
    public enum MODE
    {
        CHARACTER,
        ACCESSORY,
    };

    public enum VIEWEVENT
    {
        NONE,
        ACTIVATE,
        COMPLETE,
        ERROR,
    }

    /// <summary>
    /// Shared by all child views: obj carries the event's payload, such as a string id on COMPLETE
    /// or a ChangeRarityData.Message on ERROR.
    /// </summary>
    public delegate void OnViewEventCallback(VIEWEVENT ev, object obj);

    [SerializeField] AssetBundleLoader loader;
    [SerializeField] GameObject main;
    [SerializeField] UITexture bgTexture;
    [SerializeField] SpineUtility bgSpine;
    [SerializeField] ChangeRarityBaseSelect baseView;
    [SerializeField] ChangeRarityConfirm confirmView;
    [SerializeField] ChangeRarityResult resultView;
    [SerializeField] ChangeRarityAccsResult accsResultView;
    [SerializeField] ChangeRarityMessagePopup messagePop;
    [SerializeField] GameObject commonButtons;

    /// <summary>
    /// Static, so the mode outlives this component and can be set from elsewhere through godMode,
    /// but OnStartScene always puts it back to CHARACTER.
    /// </summary>
    private static ChangeRarity.MODE _godMode;
    public static ChangeRarity.MODE godMode
    {
        get
        {
            return _godMode;
        }
        set
        {
            _godMode = value;
        }
    }

    #region default method
    void Awake()
    {
        // Main content stays hidden until the base view raises ACTIVATE.
        main.gameObject.SetActive(false);

        baseView.Init(OnBaseViewEvent);
        confirmView.Init(OnConfirmViewEvent);
        resultView.Init(OnResultViewEvent);
        // Both result views share one handler because their ACTIVATE, COMPLETE and ERROR handling
        // is identical.
        accsResultView.Init(OnResultViewEvent);
    }
    #endregion

    #region MonoBehavior callback method
    const string bgSpineAssetName = "common_bg/spine/party";

    /// <summary>
    /// マスター読込完了時コールバック.
    /// </summary>
    public void OnStartScene(object bootParam)
    {
        // Shows the connect loading indicator while the background bundles load.
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);

        _godMode = MODE.CHARACTER;

        // Clearing first leaves only the two background bundles queued for this load.
        loader.Clear();
        loader.Add("common_bg/common_bg_1");
        loader.Add(bgSpineAssetName);
        loader.Load(true);
    }

    /// <summary>
    /// アセット読み込み完了.
    /// </summary>
    public void OnLoadAsset()
    {
        // 背景.
        bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_1", "bg.png") as Texture2D;

        // Spine.
        if (!bgSpine.created)
        {
            // Building only when not yet created means a repeated asset load reuses the existing
            // Spine background instead of making a second one.
            bgSpine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect(bgSpineAssetName, "motion"), loader), "UIback", null, -1);
        }

        // The selection flow opens only after the background has been set.
        baseView.Show(true);
    }

    #endregion

    #region module callback method

    /// <summary>
    /// キャラクター選択完了.
    /// </summary>
    public void OnSelected(CharacterIcon.Data data)
    {

    }
    #endregion

    #region scene event

    public void OnClickReturn()
    {
        // While confirming, Return steps back to the base selection; in any other state it leaves
        // the screen exactly as Cancel does.
        if (confirmView.isActive) {
            confirmView.Hide();

            baseView.Show(false);
        }
        else {
            OnClickCancel();
        }
    }

    public void OnClickCancel()
    {
        MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Party);
    }

    #endregion

    #region view event

    void OnBaseViewEvent(VIEWEVENT ev, object obj)
    {
        switch (ev)
        {
            // Returning to selection closes whichever result view was open and re-enables the main
            // content and the common buttons that a result view's ACTIVATE turned off.
            case VIEWEVENT.ACTIVATE:
                resultView.Hide();
                accsResultView.Hide();

                main.gameObject.SetActive(true);
                commonButtons.SetActive(true);
                break;
            case VIEWEVENT.COMPLETE:
                // A null or empty id, or a payload that is not a string, leaves the base view as
                // it is with nothing sent to confirmation.
                string masterId = obj as string;
                if (!string.IsNullOrEmpty(masterId))
                {
                    confirmView.Show(masterId);
                }
                break;
        }
    }

    void OnConfirmViewEvent(VIEWEVENT ev, object obj)
    {
        switch (ev)
        {
            case VIEWEVENT.ACTIVATE:
                // The base view is hidden while confirming; OnClickReturn shows it again.
                baseView.Hide();
                break;
            case VIEWEVENT.COMPLETE:
                string id = obj as string;
                if (!string.IsNullOrEmpty(id))
                {
                    // With godMode set to ACCESSORY, the id goes to accsResultView.Show, which
                    // sends the server request; any other mode uses the character result view.
                    if (godMode == MODE.ACCESSORY)
                    {
                        accsResultView.Show(id);
                    }
                    else
                    {
                        resultView.Show(id);
                    }
                }
                break;
        }
    }

    void OnResultViewEvent(VIEWEVENT ev, object obj)
    {
        switch (ev)
        {
            case VIEWEVENT.ACTIVATE:
                confirmView.Hide();

                // The common buttons stay hidden while a result is on screen and come back when
                // the base view reports ACTIVATE.
                commonButtons.SetActive(false);
                break;
            case VIEWEVENT.COMPLETE:
                baseView.Show(true);
                break;
            case VIEWEVENT.ERROR:
                // Only a ChangeRarityData.Message payload opens the popup; anything else is
                // dropped silently.
                ChangeRarityData.Message msg = obj as ChangeRarityData.Message;
                if (msg != null) {
                    messagePop.Show(msg);
                }
                break;
        }
    }

    #endregion
}
