using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Popup telling a returning player of the comeback quest (home/ "comeback_quest": {title, info});
/// Show without such data hands straight on to the callback.
/// </summary>
public class MyPageComebackQuestPopup : UIPopup
{
	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel infoLabel;

	private IDictionary<string, object> data;

	internal void Init(AssetBundleLoader loader, IDictionary<string, object> data)
	{
		this.data = data;
		object obj;
		if (data == null) return;
		if (data.TryGetValue("title", out obj)) titleLabel.text = obj.ToString();
		if (data.TryGetValue("info", out obj)) infoLabel.text = obj.ToString();
	}

	public override void Show(Callback callback = null)
	{
		if (data == null)
		{
			if (callback != null) callback(null);
			return;
		}
		data = null;
		base.Show(callback);
	}

	public void OnClickClose()
	{
		Close("close");
	}
}
