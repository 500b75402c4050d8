/*
 * Asks the server for the image URL of the image type given in BootParam, loads that image into a
 * scrollable texture, and closes itself if no URL comes back. OnStartScene sends the request and
 * shows the loading overlay. The response handler queues the URL in the loader and, once it has
 * loaded, applies the texture and hides the overlay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 画像ビューワー.
/// </summary>
public class ImageViewer : MonoBehaviour
{
	/// <summary>
	/// 起動情報.
	/// </summary>
	public class BootParam
	{
		public TYPE type;

		public BootParam(TYPE type)
		{
			this.type = type;
		}
	}

	/// <summary>
	/// 画像ローダー.
	/// </summary>
	[SerializeField]
	private ImageLoader loader;

	/// <summary>
	/// テクスチャ.
	/// </summary>
	[SerializeField]
	private UITexture texture;

	/// <summary>
	/// スクロールビュー.
	/// </summary>
	[SerializeField]
	private UIScrollView scrollView;


	private BootParam bootParam;

	/// <summary>
	/// 対象テクスチャURL.
	/// </summary>
	private string url;


	/// <summary>
	/// 起動時.
	/// </summary>
	/// <param name="param">渡されたもの</param>
	private void OnStartScene(object param)
	{
		// param must be a BootParam, otherwise the cast throws InvalidCastException.
		this.bootParam = (BootParam)param;

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "announce/image/";
		// The type is sent as its integer in text form, for example ROOKIE_RANKING becomes "1".
		service.request.param.Add("type",((int)this.bootParam.type).ToString());
		service.onRecieveResponse += (response) =>
		{
			object objUrl;
			IDictionary<string, object> param = response.responseObject.param;
			if(param.TryGetValue("url", out objUrl))
			{
				this.url = objUrl.ToString();
			}

			// A missing or empty url hides the overlay and closes the viewer.
			if ( string.IsNullOrEmpty( this.url ) )
			{
				MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
				this.OnClose();
			}
			else
			{
				// The URL is queued before Load, so the onLoad callback can apply the loaded
				// texture and reset the scroll position.
				this.loader.Add(this.url);
				loader.onLoad.Add(new EventDelegate(()=>{
					loader.LoadTexture(this.texture, this.url, true);
					this.scrollView.ResetPosition();
					MonoSingleton<SceneManager>.instance.HideLoading(0f, false);}));
				loader.Load();
			}
		};
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	/// <summary>
	/// 画像ビューワーを閉じます.
	/// </summary>
	public void OnClose()
	{
		// The scene is removed by its fixed ImageViewer id.
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.ImageViewer);
	}

	/// <summary>
	/// 画像タイプ
	/// </summary>
	public enum TYPE
	{
		NONE = 0,
		ROOKIE_RANKING = 1,
	}
}
