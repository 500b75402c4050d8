/*
 * Shows a notice screen whose layout comes from the server. On scene start it requests
 * announce/dynamic/ with the notice and collabo ids, parses the reply into Data, and queues asset
 * bundles for the notice atlas and an optional background. When the loader's onLoad fires, it
 * activates the main object and applies the background. It then fills an image table with numbered
 * atlas sprites and adds label, image and button children under the scroll view through their own
 * Init methods. The loading indicator stays up from the request until that build ends, and the
 * back key returns to MyPage.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Announce
{
	internal class DynamicNotice : MonoBehaviour
	{
		/// <summary>
		/// Scene start argument; both ids are sent as the request's dnid and collabo, and 0 is sent
		/// for each when no BootParam arrives.
		/// </summary>
		internal class BootParam
		{
			internal readonly int collaboId;
			internal readonly int dynamicNoticeId;

			internal BootParam(int collaboId, int dynamicNoticeId)
			{
				this.collaboId = collaboId;
				this.dynamicNoticeId = dynamicNoticeId;
			}
		}

		/// <summary>
		/// Parsed server reply; absent keys leave ints at 0 and lists empty. A value that int.Parse
		/// rejects throws, and a labels, buttons or imgs value that is not an object[] makes Select
		/// throw.
		/// </summary>
		private class Data
		{
			internal readonly int dnid = default;
			internal readonly List<DynamicNoticeLabel.Data> labels = new List<DynamicNoticeLabel.Data>();
			internal readonly List<DynamicNoticeButton.Data> buttons = new List<DynamicNoticeButton.Data>();
			internal readonly List<DynamicNoticeImage.Data> imgs = new List<DynamicNoticeImage.Data>();
			internal readonly int bgAtlasId = default;
			internal readonly int bgSpriteNo = default;
			internal readonly int bgTextureId = default;
			internal readonly int collabo = default;
			internal readonly int imageNum = default;

			internal Data(IDictionary<string, object> data)
			{
				object work;
				if (data.TryGetValue("dnid", out work)) this.dnid = int.Parse(work.ToString());
				if (data.TryGetValue("collabo", out work)) this.collabo = int.Parse(work.ToString());
				if (data.TryGetValue("bgid_atlas", out work)) this.bgAtlasId = int.Parse(work.ToString());
				if (data.TryGetValue("bgid_sprite", out work)) this.bgSpriteNo = int.Parse(work.ToString());
				if (data.TryGetValue("bgid_texture", out work)) this.bgTextureId = int.Parse(work.ToString());
				if (data.TryGetValue("img_num", out work)) this.imageNum = int.Parse(work.ToString());
				if (data.TryGetValue("labels", out work)) this.labels.AddRange((work as object[]).Select(o => new DynamicNoticeLabel.Data(o as IDictionary<string, object>)));
				if (data.TryGetValue("buttons", out work)) this.buttons.AddRange((work as object[]).Select(o => new DynamicNoticeButton.Data(o as IDictionary<string, object>)));
				if (data.TryGetValue("imgs", out work)) this.imgs.AddRange((work as object[]).Select(o => new DynamicNoticeImage.Data(o as IDictionary<string, object>)));
			}
		}

		[SerializeField] private AssetBundleLoader loader = default;
		[SerializeField] private GameObject main = default;
		[SerializeField] private UISprite bgSpriteBack = default;
		[SerializeField] private UISprite bgSpriteFront = default;
		[SerializeField] private UITexture bgTexture = default;
		[SerializeField] private UIScrollView scrollView = default;
		[SerializeField] private UITable imageTable = default;
		[SerializeField] private GameObject imagePrefab = default;
		[SerializeField] private GameObject labelPrefab = default;
		[SerializeField] private GameObject buttonPrefab = default;

		private Data data = default;
		private UIAtlas atlas = default;
		private string noticeAtlasAssetName = string.Empty;
		private string bgTextureAssetName = string.Empty;

		void Awake()
		{
			// Stays hidden until the bundles are loaded; the onLoad handler below activates it.
			this.main.SetActive(false);
		}

		void OnStartScene(object param)
		{
			var p = param as BootParam;
			var request = new ProtocolService.DefaultService
			{
				url = "announce/dynamic/",
			};
			request.request.param.Add("dnid", p == null ? 0 : p.dynamicNoticeId);
			request.request.param.Add("collabo", p == null ? 0 : p.collaboId);
			request.onRecieveResponse += response =>
			{
				this.data = new Data(response.responseObject.param);
				// The notice atlas bundle is always queued, and its name is kept because the
				// onLoad handler loads atlas.prefab from it.
				this.loader.Add(this.noticeAtlasAssetName = Commons.AssetBundleNameUtility.GetDynamicNoticeAtlas(this.data.dnid, this.data.collabo));
				// Background choice: bgAtlasId above 0 wins over bgTextureId, and with both at 0
				// no background bundle is queued.
				if (this.data.bgAtlasId > 0)
				{
					this.loader.Add(string.Format("home_bg/home_bg_{0}", this.data.bgAtlasId));
				}
				else if (this.data.bgTextureId > 0)
				{
					this.loader.Add(this.bgTextureAssetName = Commons.AssetBundleNameUtility.GetBackGroundTexture(this.data.bgTextureId, this.data.collabo));
				}
				// Registered before loader.Load is called at the end of this response handler; it
				// empties onLoad before building so this delegate does not stay registered.
				this.loader.onLoad.Add(new EventDelegate(() =>
				{
					this.loader.onLoad.Clear();
					this.main.SetActive(true);
					var asset = loader.LoadObject(this.noticeAtlasAssetName, "atlas.prefab") as GameObject;
					if (asset != null) this.atlas = asset.GetComponent<UIAtlas>();
					if (this.data.bgAtlasId > 0)
					{
						asset = loader.LoadObject(string.Format("home_bg/home_bg_{0}", this.data.bgAtlasId), string.Format("HomeBg{0}.prefab", this.data.bgAtlasId)) as GameObject;
						if (asset != null)
						{
							var atlas = asset.GetComponent<UIAtlas>();
							this.bgSpriteFront.atlas = this.bgSpriteBack.atlas = atlas;
							// Back and front are two sprites of one atlas, so bgSpriteNo 3 gives
							// 3_0 and 3_1.
							this.bgSpriteBack.spriteName = string.Format("{0}_0", this.data.bgSpriteNo);
							this.bgSpriteFront.spriteName = string.Format("{0}_1", this.data.bgSpriteNo);
						}
					}
					else if (this.data.bgTextureId > 0)
					{
						this.bgTexture.mainTexture = this.loader.LoadObject(this.bgTextureAssetName, "bg.png") as Texture2D;
					}
					int depth = 0;
					// Table images take sprite names 0 through imageNum-1 from the notice atlas;
					// imageNum 3 gives 0, 1 and 2. Their depth is left as the prefab sets it.
					for (int i = 0; i < this.data.imageNum; i++)
					{
						var s = NGUITools.AddChild(this.imageTable.gameObject, this.imagePrefab).GetComponent<UISprite>();
						s.atlas = this.atlas;
						s.spriteName = i.ToString();
						s.MakePixelPerfect();
					}
					// Labels, free images and buttons all get depth 1, and buttons give their own
					// children depth 2.
					depth++;
					foreach (var label in this.data.labels)
					{
						NGUITools.AddChild(this.scrollView.gameObject, this.labelPrefab).GetComponent<DynamicNoticeLabel>().Init(depth, label);
					}
					foreach (var img in this.data.imgs)
					{
						NGUITools.AddChild(this.scrollView.gameObject, this.imagePrefab).GetComponent<DynamicNoticeImage>().Init(depth, img, this.atlas);
					}
					foreach (var button in this.data.buttons)
					{
						NGUITools.AddChild(this.scrollView.gameObject, this.buttonPrefab).GetComponent<DynamicNoticeButton>().Init(depth, button, this.atlas, this.labelPrefab, this.imagePrefab);
					}
					// The table is laid out and the view rescrolled only after every child exists;
					// the loading indicator is hidden last.
					this.imageTable.Reposition();
					this.scrollView.ResetPosition();
					MonoSingleton<SceneManager>.instance.HideLoading();
				}));
				this.loader.Load(true);
			};
			request.isLoading = false;
			ProtocolManager.Request(request);
			MonoSingleton<SceneManager>.instance.ShowLoading();
		}

		public void OnBackKey()
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
		}
	}
}
