/*
 * Requests a rarity change for one card from the server and, on success, shows the changed card's
 * stats, skills, abilities and illustration, then plays a sparkle effect. Init must run first,
 * because it stores the event callback and builds the icon asset helper on the shared loader. Show
 * sends the request. OnReceiveResponse either reports ERROR or queues the asset bundles.
 * OnLoadAsset reads resultData and the loaded assets, so it has to run after both the response and
 * the load. Listeners get ACTIVATE when the screen is filled and COMPLETE when close is tapped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChangeRarityResult : PopupParentInterface
{
    [SerializeField]
    private AssetBundleLoader loader;

    [SerializeField]
    private CharacterIconBase charIcon;   // キャラアイコン
    [SerializeField]
    private SpineUtility bgSpine;         // 背景レアリティ特効演出用のspine
    [SerializeField]
    private UI2DSprite maskSprite;        // 立ち絵マスク用sprite
    [SerializeField]
    private UITexture charTexture;        // 立ち絵テクスチャ
    [SerializeField]
    private UILabel charWord;             // キャラの一言
    [SerializeField]
    private UILabel charName;             // キャラ名
    [SerializeField]
    private UILabel lv;                   // Lv
    [SerializeField]
    private UILabel maxLv;                // MaxLv
    [SerializeField]
    private UILabel hp;                   // HP
    [SerializeField]
    private UILabel atk;                  // ATK
    [SerializeField]
    private UILabel def;                  // DEF
    [SerializeField]
    private UILabel agi;                  // 素早さ

    [SerializeField]
    private List<CompositionResultItem> abilities;
    [SerializeField]
    private List<CompositionResultItem> skills;

    [SerializeField]
    private Animator effectAnim;          // 合成時キラキラエフェクト用Animator
    [SerializeField]
    private GameObject effectMask;        // 合成時エフェクト用マスクオブジェクト

    /// <summary>
    /// Every call site checks this for null, so the view also works when no listener is set.
    /// </summary>
    ChangeRarity.OnViewEventCallback eventCallback = null;
    /// <summary>
    /// Built on the same loader, so the icon assets load in the same Load call as the other
    /// bundles.
    /// </summary>
    CharacterIconAsset charAsset = null;

    /// <summary>
    /// Set by OnReceiveResponse and read by OnLoadAsset. It is null until the first response
    /// arrives.
    /// </summary>
    ChangeRarityData.Result resultData = null;

    public bool isActive
    {
        get { return this.gameObject.activeSelf; }
    }

    public void Awake()
    {
    }

    public void Init(ChangeRarity.OnViewEventCallback callback)
    {
        this.gameObject.SetActive(false);
        this.eventCallback = callback;
        this.charAsset = new CharacterIconAsset(this.loader);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// The request's own loading flag is off, and the scene-wide connect indicator is shown
    /// instead. It is hidden again on the error path and at the end of OnLoadAsset.
    /// </summary>
    public void Show(string id)
    {
        var service = new ProtocolService.DefaultService();
        service.url = "card/cardgodup/";
        service.request.param.Add("cid", id);
        service.onRecieveResponse += this.OnReceiveResponse;
        service.isLoading = false;
        ProtocolManager.Request(service);

        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
    }

    private void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
    {
        resultData = new ChangeRarityData.Result(service.responseObject.param);

        // A non-zero status is treated as failure. The message goes out as ERROR and no assets are
        // queued.
        if (resultData.status != 0) {
            MonoSingleton<SceneManager>.instance.HideLoading(0.0f);
            if (eventCallback != null) {
                eventCallback(ChangeRarity.VIEWEVENT.ERROR, resultData.message);
            }
            return;
        }

        // Clearing drops bundles from earlier calls, so this load holds only this card's
        // background effect and illustration.
        loader.Clear();
        loader.Add("common/char_bg_effect_1");
        loader.Add("char_illust/" + resultData.card.mid);

        this.charAsset.AddLoadMasterId(resultData.card.mid);

        this.loader.Load(true);

        return;
    }

    public void OnLoadAsset()
    {
        charIcon.Init(resultData.card, charAsset);

        // Level and max level use two labels, so level 30 of 50 shows "Lv.30/" followed by "50".
        lv.text = string.Format("Lv.{0}/", resultData.card.level);
        maxLv.text = resultData.card.maxlevel.ToString();
        hp.text = resultData.card.hp.ToString();
        atk.text = resultData.card.offense.ToString();
        def.text = resultData.card.defense.ToString();
        agi.text = resultData.card.agility.ToString();

        // Without master data, the word and name fall back to "--".
        if (resultData.card.master != null) {
            charWord.text = resultData.card.master.byword;
            charName.text = resultData.card.master.name;
        } else {
            charWord.text = "--";
            charName.text = "--";
        }

        // Slots beyond the card's skill count are hidden. With 3 slots and 2 skills, slots 0 and 1
        // are filled and slot 2 is hidden. Skills beyond the slot count are not shown.
        for (int index = 0; index < skills.Count; ++index) {
            if (index < resultData.card.skills.Count) {
                skills[index].gameObject.SetActive(true);
                skills[index].master = resultData.card.skills[index].master;
            } else {
                skills[index].gameObject.SetActive(false);
            }
        }

        for (int index = 0; index < abilities.Count; ++index) {
            if (index < resultData.card.abilities.Count) {
                abilities[index].gameObject.SetActive(true);
                abilities[index].master = resultData.card.abilities[index].master;
            } else {
                abilities[index].gameObject.SetActive(false);
            }
        }

        // ACTIVATE is sent just before the view itself becomes active.
        if (eventCallback != null) {
            eventCallback(ChangeRarity.VIEWEVENT.ACTIVATE, null);
        }
        this.gameObject.SetActive(true);

        // 背景の色
        if (resultData.card.master != null && resultData.card.master.type == MasterData.Character.TYPE.NORMAL) {
            // Runs only for NORMAL-type masters. The flag passed to CharRarityName is true when
            // the card's rarity differs from its master's base rarity.
            string charAttrStr = CommonAtlasSprite.AttrName(resultData.card.attr);
            string charColorStr = CommonAtlasSprite.CharRarityName(resultData.card.rare, resultData.card.rare == resultData.card.master.rare ? false : true);

            string motion = string.Format("detail_{0}_{1}", charAttrStr, charColorStr);
            bgSpine.gameObject.SetActive(true);
            // Uses the char_bg_effect_1 bundle queued in OnReceiveResponse, so that bundle must
            // already be loaded.
            bgSpine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("common/char_bg_effect_1", "motion"), loader), string.Empty, SpineUtility.spineShaderame);
            bgSpine.sortingOrder = 3;
            bgSpine.SetAnimation(motion, true);
            maskSprite.gameObject.SetActive(true);
            // Each call creates a new mask material. stencilNumber is set only if the shader has
            // that property.
            maskSprite.material = new Material(Shader.Find(SpineUtility.spriteMaskShaderame));
            if (maskSprite.material.HasProperty("stencilNumber")) {
                maskSprite.material.SetInt("stencilNumber", 1);
            }
        } else {
            // Other character types, or a missing master, get neither the spine background nor the
            // mask.
            bgSpine.gameObject.SetActive(false);
            maskSprite.gameObject.SetActive(false);
        }

        // キャラ立ち絵
        charTexture.mainTexture = this.loader.LoadObject("char_illust/" + resultData.card.mid , "N.png") as Texture2D;

        MonoSingleton<SceneManager>.instance.HideLoading(0.0f);

        // 演出再生
        this.StartEffect();
    }

    /// <summary>
    /// Only notifies the listener. The view does not hide itself here.
    /// </summary>
    public void OnTapClose()
    {
        if (eventCallback != null) {
            eventCallback(ChangeRarity.VIEWEVENT.COMPLETE, null);
        }
    }

    /// 合成演出開始
    private delegate void OnFinishedEffectCallback();
    /// <summary>
    /// The callback is optional, and OnLoadAsset starts the effect without one.
    /// </summary>
    private void StartEffect(OnFinishedEffectCallback callback = null)
    {
        StartCoroutine(CoPlayEffect(callback));
    }

    /// 合成開始演出
    private IEnumerator CoPlayEffect(OnFinishedEffectCallback callback)
    {
        // The mask and animator stay visible until WaitForAnimation finishes on effectAnim. Then
        // both are hidden before the callback runs.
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
