/*
 * Popup that shows an error message before opening.
 */
using System;
using UnityEngine;

namespace RateBattle
{
	public class ErrorPopup : UIPopup
	{
		[SerializeField]
		private UILabel msgLabel;

		/// <summary>
		/// Marked obsolete as an error, so callers must pass a message.
		/// </summary>
		[Obsolete("cannot use this function.", true)]
		public override void Show(Callback callback)
		{
		}

		public virtual void Show(string msg, Callback callback)
		{
			msgLabel.text = msg;
			base.Show(callback);
		}
	}
}
