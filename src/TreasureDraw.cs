/*
 * Scene controller for the treasure draw screen. OnStartScene requests the treasure state. The
 * response picks the ticket or result view by status, lets that view queue its assets on the
 * shared loader, adds the background and starts loading. OnLoadAsset then sets the background,
 * reveals the main panel and the active view, and hands the loader to that view. Return changes to
 * the scene named in the boot parameters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TreasureDraw : MonoBehaviour
{
	/// <summary>
	/// These values match the response "status" field.
	/// </summary>
	private enum VIEWTYPE
	{
		TICKET = 1,
		RESULT = 2,
	}

	public class BootParam
	{
		public SceneId returnSceneId = SceneId.Colosseum;
	}
	
	[SerializeField] private AssetBundleLoader loader = null;
	[SerializeField] private GameObject main = null;
	[SerializeField] private UILabel titleLabel = null;
	[SerializeField] private UITexture bgTexture = null;
	[SerializeField] private TreasureDrawViewTicket ticketView = null;
	[SerializeField] private TreasureDrawViewResult resultView = null;
	
	private BootParam bootParam = null;
	private TreasureDrawView activeView = null;

	private void Awake()
	{
		// Everything starts hidden so that nothing shows before the response and the assets
		// arrive.
		main.gameObject.SetActive(false);
		ticketView.gameObject.SetActive(false);
		resultView.gameObject.SetActive(false);
	}

	public void OnStartScene(object param)
	{
		bootParam = param as BootParam;
		// A missing or differently typed param falls back to the defaults, which return to the
		// Colosseum scene.
		if(bootParam == null)
		{
			bootParam = new BootParam();
		}
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "colosseum/treasure/";
		service.onRecieveResponse += OnReceiveResponse;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading();
	}

	private void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;

		object obj;
		// If status is absent, the ticket view is used. For example, "2" selects the result view,
		// while "1" or any other number selects the ticket view.
		VIEWTYPE status = VIEWTYPE.TICKET;
		if(param.TryGetValue("status", out obj))
		{
			status = (VIEWTYPE)int.Parse(obj.ToString());
		}

		if(status == VIEWTYPE.RESULT)
		{
			titleLabel.text = Localization.Get("CLSM_TREASURE_ANNOUNCE");
			activeView = resultView;
		}
		else
		{
			titleLabel.text = Localization.Get("CLSM_TREASURE");
			activeView = ticketView;
		}
		// Clearing before the view queues its items keeps entries from an earlier load out of this
		// one.
		loader.Clear();
		activeView.OnReceiveResponse(loader, param);
		loader.Add("common_bg/common_bg_18");
		loader.Load();
	}

	public void OnLoadAsset()
	{
		// The bundle name must match the one added in OnReceiveResponse.
		bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_18", "bg.png") as Texture2D;
		MonoSingleton<SceneManager>.instance.HideLoading();
		main.gameObject.SetActive(true);
		activeView.gameObject.SetActive(true);
		activeView.OnLoadAsset(loader);
	}

	public void OnTapReturn()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(bootParam.returnSceneId);
	}
}
