using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// My Page's battleship entrance (a back and a front one): shown when the home/ answer holds
/// "bs_data"; a tap runs the action My Page gave (the front one opens the BattleShip scene).
/// </summary>
public class MyPageBattleShipEntrance : MonoBehaviour
{
	[SerializeField]
	private UITexture texture;

	private Data data;
	private AssetBundleLoader loader;
	private Action onTap;

	public class Data
	{
		public int id;

		public Data(IDictionary<string, object> data)
		{
			object obj;
			if (data != null && data.TryGetValue("id", out obj)) id = int.Parse(obj.ToString());
		}

		public string AssetName { get { return "home_bg/battleship/" + id; } }
	}

	internal void AddAsset(AssetBundleLoader loader, Data data, Action onTap)
	{
		this.loader = loader;
		this.data = data;
		this.onTap = onTap;
		loader.Add(data.AssetName);
	}

	internal void OnLoadAsset()
	{
		gameObject.SetActive(data != null);
		if (data != null) texture.mainTexture = loader.LoadObject(data.AssetName, "N.png") as Texture2D;
	}

	internal void ReShow()
	{
		gameObject.SetActive(data != null);
	}

	internal void ExecuteGotoBattleShipEffect()
	{
		if (onTap != null) onTap();
	}

	private void OnClick()
	{
		ExecuteGotoBattleShipEffect();
	}
}
