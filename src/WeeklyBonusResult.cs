using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The weekly bonus's result popup: the banner and the item won (name and count); closing it ends the bonus.</summary>
public class WeeklyBonusResult : MonoBehaviour
{
	/// <summary>What was won ("result" of the weekly bonus) and the banner downloaded for it.</summary>
	public class Data
	{
		public Texture2D tex;
		public BonusData.Item item;

		public Data(IDictionary<string, object> data)
		{
			item = new BonusData.Item(null, data);
		}
	}

	[SerializeField]
	private UITexture banner;
	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private UILabel numLabel;

	private Data data;
	private Action onClose;

	private void Awake()
	{
		gameObject.SetActive(false);
	}

	/// <summary>Keeps the result to show (its banner is downloaded by the revolver).</summary>
	public void AddAssets(AssetBundleLoader loader, Data result)
	{
		data = result;
	}

	public void OnLoadAssets(AssetBundleLoader loader)
	{
		if (data == null) return;
		banner.mainTexture = data.tex;
		banner.gameObject.SetActive(data.tex != null);
		nameLabel.text = data.item.name;
		numLabel.text = "x" + data.item.num;
	}

	public void Show(Action onClose)
	{
		this.onClose = onClose;
		gameObject.SetActive(true);
	}

	public void OnClickClose()
	{
		gameObject.SetActive(false);
		if (onClose != null) onClose();
	}
}
