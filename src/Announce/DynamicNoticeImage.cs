/*
 * Places one sprite from a given atlas as a positioned, rotated and scaled image, with its
 * settings parsed from a server dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Announce
{
	internal class DynamicNoticeImage : MonoBehaviour
	{
		internal class Data
		{
			internal readonly string spriteName = default;
			internal readonly Vector2 pos = default;
			internal readonly float scale = default;
			internal readonly int rotate = default;

			internal Data(IDictionary<string, object> data)
			{
				object work;
				if (data.TryGetValue("sprite", out work)) this.spriteName = work.ToString();
				int x = 0, y = 0;
				if (data.TryGetValue("x", out work)) x = int.Parse(work.ToString());
				if (data.TryGetValue("y", out work)) y = int.Parse(work.ToString());
				this.pos = new Vector2(x, y);
				if (data.TryGetValue("scale", out work)) this.scale = float.Parse(work.ToString());
				if (data.TryGetValue("rotate", out work)) this.rotate = int.Parse(work.ToString());
			}
		}

		internal void Init(int depth, Data data, UIAtlas atlas, float parentScale = 1f)
		{
			this.transform.localPosition = data.pos;
			this.transform.localEulerAngles = new Vector3(0f, 0f, data.rotate);
			var image = gameObject.GetComponent<UISprite>();
			image.depth = depth;
			image.atlas = atlas;
			image.spriteName = data.spriteName;
			image.MakePixelPerfect();
			// MakePixelPerfect runs first and localScale is then overwritten. Dividing by
			// parentScale keeps a child of a scaled button at its own size: button scale 2 and
			// image scale 1 give local scale 0.5, which is 1 overall.
			this.transform.localScale = Vector3.one / parentScale * data.scale;
		}
	}
}
