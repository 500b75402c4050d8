/*
 * Shows a miko's profile as height, weight, likes, dislikes, hobby and info text, and runs an
 * optional callback when it is hidden.
 */
using UnityEngine;

namespace Dranonex
{
	public class DranonexProfilePopup : MonoBehaviour
	{
		private OnCloseCallback onClose;

		[SerializeField]
		private UILabel heightLabel;

		[SerializeField]
		private UILabel weightLabel;

		[SerializeField]
		private UILabel loveLabel;

		[SerializeField]
		private UILabel hateLabel;

		[SerializeField]
		private UILabel hobbyLabel;

		[SerializeField]
		private UILabel infoLabel;

		/// <summary>
		/// A null info, or an info without a profile, clears every label instead of leaving text
		/// from the previous miko. A height of 160 is shown as "160cm".
		/// </summary>
		public void Show (MikoInfo info, OnCloseCallback callback = null)
		{
			// The callback is replaced on each Show, so passing none removes the previous one.
			onClose = callback;
			if (info != null && info.profile != null) {
				heightLabel.text = info.profile.height.ToString () + "cm";
				weightLabel.text = info.profile.weight.ToString () + "kg";
				loveLabel.text = info.profile.love;
				hateLabel.text = info.profile.hate;
				hobbyLabel.text = info.profile.hobby;
				infoLabel.text = info.profile.info;
			} else {
				heightLabel.text = string.Empty;
				weightLabel.text = string.Empty;
				loveLabel.text = string.Empty;
				hateLabel.text = string.Empty;
				hobbyLabel.text = string.Empty;
				infoLabel.text = string.Empty;
			}
			base.gameObject.SetActive (true);
		}

		public void Hide ()
		{
			// The close callback runs before the object is deactivated.
			if (onClose != null) {
				onClose ();
			}
			base.gameObject.SetActive (false);
		}

		public delegate void OnCloseCallback ();
	}
}
