/*
 * Runs the party menu scene. OnStartScene requests "party/top/" and uses the response to set the
 * BN edit lock, the convert button and the bonus label. It then loads the background texture and
 * spine through the shared loader, and shows the main view once loading ends. The StartupInfo boot
 * parameter can open a sub-scene automatically at that point. The button handlers open other
 * scenes through SceneManager, passing a cid or Composition.Param from startupInfo when one is
 * held. startupInfo is cleared after the automatic jump, so later manual clicks open sub-scenes
 * with no preselected card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Party : MonoBehaviour
{
	/// <summary>
	/// Boot parameter read in OnStartScene. The Composition.Param constructor fixes mode to
	/// COMPOSITION and leaves cid null; the other constructor leaves compParam null.
	/// </summary>
	public class StartupInfo
	{
		public MODE mode;
		public string cid;
		public Composition.Param compParam;
		public StartupInfo (MODE _mode, string _cid)
		{
			this.mode = _mode;
			this.cid = _cid;
		}
		public StartupInfo(Composition.Param param)
		{
			this.mode = MODE.COMPOSITION;
			this.compParam = param;
		}
	}
	/// <summary>
	/// Only modes with a case in the load-complete switch open a sub-scene; POSION has none there,
	/// so it only shows the main view.
	/// </summary>
	public enum MODE
	{
		SELL = 0,
		AMULET,
		POSION,
		COMPOSITION,
		CHARLIST,
		CHARA_AWAKE,
		EQUIP_AWAKE,
		EQUIPDETAIL,
	}

	/// <summary>
	/// total AssetBundleLoader.
	/// </summary>
	[SerializeField]
	AssetBundleLoader loader = null;
	
	/// <summary>
	/// Main object.
	/// </summary>
	[SerializeField]
	GameObject main = null;
	
	/// <summary>
	/// background Texture.
	/// </summary>
	[SerializeField]
	UITexture bgTexture = null;
	
	/// <summary>
	/// background Spine.
	/// </summary>
	[SerializeField]
	SpineUtility spine = null;

	/// <summary>
	/// Menu buttons.
	/// </summary>
	[SerializeField]
	GameObject menu = null;
	
	/// <summary>
	/// BN edit lock button.
	/// </summary>
	[SerializeField]
	Commons.LongTap bnEditLock = null;
	
	/// <summary>
	/// bonus Label.
	/// </summary>
	[SerializeField]
	UILabel bonusLabel = null;
	
	/// <summary>
	/// Convert carbuncle Button.
	/// </summary>
	[SerializeField]
	GameObject convertButton = null;
	
	/// <summary>
	/// Convert carbuncle Pop up.
	/// </summary>
	[SerializeField]
	UIPopup convertPopup = null;
	
	/// <summary>
	/// Convert carbuncle Message scrollView.
	/// </summary>
	[SerializeField]
	UIScrollView convertScrollView = null;
	
	/// <summary>
	/// Convert carbuncle Message.
	/// </summary>
	[SerializeField]
	UILabel convertMessage = null;
	
	/// <summary>
	/// confirm PopUP.
	/// </summary>
	[SerializeField]
	UIPopup confirmPopup = null;
	
	/// <summary>
	/// confirm message.
	/// </summary>
	[SerializeField]
	UILabel confirmMessage = null;

	/// <summary>
	/// start info.
	/// </summary>
	StartupInfo startupInfo;
	
	/// <summary>
	/// Campaign Voice.
	/// </summary>
	CampaignVoice campaignVoice = null;
	
	/// <summary>
	/// Convert succceded.
	/// </summary>
	bool convertSucceeded = false;
	
	/// <summary>
	/// bg spine asset name.
	/// </summary>
    const string bgSpineAssetName = "common_bg/spine/party";

    /// <summary>
    /// Main stays hidden until the party/top response has arrived and the background assets have
    /// loaded.
    /// </summary>
    void Awake()
    {
		// first, Main Hide.
		this.main.gameObject.SetActive (false);
	}

	/// <summary>
	/// On start scene.
	/// </summary>
	/// <param name="bootParam">Boot parameter.</param>
    void OnStartScene(object bootParam)
    {
		// footer camera.
		SceneManager.instance.GetFooter().SetActiveButtonFast(Footer.TYPE.PARTY);
 
		// boot parameter.
		startupInfo = bootParam as StartupInfo;
		
		// party top request.
        var request = new ProtocolService.DefaultService();
        // The response handler below does all setup; nothing after the request depends on its
        // result.
        request.url = "party/top/";

		// response.
        request.onRecieveResponse += (ProtocolService.ProtocolServiceBase response) =>
        {
            Dictionary<string, object> param = response.responseObject.param;
            
            // BN edit enable.
            object val;
            // A value of 1 disables the BN edit long-tap button and any other integer enables it.
            // A missing key leaves isEnabled unchanged, and non-numeric text throws in int.Parse.
            if (param.TryGetValue("bnedit_lock", out val))
            {
                bnEditLock.isEnabled = !(int.Parse(val.ToString()) == 1);
            }

			// Convert carbuncle.
			if (param.TryGetValue("convert_carbuncle", out val))
			{
				// The button shows only when convert_carbuncle is present; its message text is
				// prepared for convertPopup in OnClickConvert.
				convertButton.SetActive(true);
				IDictionary<string, object> convert = val as IDictionary<string, object>;
				if (convert.TryGetValue("message", out val))
				{
					convertMessage.text = val.ToString();
				}
			}
			else
			{
				convertButton.SetActive(false);
			}
            
            // bonus.
			string bonus = null;
			if (param.TryGetValue("comp_rate_info", out val))
			{
				bonus = val.ToString();
			}
            // A missing or empty comp_rate_info hides the bonus label instead of showing blank
            // text.
            if (!string.IsNullOrEmpty(bonus))
            {
                bonusLabel.gameObject.SetActive(true);
                bonusLabel.text = bonus;
            }
            else
            {
                bonusLabel.gameObject.SetActive(false);
            }
            
			// assets.
			loader.Clear ();
			// The queue is cleared first, so only these background assets and whatever
			// CampaignVoice adds to the same loader are loaded here.
			loader.Add("common_bg/common_bg_1");
			loader.Add(bgSpineAssetName);
			
			// Campaign Voice.
			if (param.TryGetValue ("cpvoice", out val)) {
				campaignVoice = new CampaignVoice(Footer.TYPE.PARTY, val as IDictionary<string, object>, loader);
			}

			// Loading start.
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
			
			// Load complete.
			EventDelegate.Set(loader.onLoad, () =>
			{
                // Both asset names must match the ones added to the loader above, or the lookups
                // find nothing.
                bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_1", "bg.png") as Texture2D;
					
                // The spine is created once per component, so re-entering the scene reuses the
                // existing background animation.
                if (!spine.created)
                {
					spine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect(bgSpineAssetName, "motion"), loader), "UIback", null, -1);
                }

				// Loading end.
				SceneManager.instance.HideLoading(0.0f, false);
				
				// Main Show.
				this.main.gameObject.SetActive (true);

				// 画面遷移から来た時の処理
				if (startupInfo != null) {
					// The handlers called here read startupInfo.cid and compParam, so this
					// dispatch must run before startupInfo is set to null.
					switch (startupInfo.mode) {
					case MODE.SELL:
						OnClickCharacterDisposal ();
						break;
					case MODE.AMULET:
						OnClickAccessory ();
						break;
					case MODE.COMPOSITION:
						OnClickComposition ();
						break;
					case MODE.CHARLIST:
						OnClickCharacterList ();
						break;
					case MODE.CHARA_AWAKE:
						OnClickAwake ();
						break;
					case MODE.EQUIP_AWAKE:
						// EQUIP_AWAKE opens Composition directly in accessory mode with awake on
						// and no cid.
						SceneManager.instance.AddScene(SceneId.Composition, new Composition.Param(null, Composition.MODE.ACCESSORY, Composition.AWAKE.ON));
						break;
					case MODE.EQUIPDETAIL:
						OnClickAccessory();
						break;
					}
					// Clearing startupInfo stops later button presses from reusing the boot cid or
					// compParam.
					startupInfo = null;
				}
				
				// Campaign Voice.
				if (campaignVoice != null) {
					campaignVoice.OnLoadAsset (loader, true);
				}
			});
			// onLoad is set before Load starts, so the completion callback is registered before
			// loading can finish.
			loader.Load (true);
		};
		// The overlay shown right after this call covers the wait for the response, and the asset
		// phase shows it again.
		request.isLoading = false;
		ProtocolManager.Request (request);

		// Loading start.
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
	}

	/// <summary>
	/// Convert carbuncle button profomation.
	/// </summary>
	public void OnClickConvert()
	{
		// Only a "yes" answer sends the convert request; any other answer closes the popup without
		// a request.
		convertPopup.Show(new UIPopup.Callback((obj) => {
			if (obj.ToString() == "yes")
			{
				var request = new ProtocolService.DefaultService();
				request.url = "card/convert/carbuncle/";

				// response.
				request.onRecieveResponse += (ProtocolService.ProtocolServiceBase response) =>
				{
					// Loading end.
					SceneManager.instance.HideLoading(0.0f, false);
					object val;
					IDictionary<string, object> param = response.responseObject.param;
					if (param.TryGetValue("status", out val))
					{
						// Only a status of "0" counts as success; a missing status is treated as
						// failure.
						convertSucceeded = val.ToString() == "0";
					}
					else
					{
						convertSucceeded = false;
					}
					if (param.TryGetValue("message", out val))
					{
						confirmMessage.text = val.ToString();
					}
					// The convert button is hidden only after the result popup closes, and only on
					// success, so a failed convert can be retried.
					confirmPopup.Show(new UIPopup.Callback((dummy) => {
						convertButton.SetActive(!convertSucceeded);
					}));
				};
				request.isLoading = false;
				ProtocolManager.Request (request);
		
				// Loading start.
				SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
			}
		}));
		// These run after Show so the message collider fits the text and the scroll view starts at
		// its top.
		convertMessage.ResizeCollider();
		convertScrollView.ResetPosition();
	}

	/// <summary>
	/// call party edit.
	/// </summary>
	public void OnClickPartyEdit ()
	{
		SceneManager.instance.ChangeScene(SceneId.PartyEdit, null);
	}
	
	/// <summary>
	/// call BN party edit.
	/// </summary>
	public void OnClickPartyBnEdit()
	{
		SceneManager.instance.ChangeScene(SceneId.PartyBnEdit, null);
	}

	/// <summary>
	/// character list.
	/// </summary>
	public void OnClickCharacterList()
	{
		// A cid is forwarded only when the boot parameter holds a non-empty one; otherwise the
		// list opens with a null parameter.
		if (startupInfo != null && !string.IsNullOrEmpty(startupInfo.cid))
		{
			SceneManager.instance.AddScene(SceneId.CharacterList, new CharacterList.BootParam(startupInfo.cid));
		}
		else
		{
			SceneManager.instance.AddScene(SceneId.CharacterList, null);
		}
	}
	
	/// <summary>
	/// character rarity change.
	/// </summary>
	public void OnClickChangeRarity()
	{
		SceneManager.instance.ChangeScene(SceneId.ChangeRarity, null);
	}

	/// <summary>
	/// Character disposal.
	/// </summary>
	public void OnClickCharacterDisposal()
	{
		// The cid string, which may be null or empty, is passed directly as the boot parameter.
		SceneManager.instance.AddScene(SceneId.CharacterDisposal, startupInfo == null ? null : startupInfo.cid);
	}
	
	/// <summary>
	/// Accessory.
	/// </summary>
	public void OnClickAccessory()
	{
		if (startupInfo != null && !string.IsNullOrEmpty(startupInfo.cid))
		{
			SceneManager.instance.AddScene(SceneId.AcceList, new AcceList.BootParam(startupInfo.cid));
		}
		else
		{
			SceneManager.instance.AddScene(SceneId.AcceList, null);
		}
	}
	
	/// <summary>
	/// alchemy
	/// </summary>
	public void OnClickAlchemy()
	{
		SceneManager.instance.AddScene(SceneId.Alchemy, null);
	}

	/// <summary>
	/// composition
	/// </summary>
	public void OnClickComposition()
	{
		// compParam takes priority over cid; with no startupInfo the scene gets null.
		object param = null;
		if (startupInfo != null) {
			if (startupInfo.compParam != null) {
				param = startupInfo.compParam;
			} else {
				param = startupInfo.cid;
			}
		}
		SceneManager.instance.AddScene(SceneId.Composition, param);
	}

	/// <summary>
	/// charaAwake
	/// </summary>
	public void OnClickAwake()
	{
		// A given compParam is reused after its mode is set to CHARACTER and awake to ON. Without
		// one, a new Param is built from cid, or from null when there is no startupInfo.
		if (startupInfo != null) {
			if (startupInfo.compParam != null) {
				Composition.Param param = startupInfo.compParam;
				param.mode = Composition.MODE.CHARACTER;
				param.awake = Composition.AWAKE.ON;
				SceneManager.instance.AddScene(SceneId.Composition, param);
			} else {
				SceneManager.instance.AddScene(SceneId.Composition, new Composition.Param(startupInfo.cid, Composition.MODE.CHARACTER, Composition.AWAKE.ON));
			}
		} else {
			SceneManager.instance.AddScene(SceneId.Composition, new Composition.Param(null, Composition.MODE.CHARACTER, Composition.AWAKE.ON));
		}
	}

	/// <summary>
	/// Return to My page.
	/// </summary>
	public void OnBackKey()
	{
		// Scene.
		SceneManager.instance.ChangeScene(SceneId.MyPage, null);
	}
}
