/*
 * Drives the guild battle result scene. OnStartScene requests the result, and OnReceiveResult
 * parses it into finishData and queues the background, the win effect and one spine asset per
 * shown character on the loader. OnLoadAsset then shows the panel with rank, points, fame, the
 * looping win effect and idle characters. finishData is set before the load starts and read in
 * OnLoadAsset, so OnLoadAsset relies on OnReceiveResult having run first; OnTap leaves for MyPage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GuildBattle
{
public class GuildBattleFinish : MonoBehaviour
{
    [SerializeField]
    private AssetBundleLoader   loader;
    [SerializeField]
    private GameObject          mainPanel;
    [SerializeField]
    private UITexture           bgTexture;
    [SerializeField]
    private List<SpineContainer>    spines = new List<SpineContainer>();

    [SerializeField]
    private SpineUtility        spineEffect;
    [SerializeField]
    private UISprite            rankSprite;
    [SerializeField]
    private UILabel             scoreLabel;
    [SerializeField]
    private UILabel             fameLabel;

    private BattleFinish        finishData;
    /// <summary>
    /// Background id; with 64 both the queued and the loaded path are battle_bg/battle_bg_64.
    /// </summary>
    private int groundId        = 64;

    private void Awake()
    {
        // Hidden until the assets are ready.
        mainPanel.SetActive(false); 
    }

    public void OnStartScene(object param)
    {
        ProtocolService.DefaultService _method = new ProtocolService.DefaultService();
        _method.url = "guildbattle/result/";
        _method.onRecieveResponse += OnReceiveResult;
        _method.isLoading = false;

        // The overlay stays up through the request and the asset load and is hidden only in
        // OnLoadAsset.
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        ProtocolManager.Request(_method);
    }

    private void OnReceiveResult(ProtocolService.ProtocolServiceBase service)
    {
        finishData = new BattleFinish(service.responseObject.param);

        loader.Clear();
        loader.Add("battle_bg/battle_bg_" + groundId);
        loader.Add("guild/battle/win");
        // Only the first min(spines.Count, chara.Count) containers get an asset; e.g. 4 containers
        // and 3 characters queue 3.
        for (int i = 0; i < spines.Count; i++)
        {
            SpineContainer _container = spines[i];
            if (i < finishData.chara.Count)
            {
                _container.spine.SetAsset("char", finishData.chara[i].mid, "motion");
                loader.Add(_container.spine.asset.assetName);
            }
        }
        loader.Load(true);
    }

    public void OnLoadAsset()
    {
        MonoSingleton<SceneManager>.instance.HideLoading();
        mainPanel.SetActive(true);
        bgTexture.mainTexture = loader.LoadObject("battle_bg/battle_bg_" + groundId, "bg.png") as Texture2D;
        // Rank picks the sprite, e.g. rank 2 gives common_text_2; MakePixelPerfect then sizes it
        // to that sprite.
        rankSprite.spriteName = "common_text_" + finishData.rank;
        rankSprite.MakePixelPerfect();
        scoreLabel.text = string.Format("{0}pt", finishData.point);
        fameLabel.text = finishData.fame.ToString();

        spineEffect.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("guild/battle/win", "skeleton"), loader), string.Empty);
        spineEffect.sortingOrder = 1;
        spineEffect.SetAnimation("guildwin02", true);
        // Mirrors the loop in OnReceiveResult: containers with a character are shown and built
        // from the loaded asset, the rest are hidden.
        for (int i = 0; i < spines.Count; i++)
        {
            SpineContainer _container = spines[i];
            if (i < finishData.chara.Count)
            {
                _container.gameObject.SetActive(true);
                _container.spine.LoadAsset(loader);
                _container.spine.Create(string.Empty);
                _container.spine.sortingOrder = _container.order;
                _container.spine.SetAnimation(CHRANIM.IDLE, true);
                // A random speed between 0.8 and 1.2 keeps the characters' idle animations out of
                // step with each other.
                _container.spine.timeScale = UnityEngine.Random.Range(0.8f, 1.2f);
            }
            else
            {
                _container.gameObject.SetActive(false);
            }
        }
    }

    public void OnTap()
    {
        MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
    }
}
}
