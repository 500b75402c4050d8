// Stand-in for the unity-webview plug-in (gree): WebViewObject, a native web view over the game's screen.
using UnityEngine;

/// <summary>
/// Keeps what the game asks of the web view (its callbacks, the page asked for, margins, shown or not);
/// no page is drawn. A loaded page is reported to the load callback, as the native view does.
/// </summary>
public class WebViewObject : MonoBehaviour
{
	public delegate void Callback(string msg);

	Callback onJS, onError, onLoaded;

	public string url { get; private set; }
	public bool visibility { get; private set; }
	public int marginLeft { get; private set; }
	public int marginTop { get; private set; }
	public int marginRight { get; private set; }
	public int marginBottom { get; private set; }

	public void Init(Callback cb = null, bool transparent = false, string ua = "", Callback err = null, Callback ld = null, bool enableWKWebView = false)
	{
		onJS = cb;
		onError = err;
		onLoaded = ld;
	}

	public void LoadURL(string url)
	{
		this.url = url;
		if (string.IsNullOrEmpty(url)) { if (onError != null) onError("empty url"); }
		else if (onLoaded != null) onLoaded(url);
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		marginLeft = left;
		marginTop = top;
		marginRight = right;
		marginBottom = bottom;
	}

	public void SetVisibility(bool v)
	{
		visibility = v;
	}
}
