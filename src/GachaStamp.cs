/*
 * Runs the stamp card dialog. Show requests the card for the gacha's stamp id. The response clears
 * the bundle loader, fills the header texts, stamp entries, reset popup and image size, then loads
 * assets; OnLoadAsset then shows the dialog and fills the fixed stamp slots. A reset goes through
 * a confirm popup, a reset request, an optional asset reload and a result popup. OnClose releases
 * the images, bundles and loader cache.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaStamp : MonoBehaviour
{
	/// <summary>
	/// Header image size from the response. A missing key keeps the 400 by 100 default, and a
	/// non-numeric value makes int.Parse throw.
	/// </summary>
	private class ImageSize
	{
		public int width = 400;
		public int height = 100;

		public ImageSize(IDictionary<string, object> data)
		{
			object obj;
			if(data.TryGetValue("width", out obj)) {
				this.width = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("height", out obj)) {
				this.height = int.Parse(obj.ToString());
			}
		}
	}

	[SerializeField]
	private AssetBundleLoader loader;
	[SerializeField]
	private ImageLoader imageLoader;
	[SerializeField]
	private UITable table;
	[SerializeField]
	private UITexture headerTexture;
	[SerializeField]
	private UILabel headLabel;
	[SerializeField]
	private UILabel sheetLabel;
	[SerializeField]
	private UILabel bottomLabel;
	[SerializeField]
	private Commons.LongTap resetBtn;		// 長押し

	[SerializeField]
	private GachaStampPopup resetPopup;		// ポップアップ

	[SerializeField]
	private List<GachaStampItem> items = new List<GachaStampItem>();

	private string imageUrl;
	private List<GachaStampItem.Data> stampData = new List<GachaStampItem.Data>();

	/// <summary>
	/// Created once from the serialized loader and reused across shows.
	/// </summary>
	private BonusData.Loaders loaders;

	// リセットガチャ実行後のポップアップ
	private GachaStampPopup.Data resultPopData;

	// リセット前確認のポップアップ
	private GachaStampPopup.Data resetPopData;

	// 表示しているスタンプID
	private int currentStampId;

	private ImageSize imageSize;

	/// <summary>
	/// ダイアログ表示
	/// </summary>
	public void Show(GachaData.Gacha data)
	{
		this.currentStampId = data.stampId;

		if(this.loaders == null) {
			this.loaders = new BonusData.Loaders(this.loader);
		}

		// Cleared before the request so that the response appends to an empty list.
		this.stampData.Clear();

		headerTexture.mainTexture = null;

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "gacha/stamp/";
		service.request.param.Add("stamp", this.currentStampId);
		service.onRecieveResponse += this.OnReceiveResponse;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	private void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> res = service.responseObject.param;

		// アセットのアンロードは先に行う
		this.loader.Clear();

		object obj;
		if(res.TryGetValue("imgurl", out obj)) {
			this.imageUrl = obj.ToString();
		}
		if(res.TryGetValue("topmsg", out obj)) {
			this.headLabel.text = obj.ToString();
		}
		if(res.TryGetValue("shtmsg", out obj)) {
			this.sheetLabel.text = obj.ToString();
		}
		if(res.TryGetValue("btmmsg", out obj)) {
			this.bottomLabel.text = obj.ToString();
		}
		if(res.TryGetValue("stamps", out obj)) {
			// Entries are built before loader.Load, so their data is ready when OnLoadAsset
			// assigns them to slots.
			foreach(object st in obj as object[]) {
				this.stampData.Add(new GachaStampItem.Data(this.loaders, st as IDictionary<string, object>));
			}
		}

		// リセットデータ
		if(res.TryGetValue("resetpop", out obj)) {
			this.resetPopData = new GachaStampPopup.Data(obj as IDictionary<string, object>);
		} else {
			this.resetPopData = null;
		}
		// The reset button is offered only when the server sent a confirm popup.
		this.resetBtn.gameObject.SetActive(this.resetPopData != null);

		// 画像サイズ
		if(res.TryGetValue("imgsize", out obj)) {
			this.imageSize = new ImageSize(obj as IDictionary<string, object>);
		}

		// Set replaces any earlier onLoad handler, so only OnLoadAsset runs when this load
		// finishes.
		EventDelegate.Set(this.loader.onLoad, this.OnLoadAsset);
		this.loader.Load(true);
	}

	private void OnLoadAsset()
	{
		// The dialog becomes visible only at this point, after its assets have loaded.
		this.gameObject.SetActive(true);
		if(!string.IsNullOrEmpty(this.imageUrl)) {
			bool trim = true;
			// With a known size the texture gets those fixed dimensions and loads with trim off;
			// otherwise it loads with trim on.
			if(this.imageSize != null) {
				this.headerTexture.width = this.imageSize.width;
				this.headerTexture.height = this.imageSize.height;
				trim = false;
			}
			imageLoader.LoadTexture(this.headerTexture, this.imageUrl, trim);
		}
		// Slots beyond the stamp count get null data, and entries beyond the slot count are
		// dropped.
		for(int i = 0; i < this.items.Count; i++) {
			GachaStampItem.Data data = null;
			GachaStampItem item = this.items[i];
			if(i < this.stampData.Count) {
				data = this.stampData[i];
			}
			item.Init(this.loaders, data);
		}

		this.table.Reposition();
		MonoSingleton<SceneManager>.instance.HideLoading(0f);
	}

	public void OnClose()
	{
		this.gameObject.SetActive(false);

		// Clears the stamp list and releases images and bundles, so the next Show starts from
		// empty state.
		this.stampData.Clear();
		this.imageLoader.Clear();
		this.loader.Unload();
		this.loaders.ClearCache();
	}

	public void OnTapResetButton()
	{
		// Passes OnExecuteReset as the action the confirm popup runs.
		this.resetPopup.ShowResetConfirm(this.resetPopData, this.OnExecuteReset);
	}

	public void OnExecuteReset()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "gacha/stamp/reset/";
		service.request.param.Add("stamp", this.currentStampId);
		service.onRecieveResponse += this.OnReceiveResetResponse;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	private void OnReceiveResetResponse(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> res = service.responseObject.param;
		// Becomes true only when new stamps arrive; it decides between reloading assets and
		// finishing at once.
		bool load = false;

		object obj;
		// A new header image starts loading at once, without waiting for the bundle loader. Here
		// imgsize is read only when imgurl is present.
		if(res.TryGetValue("imgurl", out obj)) {
			this.imageUrl = obj.ToString();
			bool trim = true;
			if(res.TryGetValue("imgsize", out obj)) {
				this.imageSize = new ImageSize(obj as IDictionary<string, object>);
				this.headerTexture.width = this.imageSize.width;
				this.headerTexture.height = this.imageSize.height;
				trim = false;
			}

			imageLoader.LoadTexture(this.headerTexture, this.imageUrl, trim);
		}

		if(res.TryGetValue("stamps", out obj)) {
			this.stampData.Clear();
			foreach(object st in obj as object[]) {
				this.stampData.Add(new GachaStampItem.Data(this.loaders, st as IDictionary<string, object>));
			}
			load = true;
		} else {
			// Without new stamps the existing slots are kept and only their marks are cleared.
			foreach(GachaStampItem item in this.items) {
				item.Mark(false);
			}
		}

		// リセット実行後のポップアップ
		if(res.TryGetValue("resultpop", out obj)) {
			this.resultPopData = new GachaStampPopup.Data(obj as IDictionary<string, object>);
		} else {
			this.resultPopData = null;
		}

		// リセット前確認のポップアップ
		if(res.TryGetValue("resetpop", out obj)) {
			this.resetPopData = new GachaStampPopup.Data(obj as IDictionary<string, object>);
		} else {
			this.resetPopData = null;
		}
		this.resetBtn.gameObject.SetActive(this.resetPopData != null);

		if(load) {
			// Set replaces the OnLoadAsset handler from the first load, so this load ends in
			// OnLoadResetedAsset.
			EventDelegate.Set(this.loader.onLoad, this.OnLoadResetedAsset);
			this.loader.Load(true);
		} else {
			OnFinishedReset();
		}
	}

	private void OnLoadResetedAsset()
	{
		for(int i = 0; i < this.items.Count; i++) {
			GachaStampItem.Data data = null;
			GachaStampItem item = this.items[i];
			if(i < this.stampData.Count) {
				data = this.stampData[i];
			}
			item.Init(this.loaders, data);
		}

		this.table.Reposition();
		this.OnFinishedReset();
	}

	/// <summary>
	/// Both reset paths end here: it shows the result popup, whose data may be null, and hides the
	/// loader started in OnExecuteReset.
	/// </summary>
	private void OnFinishedReset()
	{
		this.resetPopup.ShowResetResult(this.resultPopData);
		MonoSingleton<SceneManager>.instance.HideLoading(0f);
	}
}
