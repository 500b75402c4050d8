/*
 * Fills the message and condition labels from a MikoInfo, then hands the callback to the base
 * popup's Show.
 */
using System;
using UnityEngine;

namespace Dranonex
{
	public class DranonexConditionPopup : DranonexPopup
	{
		[SerializeField]
		UILabel messageLabel;

		[SerializeField]
		UILabel conditionLabel;

		/// <summary>
		/// Marking this Obsolete as an error makes any call to it fail to compile, so callers must
		/// pass a MikoInfo.
		/// </summary>
		[Obsolete("cannot use this function.",true)]
		public override void Show(UIPopup.Callback callback)
		{
		}

		public virtual void Show(MikoInfo info,UIPopup.Callback callback = null)
		{
			conditionLabel.text = info.condition;
			messageLabel.text = Localization.Format("SK_CONDITION_MSG_FORMAT", info.name);

			base.Show(callback);

			this.gameObject.SetActive(true);
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}
	}
}
