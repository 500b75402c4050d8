/*
 * Event popup scene that stays hidden until its data and assets arrive. OnStartScene sends a
 * request to home/event/ under the connect loading overlay, and the response handler clears and
 * restarts the asset loader. OnLoadAsset, run once the assets are loaded, hides the overlay and
 * shows the main panel, and OnPressClose removes the popup scene.
 */
using Commons;
using ProtocolService;
using System.Collections.Generic;
using UnityEngine;

public class MyPageEventPopup : MonoBehaviour
{
	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private GameObject main;

	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UITable table;

	[SerializeField]
	private UISlider slider;

	private void Awake()
	{
		this.main.SetActive(false);
	}

	public void OnStartScene(object param)
	{
		DefaultService service = new DefaultService
		{
			url = "home/event/",
			isLoading = false
		};
		service.onRecieveResponse += new ProtocolServiceBase.OnRecieveResponse(this.OnReceiveResponse);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		ProtocolManager.Request(service);
	}

	private void OnReceiveResponse(ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;
		this.loader.Clear();
		this.loader.Load(true);
	}

	public void OnLoadAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		this.main.SetActive(true);
	}

	public void OnPressClose()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.EventPopup);
	}
}
