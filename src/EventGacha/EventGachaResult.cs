using System;
using System.Collections.Generic;
using UnityEngine;

namespace EventGacha
{
	/// <summary>
	/// Shows gacha result items and, when the result has reset text, keeps the close button
	/// disabled for a countdown.
	/// </summary>
	public class EventGachaResult
		: UIPopup
	{
		[SerializeField]
		private UIGrid grid;

		[SerializeField]
		private List<EventGachaResultItem> items = new List<EventGachaResultItem>();

		[SerializeField]
		private UILabel label;

		[SerializeField]
		private Commons.LongTap closeButton;

		private float waitTime = 0f;

		public void Show(UIPopup.Callback callback, ExecuteData data, BonusData.Loaders loaders)
		{
			base.Show(callback);

			// Slots past data.items.Count are hidden, and data items past the slot count are not
			// shown.
			for (var i = 0; i < this.items.Count; ++i)
			{
				var p = this.items[i];
				if (i < data.items.Count)
				{
					p.gameObject.SetActive(true);
					p.loaders = loaders;
					p.data = data.items[i];
				}
				else
				{
					p.gameObject.SetActive(false);
				}
			}

			if (!string.IsNullOrEmpty(data.reset_info))
			{
				this.label.text = data.reset_info;
				this.waitTime = data.reset_wait;
				this.closeButton.isEnabled = false;
			}
			else
			{
				this.label.text = string.Empty;
				this.waitTime = 0f;
				this.closeButton.isEnabled = true;
			}
				
			// Runs after the slots' active states change.
			this.grid.Reposition();
		}

		void Update()
		{
			if (!this.closeButton.isEnabled)
			{
				// Counts waitTime down by frame time; with reset_wait 2 at 60 fps, the button
				// enables after about 120 frames.
				if (0f >= (this.waitTime -= Time.deltaTime))
				{
					this.closeButton.isEnabled = true;
				}
			}
		}
	}
}
