/*
 * Popup that shows or hides by switching its game object's active state, and passes detail taps on
 * to an optional handler.
 */
using UnityEngine;

namespace Dranonex
{
	public class DranonexPresentDescPopup : DranonexPopup
	{
		public delegate void OnTapDetailCallback();
		public OnTapDetailCallback onTapDetail;

		public DranonexPresentDescPopup()
		{
			
		}

		public override void Show(UIPopup.Callback callback)
		{
			base.gameObject.SetActive (true);
		}

		public void OnTapDetail()
		{
			// If no handler is assigned, the tap does nothing.
			if (onTapDetail != null) {
				onTapDetail ();
			}
		}

		public void Hide()
		{
			base.gameObject.SetActive (false);
		}
	}
}
