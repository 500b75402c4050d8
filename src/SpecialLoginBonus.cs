using System;
using UnityEngine;

/// <summary>
/// Special login bonus screen, added over My Page when home/ says "sp_loginbonus" 1: shows the
/// bonus and, when closed, hands on to My Page's next step (the weekly bonus).
/// </summary>
public class SpecialLoginBonus : MonoBehaviour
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
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SpecialLoginBonus);
		if (bootParam != null && bootParam.onClose != null) bootParam.onClose();
	}
}
