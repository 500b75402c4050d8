using System;
using UnityEngine;

namespace ProtectEvent
{
	/// <summary>
	/// Popup with the protect event's result, added over My Page when home/ says "protect_result" 1;
	/// when closed it hands on to the caller's next step, if any.
	/// </summary>
	public class ProtectResultPopup : MonoBehaviour
	{
		public class BootParam
		{
			public Action onClose;

			public BootParam(Action onClose)
			{
				this.onClose = onClose;
			}
		}

		private BootParam bootParam;

		private void OnStartScene(object param)
		{
			bootParam = param as BootParam;
		}

		public void OnClickClose()
		{
			MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.ProtectResultPopup);
			if (bootParam != null && bootParam.onClose != null) bootParam.onClose();
		}
	}
}
