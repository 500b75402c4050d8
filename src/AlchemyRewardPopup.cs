/*
 * Fetches the alchemy reward table for one tid and lists it as header rows and item rows in a
 * scrolling table. Show requests the detail. OnReceiveResponse turns bonus_list into
 * AlchemyRewardData entries and starts asset loading. OnLoadAsset then rebuilds the rows from
 * rewardList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AlchemyRewardPopup : UIPopup
{
	/// <summary>
	/// One reward group. star and name default to 1 and empty, and items stay empty when bonuses is
	/// absent.
	/// </summary>
	public class AlchemyRewardData
	{
		public int star = 1;

		public string name = string.Empty;

		public List<BonusData.Item> items = new List<BonusData.Item>();

		public AlchemyRewardData(IDictionary<string, object> data, BonusData.Loaders loaders)
		{
			object value;
			if (data.TryGetValue("stars", out value))
			{
				star = int.Parse(value.ToString());
			}
			if (data.TryGetValue("name", out value))
			{
				name = value.ToString();
			}
			if (!data.TryGetValue("bonuses", out value))
			{
				return;
			}
			foreach (object bonus in value as object[])
			{
				// Each item gets loaders through its constructor, unlike the result popup, which
				// creates its item without loaders and calls AddAssets afterwards.
				items.Add(new BonusData.Item(loaders, bonus as IDictionary<string, object>));
			}
		}
	}

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UITable table;

	[SerializeField]
	private GameObject headerPrefab;

	[SerializeField]
	private GameObject itemPrefab;

	private BonusData.Loaders loaders;

	private List<AlchemyRewardData> rewardList = new List<AlchemyRewardData>();

	[Obsolete("cannot use this function.", true)]
	public override void Show(UIPopup.Callback callback)
	{
	}

	public virtual void Show(long tid)
	{
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "card/alchemy/detail/";
		defaultService.request.param.Add("tid", tid.ToString());
		defaultService.onRecieveResponse += OnReceiveResponse;
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		loader.Clear();
		// Both lists are cleared first, so a repeat request replaces the earlier rewards instead
		// of adding to them.
		rewardList.Clear();
		if (loaders == null)
		{
			loaders = new BonusData.Loaders(loader);
		}
		object value;
		if (service.responseObject.param.TryGetValue("bonus_list", out value))
		{
			foreach (object reward in value as object[])
			{
				rewardList.Add(new AlchemyRewardData(reward as IDictionary<string, object>, loaders));
			}
		}
		loader.Load(true);
	}

	public void OnLoadAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		base.Show(null);
		// Old rows are destroyed before rebuilding, so reopening the popup does not duplicate
		// them.
		NGUITools.DestroyChildren(table.transform);
		foreach (AlchemyRewardData rewardData in rewardList)
		{
			UILabel component = NGUITools.AddChild(table.gameObject, headerPrefab).GetComponent<UILabel>();
			component.text = rewardData.name;
			foreach (BonusData.Item item in rewardData.items)
			{
				AlchemyDetailItem component2 = NGUITools.AddChild(table.gameObject, itemPrefab).GetComponent<AlchemyDetailItem>();
				// loaders is assigned before data because the data setter passes loaders into
				// icon.Init.
				component2.loaders = loaders;
				component2.data = item;
			}
		}
		// Reposition lays out the new children, then the scroll view resets to its start position.
		table.Reposition();
		scrollView.ResetPosition();
	}
}
