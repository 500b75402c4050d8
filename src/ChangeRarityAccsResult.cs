/*
 * Handles the accessory result step. Show posts the id to the equipment/godup/ endpoint. The
 * response handler either reports an error or queues the accessory illustration and icon assets.
 * OnLoadAsset then activates the view, fills in name, skill, stats, level and awakening, and plays
 * an effect animation. The parent is told about each stage through the callback given to Init:
 * ERROR with the response message, ACTIVATE once the view is visible, and COMPLETE when the player
 * taps close. resultData is shared between the response and OnLoadAsset, so OnLoadAsset depends on
 * a successful response having arrived first.
 */
using System.Collections;
using UnityEngine;

public class ChangeRarityAccsResult : PopupParentInterface
{
    [SerializeField] AssetBundleLoader loader;
    [SerializeField] UITexture accsTexture;
    [SerializeField] UILabel titleName;
    [SerializeField] UILabel accsName;
    [SerializeField] AccessoryIconBase accsIcon;
    [SerializeField] UILabel hp;
    [SerializeField] UILabel atk;
    [SerializeField] UILabel def;
    [SerializeField] UILabel agi;
    [SerializeField] UILabel lv;
    [SerializeField] UILabel maxLv;
    [SerializeField] UISprite awakeSprite;
    [SerializeField] UISprite plateSprite;
    [SerializeField] UISprite rareSprite;
    [SerializeField] UILabel skillNameLabel;
    [SerializeField] UIScrollView skillInfoScrollView;
    [SerializeField] UILabel skillInfoLabel;
    [SerializeField] Animator effectAnim;
    [SerializeField] GameObject effectMask;

    /// <summary>
    /// Created on the first successful response, bound to this view's loader, and reused for later
    /// accessories.
    /// </summary>
    AccessoryIconAsset accsAsset = null;
    ChangeRarity.OnViewEventCallback eventCallback = null;
    ChangeRarityData.AccsResult resultData = null;

    /// <summary>
    /// Kept between the response and OnLoadAsset so the texture is pulled from the same bundle name
    /// that was queued.
    /// </summary>
    string accsTextureAssetName;


    delegate void OnFinishedEffectCallback();


    public bool isActive {
        get { return gameObject.activeSelf; }
    }

    public void Init(ChangeRarity.OnViewEventCallback callback)
    {
        gameObject.SetActive(false);

        eventCallback = callback;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The view stays hidden while the request is in flight; the loading indicator shown here is
    /// hidden either on an error response or in OnLoadAsset.
    /// </summary>
    public void Show(string id)
    {
        var service = new ProtocolService.DefaultService();
        service.url = "equipment/godup/";
        service.request.param.Add("eid", id);
        service.onRecieveResponse += OnReceiveResponse;
        service.isLoading = false;

        ProtocolManager.Request(service);
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
    }

    void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
    {
        resultData = new ChangeRarityData.AccsResult(service.responseObject.param);
        // Any nonzero status counts as an error: the message is forwarded and the view is never
        // activated, so the parent keeps the confirmation view on screen.
        if (resultData.status != 0)
        {
            MonoSingleton<SceneManager>.instance.HideLoading();

            if (eventCallback != null) {
                eventCallback(ChangeRarity.VIEWEVENT.ERROR, resultData.message);
            }
            return;
        }

        // 黒背景テクスチャ.
        if (accsAsset == null) {
            accsAsset = new AccessoryIconAsset(loader);
        }

        // Clearing before queuing leaves only this accessory's illustration and icon assets in the
        // next load.
        loader.Clear();

        // For example, a mid of 1001 gives the bundle name "accs_illust/1001", which OnLoadAsset
        // reads "N.png" from.
        accsTextureAssetName = string.Format("accs_illust/{0}", resultData.accs.mid);
        accsAsset.AddLoadMasterId(resultData.accs.mid);
        loader.Add(accsTextureAssetName);
        loader.Load(true);
    }

    /// <summary>
    /// アセット読込完了.
    /// </summary>
    public void OnLoadAsset()
    {
        MonoSingleton<SceneManager>.instance.HideLoading();

        // The view is made active before ACTIVATE is raised; the parent's handler then hides the
        // confirmation view and the common buttons.
        gameObject.SetActive(true);

        if (eventCallback != null) {
            eventCallback(ChangeRarity.VIEWEVENT.ACTIVATE, null);
        }

        // 黒背景.
        accsTexture.mainTexture = loader.LoadObject(accsTextureAssetName, "N.png") as Texture2D;

        // アクセサリーアイコン.
        accsIcon.Init(resultData.accs, accsAsset);

        // アクセサリーテキスト.
        {
            MasterData.Equipment data = MonoSingleton<DataManager>.instance.GetEquipment(resultData.accs.mid);
            if (data != null)
            {
                // The title label is cleared in both branches; an equipment id missing from master
                // data shows "--" as the name.
                titleName.text = string.Empty;
                accsName.text = data.name;
            }
            else
            {
                titleName.text = string.Empty;
                accsName.text = "--";
            }

            MasterData.Skill2 skill = resultData.accs.skill;
            if (skill != null)
            {
                plateSprite.gameObject.SetActive(true);
                skillInfoLabel.gameObject.SetActive(true);

                plateSprite.spriteName = CommonAtlasSprite.SkillPlateName(skill.attr, true);
                rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(skill.rare, true);
                skillNameLabel.text = skill.name;
                skillInfoLabel.text = skill.GetInfoStringForDetail();
                // ResetPosition brings the scroll view back to its start so each new skill text is
                // shown from the beginning.
                skillInfoScrollView.ResetPosition();
            }
            else
            {
                plateSprite.gameObject.SetActive(false);
                skillInfoLabel.gameObject.SetActive(false);
            }
        }

        hp.text = GetParamString(resultData.accs.hp);
        atk.text = GetParamString(resultData.accs.offense);
        def.text = GetParamString(resultData.accs.defense);
        agi.text = GetParamString(resultData.accs.agility);

        // Level and maximum are split across two labels: level 10 with max 40 shows "Lv10/"
        // followed by "40".
        lv.text = string.Format("Lv{0}/", resultData.accs.level);
        maxLv.text = resultData.accs.maxlevel.ToString();
        // The awakening count picks the sprite by name, so awake 2 selects "revo_2".
        awakeSprite.spriteName = string.Format("revo_{0}", resultData.accs.awake);

        StartEffect();
    }

    /// <summary>
    /// Formats a stat change with NGUI color tags: 0 gives "0", 5 gives "[FF0000]+5[-]" and -3
    /// gives "[BCF1FFFF]-3[-]". Only positive values get an added plus sign; negative values keep
    /// their own minus.
    /// </summary>
    string GetParamString(int param)
    {
        if (param == 0) {
            return param.ToString();
        }
        else if (param > 0) {
            return string.Format("[FF0000]+{0}[-]", param);
        }

        return string.Format("[BCF1FFFF]{0}[-]", param);
    }

    /// <summary>
    /// The parent answers COMPLETE by reopening the base view, whose ACTIVATE then hides this view.
    /// </summary>
    public void OnTapClose()
    {
        if (eventCallback != null) {
            eventCallback(ChangeRarity.VIEWEVENT.COMPLETE, null);
        }
    }

    void StartEffect(OnFinishedEffectCallback callback = null)
    {
        StartCoroutine(CoPlayEffect(callback));
    }

    /// <summary>
    /// The mask is enabled for the whole animation and disabled afterwards, and the animation
    /// object is hidden again once WaitForAnimation returns. The optional callback runs last;
    /// OnLoadAsset starts the effect without one.
    /// </summary>
    IEnumerator CoPlayEffect(OnFinishedEffectCallback callback)
    {
        effectMask.SetActive(true);

        effectAnim.gameObject.SetActive(true);
        MonoSingleton<SoundManager>.instance.PlaySE("91");
        yield return new WaitForAnimation(effectAnim);
        effectAnim.gameObject.SetActive(false);

        effectMask.SetActive(false);

        if (callback != null) {
            callback();
        }
    }
}
