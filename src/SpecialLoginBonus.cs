using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Special login bonus screen, added over My Page when home/ says "sp_loginbonus" 1: shows the
/// bonus that home/ granted (asked of home/sp_loginbonus/) and, when closed, hands on to My Page's
/// next step (the weekly bonus).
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

	[SerializeField]
	private UILabel bonusNameLabel;

	private void OnStartScene(object param)
	{
		bootParam = param as BootParam;
		var service = new ProtocolService.DefaultService();
		service.url = "home/sp_loginbonus/";
		service.onRecieveResponse += (response) =>
		{
			object obj;
			if (response.responseObject.param.TryGetValue("bonus", out obj))
			{
				var bonus = new BonusData.Item(null, obj as IDictionary<string, object>);
				bonusNameLabel.text = Localization.Format("CMN_ITEMS_FORMAT", bonus.name, bonus.num);
			}
		};
		ProtocolManager.Request(service);
	}

	public void OnClickClose()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SpecialLoginBonus);
		if (bootParam != null && bootParam.onClose != null) bootParam.onClose();
	}
}
