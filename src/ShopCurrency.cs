/*
 * Shows one currency icon and amount. Setting num redraws the label with digit grouping: white
 * with gradient when zero or more, red without gradient when negative. SetResult updates num from
 * a response only when its status is OK and a currency value is present.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopCurrency : MonoBehaviour
{
	[SerializeField]
	public UITexture _priceIcon;

	[SerializeField]
	private UILabel _numLabel;

	private int _num = 0;

	public int num
	{
		get { return _num; }
		set
		{
			_num = value;
			//コメはマイナスになる可能性が一部の通信の最中で起きる可能性があるため
			_numLabel.text = string.Format("{0: #,0}", _num);
			_numLabel.applyGradient = _num > -1;

			var numColor = new Color();
			if (ColorUtility.TryParseHtmlString(_num > -1 ? "#FFFFFF" : "#FF0000", out numColor))
			{
				_numLabel.color = numColor;
			}
		}
	}

	public void SetIcon(ImageLoader imageLoader, string iconURL)
	{
		if (string.IsNullOrEmpty(iconURL))
		{
			return;
		}

		if ((bool)imageLoader)
		{
			imageLoader.LoadTexture(_priceIcon, iconURL);
		}
	}

	public void SetResult(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;
		object obj = null;
		if (param.TryGetValue("status", out obj))
		{
			var status = int.Parse(obj.ToString());
			if (status == (int)ShopData.EXCHANGE_STATUS.OK)
			{
				if (param.TryGetValue("currency", out obj))
				{
					this.num = int.Parse(obj.ToString());
				}
			}
		}
	}
}
