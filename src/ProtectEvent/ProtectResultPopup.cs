using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ProtectEvent
{
	/// <summary>
	/// Popup with the protect event's result, added over My Page when home/ says "protect_result" 1:
	/// the last decided day of the history (as ProtectHistory reads a day); when closed it hands on
	/// to the caller's next step, if any.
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

		[SerializeField]
		private ProtectHistoryDatePrefab dayResult;

		private void OnStartScene(object param)
		{
			bootParam = param as BootParam;
			dayResult.gameObject.SetActive(false);
			var service = new ProtocolService.DefaultService();
			service.url = "home/protect/history/";
			service.onRecieveResponse += (response) =>
			{
				object obj;
				if (response.responseObject.param.TryGetValue("history", out obj))
				{
					var day = (obj as object[]).Select(o => new ProtectHistory.DateResultData(o as IDictionary<string, object>)).LastOrDefault(d => d.result != ProtectHistory.RESULT.UNDECIDED);
					if (day != null)
					{
						dayResult.gameObject.SetActive(true);
						dayResult.Init(day, null);
					}
				}
			};
			ProtocolManager.Request(service);
		}

		public void OnClickClose()
		{
			MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.ProtectResultPopup);
			if (bootParam != null && bootParam.onClose != null) bootParam.onClose();
		}
	}
}
