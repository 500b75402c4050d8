using UnityEngine;

/// <summary>
/// The domains, versions and store addresses the client talks to. The first Replace of a domain sets
/// its default (Boot does it); later ones (the server's version answer) replace it for the session,
/// and Restore brings the defaults back.
/// </summary>
public class SystemSetting : MonoSingleton<SystemSetting>
{
	private string defDomain, defImgDomain, defChatUrl;
	private string _domain, _imgDomain, _chaturl;

	public string domain { get { return _domain; } }
	public string imgDomain { get { return _imgDomain; } }
	public string chaturl { get { return _chaturl; } }

	/// <summary>The client version sent in each request header and used in the atlas paths.</summary>
	public string version { get { return Application.version; } }
	/// <summary>The application's version as shown to the player.</summary>
	public string bundleVersion { get { return Application.version; } }

	public string androidMarketUrl;
	public string iOSMarketUrl;
	public string androidReviewUrl;
	public string iOSReviewUrl;
	public float webViewOffsetLeft;
	public float webViewOffsetTop;
	public float webViewOffsetRight;
	public float webViewOffsetBottom;
	public bool isUseChatAPI;

	/// <summary>
	/// The web view's margins in screen pixels (left, top, right, bottom): the offsets are in the UI
	/// root's units, scaled by the screen height over the root's height.
	/// </summary>
	public int[] GetWebviewMargins(UIRoot root)
	{
		float scale = root != null && root.activeHeight > 0 ? (float)Screen.height / root.activeHeight : 1f;
		return new int[]
		{
			Mathf.RoundToInt(webViewOffsetLeft * scale),
			Mathf.RoundToInt(webViewOffsetTop * scale),
			Mathf.RoundToInt(webViewOffsetRight * scale),
			Mathf.RoundToInt(webViewOffsetBottom * scale),
		};
	}

	public void ReplaceDomain(string url)
	{
		if (defDomain == null) defDomain = url;
		_domain = url;
	}

	public void ReplaceImgDomain(string url)
	{
		if (defImgDomain == null) defImgDomain = url;
		_imgDomain = url;
	}

	public void ReplaceChatUrl(string url)
	{
		if (defChatUrl == null) defChatUrl = url;
		_chaturl = url;
	}

	public void Restore()
	{
		_domain = defDomain;
		_imgDomain = defImgDomain;
		_chaturl = defChatUrl;
	}
}
