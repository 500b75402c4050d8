/*
 * Drives the shop top screen: OnStartScene requests "shop/top/", OnReceiveShopTop turns the
 * response into topData and queues assets on the loader, and OnLoadAsset fills the UI once they
 * finish loading. The main panel stays hidden from Awake until OnLoadAsset, which also hides the
 * loading indicator that OnStartScene shows. OnLoadAsset reads topData, so it must run after
 * OnReceiveShopTop. The button handlers open the expand scene, show or hide the help popup, or
 * return to MyPage.
 */
using System.Collections;
using System.Collections.Generic;
using Shop;
using UnityEngine;

namespace Shop
{
public class Shop : MonoBehaviour
{
    public void OnClickExpand()
    {
        MonoSingleton<SceneManager>.instance.AddScene(SceneId.ShopExpandLimit, null);
    }

    public void OnClickHelp()
    {
        premiumLoginBonusDescPopup.SetActive(true);
    }

    public void OnClickClose()
    {
        premiumLoginBonusDescPopup.SetActive(false);
    }

    public void OnBackKey()
    {
        MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage, null);
    }

	void Awake()
	{
		// Kept hidden until OnLoadAsset has set textures and labels, so a half-filled screen is
		// never visible.
		main.gameObject.SetActive(false);
	}

	public void OnStartScene(object param)
	{		
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "shop/top/";
		service.onRecieveResponse += OnReceiveShopTop;
        service.isLoading = false;

		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading();
	}

    public void OnReceiveShopTop(ProtocolService.ProtocolServiceBase service)
	{       
		var responseParam = service.responseObject.param;
        this.topData = new ShopData.ShopTopData(responseParam);

        // Clearing drops assets queued on an earlier visit; the names added here must match the
        // names later passed to LoadObject in OnLoadAsset.
        this.loader.Clear();
        this.loader.Add("common_bg/common_bg_14");
        this.loader.Add(bgSpineAssetName);
        this.loader.Add(premiumLoginBonusAssetName);

        // The guide is parsed first because isFirstGuide decides whether a campaign voice is set
        // up; during the first guide no voice is created.
        this.tutorialGuide.ParseFirstGuide(this.loader, responseParam);

        if (!this.tutorialGuide.isFirstGuide) {
            object lastTopCpObject;
            if (responseParam.TryGetValue("cpvoice", out lastTopCpObject))
            {
                this.campaignVoice = new CampaignVoice(Footer.TYPE.SHOP, lastTopCpObject as IDictionary<string, object>, this.loader);
            }
        }

        // Set replaces any earlier onLoad handler, so OnLoadAsset runs once for this load.
        EventDelegate.Set(this.loader.onLoad, this.OnLoadAsset);
        this.loader.Load();
    }

    /// <summary>
    /// Each button is initialised in OnLoadAsset with the status topData reports for its own
    /// ShopType.
    /// </summary>
    [SerializeField]
    private List<GotoShopButton> gotoButtons = new List<GotoShopButton>();

    public void OnLoadAsset()
    {
        this.bgTexture.mainTexture = this.loader.LoadObject("common_bg/common_bg_14", "bg.png") as Texture2D;

		// The background spine is built only once; on later loads the existing one is kept.
		if (!this.spine.created) 
		{
            var data = SpineUtility.Load(new SpineUtility.SpineAssetDirect(bgSpineAssetName, "motion"), loader);
			this.spine.Create(data, "UIback", null);
		}

        this.premiumLoginBonusTexture.mainTexture = this.loader.LoadObject(premiumLoginBonusAssetName, "premium_login_bonus.png") as Texture;

        this.tutorialGuide.OnLoadFirstGuide(this.loader);

        this.main.gameObject.SetActive(true);

        // The label is hidden when chargeCpText is null or empty.
        this.chargeCampaignLabel.gameObject.SetActive(!string.IsNullOrEmpty(this.topData.chargeCpText));
        this.chargeCampaignLabel.text = this.topData.chargeCpText;

        if (!string.IsNullOrEmpty(this.topData.packBannerUrl))
        {
            this.imageLoader.LoadTexture(this.packBanner, this.topData.packBannerUrl);
        }

        // The remaining-time text decides whether the event panel is shown; the event banner is
        // loaded only in that case.
        if (!string.IsNullOrEmpty(this.topData.eventRemainTxt))
        {
            this.eventPanel.SetActive(true);
            this.eventTimeLabel.text = this.topData.eventRemainTxt;
            this.imageLoader.LoadTexture(this.eventBanner, this.topData.eventBannerUrl);
        }
        else
        {
            this.eventPanel.SetActive(false);
        }       

        this.gotoButtons.ForEach(b => b.Init(this.topData.GetStatusOf(b.ShopType)));

        this.remainPremium.SetActive(this.topData.isRemainPremium);
        if (this.topData.isRemainPremium)
        {
            this.remainLabel.text = Localization.Format("SHOP_YEN_FORMAT", this.topData.remainPrice);
        }

        // The first guide takes precedence, so the campaign voice plays only when no guide is
        // running.
        if (this.tutorialGuide.isFirstGuide)
        {
            this.tutorialGuide.StartFirstGuide(0, false);
        }
        else if (this.campaignVoice != null)
        {
            this.campaignVoice.OnLoadAsset(this.loader);
        }

        MonoSingleton<SceneManager>.instance.HideLoading();       
    }

     public UILabel remainLabel;

    [SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private ImageLoader imageLoader;

	[SerializeField]
	private GameObject main;

	[SerializeField]
	private UITexture bgTexture;

	[SerializeField]
	private SpineUtility spine;

    [SerializeField]
    private UILabel chargeCampaignLabel;

    [SerializeField]
    private UITexture packBanner;

    [SerializeField]
    private GameObject eventPanel;

    [SerializeField]
    private UILabel eventTimeLabel;

    [SerializeField]
    private UITexture eventBanner;

    [SerializeField]
    private GameObject remainPremium;

    [SerializeField]
    private GameObject premiumLoginBonusDescPopup;

    [SerializeField]
    private UITexture premiumLoginBonusTexture;

    [SerializeField]
    private TutorialGuide tutorialGuide;

    private ShopData.ShopTopData topData;

    private CampaignVoice campaignVoice;

    /// <summary>
    /// Used both to queue and to read back the asset, so both uses stay in step.
    /// </summary>
    private const string premiumLoginBonusAssetName = "common/notice/premium_login_bonus";
    private const string bgSpineAssetName = "common_bg/spine/common";
}
}
