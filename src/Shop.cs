/*
 * Shop top scene. OnStartScene requests shop/top/ and shows the connect loading screen.
 * OnReceiveShopTop parses the response into topData, queues the background, currency
 * illustrations, premium bonus image, first-guide assets and optional campaign voice on one
 * loader, and starts the load. OnLoadAsset then assigns the textures, fills labels, banners and
 * shop buttons from topData, and starts either the first guide or the campaign voice before hiding
 * loading. The remaining handlers toggle the premium bonus popup and navigate away.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Shop : MonoBehaviour {

	[SerializeField]
	private AssetBundleLoader loader;
	[SerializeField]
	private ImageLoader imageLoader;

	[SerializeField]
	private GameObject main;
	[SerializeField]
	private UITexture bgTexture;
	[SerializeField]
	private List<GotoShopButton> gotoButtons = new List<GotoShopButton>();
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
	public UILabel remainLabel;

	private ShopData.ShopTopData topData;

	const string premiumLoginBonusAssetName = "common/notice/premium_login_bonus";
	[SerializeField]
	private GameObject premiumLoginBonusDescPopup;
	[SerializeField]
	private UITexture premiumLoginBonusTexture;

	[SerializeField]
	private UITexture gemTexture;
	[SerializeField]
	private UITexture gemMask;
	[SerializeField]
	private UITexture magicOreTexture;
	[SerializeField]
	private UITexture medalTexture;
	[SerializeField]
	private UITexture pieceTexture;

	[SerializeField]
	private TutorialGuide tutorialGuide;
	private CampaignVoice campaignVoice;

	void Awake() {
		// Main stays hidden until OnLoadAsset has assigned the textures and data, so a half-filled
		// screen is never shown.
		main.gameObject.SetActive(false);
	}

	public void OnStartScene(object param)
	{
		// Get Shop Data
		var service = new ProtocolService.DefaultService ();
		service.url = "shop/top/";
		service.onRecieveResponse += OnReceiveShopTop;
		// The connect loading screen shown below stays up through the response and the asset load,
		// until HideLoading at the end of OnLoadAsset.
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceiveShopTop(ProtocolService.ProtocolServiceBase service)
	{
		var param = service.responseObject.param;
		this.topData = new ShopData.ShopTopData(param);

		// The loader is cleared before queuing, so this load covers only the assets named here
		// plus whatever the guide and campaign voice add.
		this.loader.Clear();
		this.loader.Add("common_bg/common_bg_14");
		this.loader.Add("item_illust/300101");
		this.loader.Add("item_illust/300103");
		this.loader.Add("item_illust/300102");
		this.loader.Add("item_illust/300302");
		this.loader.Add(premiumLoginBonusAssetName);
		// The guide and the campaign voice receive the same loader and can queue onto it, so both
		// must run before Load is called.
		this.tutorialGuide.ParseFirstGuide(loader, param);
		object voice_param;
		// A campaign voice is created only when no first guide is pending and the response has
		// cpvoice; otherwise campaignVoice stays null.
		if(!this.tutorialGuide.isFirstGuide && param.TryGetValue("cpvoice", out voice_param)) {
			this.campaignVoice = new CampaignVoice(Footer.TYPE.SHOP, voice_param as IDictionary<string, object>, loader);
		}

		// EventDelegate.Set replaces existing onLoad handlers, so OnLoadAsset is the only callback
		// for this load.
		EventDelegate.Set(this.loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

	public void OnLoadAsset()
	{
		bgTexture.mainTexture = this.loader.LoadObject("common_bg/common_bg_14", "bg.png") as Texture2D;
		gemTexture.mainTexture = this.loader.LoadObject("item_illust/300101", "N.png") as Texture2D;
		// The mask uses the same illustration as the gem texture.
		gemMask.mainTexture = this.loader.LoadObject("item_illust/300101", "N.png") as Texture2D;
		magicOreTexture.mainTexture = this.loader.LoadObject("item_illust/300103", "N.png") as Texture2D;
		medalTexture.mainTexture = this.loader.LoadObject("item_illust/300102", "N.png") as Texture2D;
		pieceTexture.mainTexture = this.loader.LoadObject("item_illust/300302", "N.png") as Texture2D;
		this.premiumLoginBonusTexture.mainTexture = this.loader.LoadObject(premiumLoginBonusAssetName, "premium_login_bonus.png") as Texture;

		this.tutorialGuide.OnLoadFirstGuide(loader, false);

		main.gameObject.SetActive(true);

		// The label is shown only for non-empty campaign text; null or empty text hides it.
		chargeCampaignLabel.gameObject.SetActive (!string.IsNullOrEmpty (this.topData.chargeCpText));
		chargeCampaignLabel.text = this.topData.chargeCpText;

		// With no pack banner URL, no texture load is started and the banner keeps what it already
		// shows.
		if(!string.IsNullOrEmpty(this.topData.packBannerUrl))
		{
			this.imageLoader.LoadTexture(this.packBanner, this.topData.packBannerUrl);
		}

		// Only the remaining-time text decides whether the event panel appears; the banner URL is
		// used as given.
		if(!string.IsNullOrEmpty(this.topData.eventRemainTxt))
		{
			this.eventPanel.SetActive (true);
			this.eventTimeLabel.text = this.topData.eventRemainTxt;
			this.imageLoader.LoadTexture(this.eventBanner, this.topData.eventBannerUrl);
		} else {
			this.eventPanel.SetActive (false);
		}

		foreach(var button in gotoButtons)
		{
			// The second argument is true only for the GEM button while the gem shop is not
			// unlocked. It is false for every other button, and for GEM once isUnlockGemShop is
			// true.
			button.Init(this.topData.GetStatusOf(button.ShopType), button.ShopType == ShopData.SHOPTYPE.GEM ? !this.topData.isUnlockGemShop : false);
		}

		if(this.topData.isRemainPremium)
		{
			// For example, a remainPrice of 480 shows as ￥480. The label is only written when
			// premium remains, and the object is hidden otherwise.
			this.remainLabel.text = string.Format("￥{0}", this.topData.remainPrice);
		}
		this.remainPremium.SetActive(this.topData.isRemainPremium);

		// 最初のガイダンスがあれば優先
		if(this.tutorialGuide.isFirstGuide) {
			this.tutorialGuide.StartFirstGuide();
		} else if (this.campaignVoice != null) {
			this.campaignVoice.OnLoadAsset(loader);
		}

		// Loading is hidden last, after all content and the guide or voice have been started.
		MonoSingleton<SceneManager>.instance.HideLoading (0f);
	}

	public void OnClickExpand()
	{
		// The expand-limit scene is added on top of the shop rather than replacing it.
		MonoSingleton<SceneManager>.instance.AddScene (SceneId.ShopExpandLimit, null);
	}

	public void OnClickHelp()
	{
		this.premiumLoginBonusDescPopup.SetActive(true);
	}

	public void OnClickClose()
	{
		this.premiumLoginBonusDescPopup.SetActive(false);
	}

	public void OnBackKey()
	{
		// The back key replaces the scene with MyPage.
		MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.MyPage);
	}
}
