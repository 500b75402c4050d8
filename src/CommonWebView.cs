using UnityEngine;

/// <summary>
/// The web page scene (terms, help, gacha rates). Opened with a BootParam: a page kind and id, or a
/// direct url, and a title. onOpen is called once the page is open; OnClickClose removes the scene.
/// </summary>
public class CommonWebView : MonoBehaviour
{
	public enum TYPE
	{
		NONE,
		HELP,
		GACHARATE,
	}

	public delegate void OnOpen();

	public class BootParam
	{
		public TYPE type;
		public int urlid;
		public int subid;
		public string title;
		public string directUrl;
		public OnOpen onOpen;

		public BootParam(TYPE type = TYPE.NONE, int urlid = 0, int subid = 0, string title = null, string directUrl = null)
		{
			this.type = type;
			this.urlid = urlid;
			this.subid = subid;
			this.title = title;
			this.directUrl = directUrl;
		}
	}

	[SerializeField] private UILabel titleLabel;

	private BootParam bootParam;

	/// <summary>The address of the page shown.</summary>
	public string url { get; private set; }

	private void OnStartScene(object param)
	{
		bootParam = param as BootParam ?? new BootParam();
		if (string.IsNullOrEmpty(bootParam.directUrl) && bootParam.type != TYPE.NONE)
		{
			// A help or rates page: the server names its address and title by type and id, as for the inquiry form.
			var service = new ProtocolService.DefaultService();
			service.url = "announce/url/";
			service.request.param.Add("type", (int)bootParam.type);
			service.request.param.Add("urlid", bootParam.urlid);
			service.request.param.Add("subid", bootParam.subid);
			service.onRecieveResponse += OnReceiveUrl;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
			return;
		}
		Open(bootParam.directUrl, bootParam.title);
	}

	private void OnReceiveUrl(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		object url, title;
		var param = service.responseObject.param;
		param.TryGetValue("url", out url);
		param.TryGetValue("title", out title);
		Open(url as string, bootParam.title ?? title as string);
	}

	private void Open(string directUrl, string title)
	{
		url = string.IsNullOrEmpty(directUrl) ? string.Empty : CommonURL.Filter(directUrl);
		if (titleLabel != null) titleLabel.text = title ?? string.Empty;
		MonoSingleton<CommonDebugWindow>.instance.AddMessage("WebView: " + url);
		if (bootParam.onOpen != null) bootParam.onOpen();
	}

	public void OnClickClose()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.CommonWebView);
	}
}
