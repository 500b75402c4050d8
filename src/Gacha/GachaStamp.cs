/*
 * Runs a stamp card screen tied to a gacha. Show requests "gacha/stamp/" for the stamp id and
 * shows a connecting indicator. OnReceiveResponse stores the header image url, messages, stamp
 * entries and popup data, then starts the asset loader. Its callback, OnLoadAsset, loads the
 * header image, fills the fixed item slots and hides the indicator. Reset follows the same shape:
 * the reset button opens a confirm popup, OnExecuteReset posts "gacha/stamp/reset/", and the
 * response either reloads the entries through the loader or just clears the obtained marks; both
 * paths end in OnFinishedReset. OnClose hides the screen and releases loaded data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Gacha
{
	public class GachaStamp : MonoBehaviour
	{
		#region param
		[SerializeField] private AssetBundleLoader loader;
		[SerializeField] private ImageLoader imageLoader;
		[SerializeField] private UITable table;

		[SerializeField] private UITexture headerTexture;
		[SerializeField] private UILabel headLabel;
		[SerializeField] private UILabel sheetLabel;
		[SerializeField] private UILabel bottomLabel;
		#endregion

		[SerializeField] private List<GachaStampItem> items = new List<GachaStampItem>();

		internal void Show(GachaData.Gacha data)
		{
			// Kept so that a later reset request targets the same stamp card.
			this.currentStampId = data.stampId;

			if (this.loaders == null)
			{
				this.loaders = new BonusData.Loaders(this.loader);
			}
			// Cleared before the request because the response handler appends entries to this
			// list.
			this.stampData.Clear();

			// Cleared so the previous card's header image is not seen while the new one loads.
			this.headerTexture.mainTexture = null;//clear
			var service = new ProtocolService.DefaultService();
			service.url = "gacha/stamp/";
			service.request.param.Add("stamp", this.currentStampId);
			service.onRecieveResponse += OnReceiveResponse;
			service.isLoading = false;
			ProtocolManager.Request(service);
			// The connecting indicator shown here is hidden in OnLoadAsset once the assets are in
			// place.
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		private string imageUrl;
		private BonusData.Loaders loaders;
		private List<GachaStampItem.Data> stampData = new List<GachaStampItem.Data>();

		[SerializeField] private Commons.LongTap resetBtn;
		[SerializeField] private GachaStampPopup resetPopup;

		private GachaStampPopup.Data resultPopData;
		private GachaStampPopup.Data resetPopData;
		private int currentStampId;
		private ImageSize imageSize;
		/// <summary>
		/// Header image size from the server. A missing key keeps the default of 400 by 100, and
		/// int.Parse throws on a value that is not a whole number.
		/// </summary>
		private class ImageSize
		{
			public int width = 400;
			public int height = 100;

			public ImageSize(IDictionary<string, object> data)
			{
				object obj;
				if (data.TryGetValue("width", out obj))
				{
					width = int.Parse(obj.ToString());
				}
				if (data.TryGetValue("height", out obj))
				{
					height = int.Parse(obj.ToString());
				}
			}
		}

		private void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
		{
			IDictionary<string, object> param = service.responseObject.param;

			// Clears the loader before the new stamp entries are parsed and loaded through the
			// loaders built on it.
			this.loader.Clear();
			object obj;
			if (param.TryGetValue("imgurl", out obj))
			{
				this.imageUrl = obj.ToString();
			}
			if (param.TryGetValue("topmsg", out obj))
			{
				this.headLabel.text = obj.ToString();
			}
			if (param.TryGetValue("shtmsg", out obj))
			{
				this.sheetLabel.text = obj.ToString();
			}
			if (param.TryGetValue("btmmsg", out obj))
			{
				this.bottomLabel.text = obj.ToString();
			}
			if (param.TryGetValue("stamps", out obj))
			{
				object[] objs = obj as object[];
				foreach (var o in objs)
				{
					this.stampData.Add(new GachaStampItem.Data(this.loaders, o as IDictionary<string, object>));
				}
			}
			// Without "resetpop", the data is set to null and the reset button is hidden.
			if (param.TryGetValue("resetpop", out obj))
			{
				this.resetPopData = new GachaStampPopup.Data(obj as IDictionary<string, object>);
			}
			else
			{
				this.resetPopData = null;
			}
			this.resetBtn.gameObject.SetActive(this.resetPopData != null);

			if (param.TryGetValue("imgsize", out obj))
			{
				this.imageSize = new ImageSize(obj as IDictionary<string, object>);
			}
			// EventDelegate.Set replaces any earlier handler, so only OnLoadAsset runs when this
			// load completes.
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load(true);
		}

		private void OnLoadAsset()
		{
			gameObject.SetActive(true);

			if (!string.IsNullOrEmpty(this.imageUrl))
			{
				// With a known size, the texture is sized here and the image loader is told not to
				// resize it; otherwise the loader sets the size.
				bool updateSize = true;
				if (this.imageSize != null)
				{
					this.headerTexture.width = this.imageSize.width;
					this.headerTexture.height = this.imageSize.height;
					updateSize = false;
				}
				this.imageLoader.LoadTexture(this.headerTexture, this.imageUrl, updateSize);
			}

			// Slots past the end of stampData receive null, which makes GachaStampItem hide
			// itself.
			for (int i = 0; i < this.items.Count; ++i)
			{
				GachaStampItem.Data data = null;
				var item = this.items[i];
				if (i < this.stampData.Count)
				{
					data = this.stampData[i];
				}
				item.Init(this.loaders, data);
			}
			// Re-laid out after slots have been shown or hidden.
			this.table.Reposition();

			MonoSingleton<SceneManager>.instance.HideLoading();
		}

		public void OnClose()
		{
			gameObject.SetActive(false);
			this.stampData.Clear();
			this.imageLoader.Clear();
			// Releases the asset bundle and the loaders' cache, so Show must load everything again
			// next time.
			this.loader.Unload();
			this.loaders.ClearCache();
		}

		public void OnTapResetButton()
		{
			// OnExecuteReset is passed as the confirm action; the button is only visible while
			// resetPopData is set.
			this.resetPopup.ShowResetConfirm(this.resetPopData, OnExecuteReset);
		}

		public void OnExecuteReset()
		{
			var service = new ProtocolService.DefaultService();
			service.url = "gacha/stamp/reset/";
			service.request.param.Add("stamp", this.currentStampId);
			service.onRecieveResponse += OnReceiveResetResponse;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		private void OnReceiveResetResponse(ProtocolService.ProtocolServiceBase service)
		{
			IDictionary<string, object> param = service.responseObject.param;
			bool loadStampItem = false;
			object obj;
			// The header image is reloaded only when the reset response carries a new url.
			if (param.TryGetValue("imgurl", out obj))
			{
				this.imageUrl = obj.ToString();
				var updateSize = true;
				if (param.TryGetValue("imgsize", out obj))
				{
					this.imageSize = new ImageSize(obj as IDictionary<string, object>);
					this.headerTexture.width = this.imageSize.width;
					this.headerTexture.height = this.imageSize.height;
					updateSize = false;
				}
				this.imageLoader.LoadTexture(this.headerTexture, this.imageUrl, updateSize);
			}
			// With "stamps", the entries are rebuilt and reloaded; without it, the existing slots
			// stay and only their obtained marks are cleared.
			if (param.TryGetValue("stamps", out obj))
			{
				this.stampData.Clear();
				object[] objs = obj as object[];
				foreach (var o in objs)
				{
					this.stampData.Add(new GachaStampItem.Data(this.loaders, o as IDictionary<string, object>));
				}
				loadStampItem = true;
			}
			else
			{
				foreach (var item in this.items)
				{
					item.Mark(false);
				}
			}
			if (param.TryGetValue("resultpop", out obj))
			{
				this.resultPopData = new GachaStampPopup.Data(obj as IDictionary<string, object>);
			}
			else
			{
				this.resultPopData = null;
			}
			if (param.TryGetValue("resetpop", out obj))
			{
				this.resetPopData = new GachaStampPopup.Data(obj as IDictionary<string, object>);
			}
			else
			{
				this.resetPopData = null;
			}
			this.resetBtn.gameObject.SetActive(this.resetPopData != null);

			if (loadStampItem)
			{
				// Points the load callback at OnLoadResetedAsset, replacing OnLoadAsset from the
				// first load.
				EventDelegate.Set(loader.onLoad, OnLoadResetedAsset);
				loader.Load(true);
			}
			else
			{
				OnFinishedReset();
			}
		}

		/// <summary>
		/// Fills the slots the same way as OnLoadAsset but finishes through OnFinishedReset instead
		/// of showing the screen.
		/// </summary>
		private void OnLoadResetedAsset()
		{
			for (int i = 0; i < this.items.Count; ++i)
			{
				GachaStampItem.Data data = null;
				var item = this.items[i];
				if (i < this.stampData.Count)
				{
					data = this.stampData[i];
				}
				item.Init(this.loaders, data);
			}
			this.table.Reposition();

			OnFinishedReset();
		}

		private void OnFinishedReset()
		{
			// resultPopData is null when the reset response had no "resultpop".
			this.resetPopup.ShowResetResult(this.resultPopData);
			MonoSingleton<SceneManager>.instance.HideLoading();
		}
	}
}
