/*
 * A toggle button that flips the zoom state, swaps its sprite and reports the new state through
 * onTap.
 */
using UnityEngine;

namespace Dranonex
{
	public class ZoomBtn : MonoBehaviour
	{
		public OnTapCallback onTap;

		[SerializeField]
		private UISprite sprite;

		/// <summary>
		/// Starts true, but the sprite is set only by the setter, so the first image comes from the
		/// scene until a tap.
		/// </summary>
		private bool isZoom = true;

		public bool zoom {
			get {
				return isZoom;
			}
			set {
				isZoom = value;
				// When zoomed in it shows the zoom-out mark, and otherwise the zoom-up mark.
				sprite.spriteName = ((!isZoom) ? "mark_btn_zoomup" : "mark_btn_zoomout");
			}
		}

		public void OnTap ()
		{
			zoom = !zoom;
			if (onTap != null) {
				// Passes the state after the flip, so the first tap reports false.
				onTap (zoom);
			}
		}

		public delegate void OnTapCallback (bool zoom);
	}
}
