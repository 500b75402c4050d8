/*
 * Drives a two-stage reset popup: a confirm view whose reset button runs a one-shot callback, and
 * a result view shown afterwards. Data turns a string-keyed dictionary into texts and a disable
 * flag, and each view overwrites only the labels whose new text is non-empty. Each Show method
 * activates one view and hides the other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Commons;

namespace Gacha
{
	public class GachaStampPopup : MonoBehaviour
	{
		[Serializable]
		public class PopupContentsView
		{
			public GameObject obj;
			public UILabel titleText;
			public UILabel meinText;
			public UILabel cautionText;

			public void Show(Data data)
			{
				if (data != null) {
					if (!string.IsNullOrEmpty(data.title)) titleText.text = data.title;
					if (!string.IsNullOrEmpty(data.maintxt)) meinText.text = data.maintxt;
					if (!string.IsNullOrEmpty(data.caution)) cautionText.text = data.caution;
				}
				obj.SetActive(true);
			}

			public void Hide()
			{
				obj.SetActive(false);
			}
		}

		[SerializeField] private PopupContentsView resetConfirmView;
		[SerializeField] private PopupContentsView resetResultView;
		[SerializeField] private LongTap resetBtn;

		public void ShowResetConfirm(Data data, PopupCallback callback)
		{
			this.onExecuteReset = callback;
			// The reset button is disabled when the data's flag is set; data must not be null
			// here, unlike in PopupContentsView.Show.
			this.resetBtn.isEnabled = !data.disableOK;

			this.resetConfirmView.Show(data);
			this.resetResultView.Hide();

			this.gameObject.SetActive(true);
		}
		
		public void ShowResetResult(Data data)
		{
			this.resetResultView.Show(data);
			this.resetConfirmView.Hide();

			this.gameObject.SetActive(true);
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}

		public void OnTapButton(GameObject obj)
		{
			if (obj.name == "close") {

				Hide();

			} else if (obj.name == "reset") {
				
				// Clearing the callback before invoking it makes a second reset tap do nothing
				// until ShowResetConfirm sets a new callback.
				if (this.onExecuteReset == null) return;
				var callback = onExecuteReset;
				this.onExecuteReset = null;
				callback();

			}
		}

		private PopupCallback onExecuteReset;
		public delegate void PopupCallback();

		public class Data
		{
			public string title;
			public string maintxt;
			public string caution;
			public bool disableOK;

			public Data(IDictionary<string, object> data)
			{
				if (data == null) return;
				object val;
				if (data.TryGetValue("title", out val)) title = val.ToString();
				if (data.TryGetValue("maintxt", out val)) maintxt = val.ToString();
				if (data.TryGetValue("caution", out val)) caution = val.ToString();
				// "dsblok" is parsed as an integer, so only 1 disables OK; 0 or 2 leave it
				// enabled, and a non-numeric value throws.
				if (data.TryGetValue("dsblok", out val)) disableOK = int.Parse(val.ToString()) == 1;
			}
		}
	}
}
