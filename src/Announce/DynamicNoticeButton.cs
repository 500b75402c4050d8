/*
 * Builds a tappable button from server data: a sized atlas sprite carrying its own labels and
 * images, which opens a scene chosen by the data. Init lays it out, and OnTapThis turns the raw
 * param into the argument that the target scene expects.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Announce
{
	internal class DynamicNoticeButton : MonoBehaviour
	{
		internal class Data
		{
			internal readonly SceneId sceneId = default;
			internal readonly bool isAddSceneType = default;
			internal readonly object param = default;
			internal readonly string spriteName = default;
			internal readonly Vector2 pos = default;
			internal readonly int width = default;
			internal readonly int height = default;
			internal readonly float scale = default;
			internal readonly string color = default;
			internal readonly string gradationColor = default;
			internal readonly string effectColor = default;
			internal readonly UIWidget.Pivot pivot = default;
			internal readonly List<DynamicNoticeLabel.Data> labels = new List<DynamicNoticeLabel.Data>();
			internal readonly List<DynamicNoticeImage.Data> imgs = new List<DynamicNoticeImage.Data>();

			/// <summary>
			/// Missing keys keep defaults: scene 0, no add-scene, null param, position (0,0), size
			/// 0 and scale 0. addscene is true only when it parses to 1.
			/// </summary>
			internal Data(IDictionary<string, object> data)
			{
				object work;
				if (data.TryGetValue("sceneid", out work)) this.sceneId = (SceneId)int.Parse(work.ToString());
				if (data.TryGetValue("addscene", out work)) this.isAddSceneType = int.Parse(work.ToString()) == 1;
				if (data.TryGetValue("param", out work)) this.param = work;
				if (data.TryGetValue("sprite", out work)) this.spriteName = work.ToString();
				int x = 0, y = 0;
				if (data.TryGetValue("x", out work)) x = int.Parse(work.ToString());
				if (data.TryGetValue("y", out work)) y = int.Parse(work.ToString());
				this.pos = new Vector2(x, y);
				if (data.TryGetValue("width", out work)) this.width = int.Parse(work.ToString());
				if (data.TryGetValue("height", out work)) this.height = int.Parse(work.ToString());
				if (data.TryGetValue("scale", out work)) this.scale = float.Parse(work.ToString());
				if (data.TryGetValue("labels", out work)) this.labels.AddRange((work as object[]).Select(o => new DynamicNoticeLabel.Data(o as IDictionary<string, object>)));
				if (data.TryGetValue("imgs", out work)) this.imgs.AddRange((work as object[]).Select(o => new DynamicNoticeImage.Data(o as IDictionary<string, object>)));
			}
		}

		[SerializeField] private UISprite buttonSprite = default;

		private Data data = default;

		internal void Init(int depth, Data data, UIAtlas atlas, GameObject labelPrefab, GameObject imagePrefab)
		{
			this.data = data;
			this.transform.localPosition = this.data.pos;
			// This scale is also passed to the child images so they can cancel it; the labels get
			// no such correction and scale with the button.
			this.transform.localScale = new Vector2(this.data.scale, this.data.scale);
			this.buttonSprite.depth = depth;
			this.buttonSprite.atlas = atlas;
			this.buttonSprite.spriteName = this.data.spriteName;
			this.buttonSprite.width = this.data.width;
			this.buttonSprite.height = this.data.height;
			foreach (var label in this.data.labels)
			{
				// Children draw at depth + 1 so they sit above the button sprite.
				NGUITools.AddChild(this.buttonSprite.gameObject, labelPrefab).GetComponent<DynamicNoticeLabel>().Init(depth + 1, label);
			}
			foreach (var img in this.data.imgs)
			{
				NGUITools.AddChild(this.buttonSprite.gameObject, imagePrefab).GetComponent<DynamicNoticeImage>().Init(depth + 1, img, atlas, this.data.scale);
			}
		}

		public void OnTapThis()
		{
			// Only three scenes convert the param: a URL string for AnnounceWebView, an int cast
			// to a ship type for BattleShip, and an int cast to a shop type for ShopBasic. Every
			// other scene gets null. For example, param "2" with ShopBasic yields a
			// ShopBase.BootParam for SHOPTYPE 2.
			object param = null;
			switch (this.data.sceneId)
			{
				case SceneId.AnnounceWebView:
					param = new AnnounceWebView.BootParam { url = this.data.param.ToString() };
					break;
				case SceneId.BattleShip:
					param = (BattleShip.BattleShip.BattleShipType)int.Parse(this.data.param.ToString());
					break;
				case SceneId.ShopBasic:
					param = new ShopBase.BootParam((ShopData.SHOPTYPE)int.Parse(this.data.param.ToString()));
					break;
			}
			// isAddSceneType picks SceneManager.AddScene over ChangeScene, and both are passed the
			// same scene id and param.
			if (this.data.isAddSceneType)
				MonoSingleton<SceneManager>.instance.AddScene(this.data.sceneId, param);
			else
				MonoSingleton<SceneManager>.instance.ChangeScene(this.data.sceneId, param);
		}
	}
}
