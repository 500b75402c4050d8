/*
 * Sets a UILabel's text, size, pivot, position, colors and outline from a server dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Announce
{
	internal class DynamicNoticeLabel : MonoBehaviour
	{
		internal class Data
		{
			internal readonly string text = default;
			internal readonly Vector2 pos = default;
			internal readonly int fontSize = default;
			internal readonly string color = default;
			internal readonly string gradationColor = default;
			internal readonly string effectColor = default;
			internal readonly UIWidget.Pivot pivot = default;

			internal Data(IDictionary<string, object> data)
			{
				object work;
				if (data.TryGetValue("text", out work)) this.text = work.ToString();
				int x = 0, y = 0;
				if (data.TryGetValue("x", out work)) x = int.Parse(work.ToString());
				if (data.TryGetValue("y", out work)) y = int.Parse(work.ToString());
				this.pos = new Vector2(x, y);
				if (data.TryGetValue("fontsize", out work)) this.fontSize = int.Parse(work.ToString());
				// pivot arrives as the integer value of the UIWidget.Pivot enum.
				if (data.TryGetValue("pivot", out work)) this.pivot = (UIWidget.Pivot)int.Parse(work.ToString());
				if (data.TryGetValue("color1", out work)) this.color = work.ToString();
				if (data.TryGetValue("color2", out work)) this.gradationColor = work.ToString();
				if (data.TryGetValue("efcolor", out work)) this.effectColor = work.ToString();
			}
		}

		internal void Init(int depth, Data data)
		{
			var label = gameObject.GetComponent<UILabel>();
			label.depth = depth;
			label.text = data.text;
			label.fontSize = data.fontSize;
			label.pivot = data.pivot;
			label.transform.localPosition = data.pos;
			Color color;
			// Colors use Unity's HTML color strings such as #FF0000. If color1 fails to parse,
			// neither the gradient nor the color is set, and the prefab's values stay. When color2
			// is given, color1 becomes the gradient top and color2 the bottom, e.g. #FF0000 over
			// #0000FF; a color2 that fails to parse leaves the bottom unchanged.
			if (ColorUtility.TryParseHtmlString(data.color, out color))
			{
				label.applyGradient = !string.IsNullOrEmpty(data.gradationColor);
				if(label.applyGradient)
				{
					label.gradientTop = color;
					if (ColorUtility.TryParseHtmlString(data.gradationColor, out color))
					{
						label.gradientBottom = color;
					}
				}
				else
				{
					label.color = color;
				}
			}
			// Any non-empty efcolor turns on an eight-way outline, even when its color fails to
			// parse and the prefab's effect color is kept.
			if (!string.IsNullOrEmpty(data.effectColor))
			{
				label.effectStyle = UILabel.Effect.Outline8;
				if (ColorUtility.TryParseHtmlString(data.effectColor, out color))
				{
					label.effectColor = color;
				}
			}
		}
	}
}
