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
		url = string.IsNullOrEmpty(bootParam.directUrl) ? string.Empty : CommonURL.Filter(bootParam.directUrl);
		if (titleLabel != null) titleLabel.text = bootParam.title ?? string.Empty;
		MonoSingleton<CommonDebugWindow>.instance.AddMessage("WebView: " + url);
		if (bootParam.onOpen != null) bootParam.onOpen();
	}

	public void OnClickClose()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.CommonWebView);
	}
}
