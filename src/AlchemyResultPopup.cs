/*
 * Sends an alchemy request for the selected books and shows the result as a popup. Show sends the
 * request and shows a connect spinner. OnReceiveResponse parses the reply into resultData and
 * queues the bonus, alchemy motion and optional sound assets. OnLoadAsset then builds the view
 * from what was loaded. The steps must run in that order, since OnLoadAsset reads resultData and
 * assets that OnReceiveResponse set up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AlchemyResultPopup : UIPopup
{
	/// <summary>
	/// Adds result fields read from the reply's result dictionary. If that key is missing or is not
	/// a dictionary, every field keeps its default, such as the one-star anim and present set to
	/// true.
	/// </summary>
	public class AlchemyResultData : AlchemyData
	{
		public float delayTime;

		public string seid;

		public BonusData.Item bonus = new BonusData.Item(null, null);

		public string anim = "bookalresult_1star";

		public bool present = true;

		public AlchemyResultData(IDictionary<string, object> data)
			: base(data, null)
		{
			object value;
			if (!data.TryGetValue("result", out value))
			{
				return;
			}
			IDictionary<string, object> dictionary = value as IDictionary<string, object>;
			if (dictionary != null)
			{
				if (dictionary.TryGetValue("bonus", out value))
				{
					bonus = new BonusData.Item(null, value as IDictionary<string, object>);
				}
				if (dictionary.TryGetValue("delay", out value))
				{
					// float.Parse throws if the delay value is not a number.
					delayTime = float.Parse(value.ToString());
				}
				if (dictionary.TryGetValue("seid", out value))
				{
					seid = value.ToString();
				}
				if (dictionary.TryGetValue("anim", out value))
				{
					anim = value.ToString();
				}
				if (dictionary.TryGetValue("presentflg", out value))
				{
					// Only the exact text 1 turns present on; 0, true or any other value turns it
					// off.
					present = value.ToString() == "1";
				}
			}
		}
	}

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private SpineUtility spine;

	[SerializeField]
	private MultiTypeIcon icon;

	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel itemLabel;

	[SerializeField]
	private UILabel msgLabel;

	public AlchemyResultData resultData;

	private BonusData.Loaders loaders;

	private AudioClip seClip;

	/// <summary>
	/// Marked obsolete as an error so a call to it cannot compile; the popup must be opened with
	/// the books overload.
	/// </summary>
	[Obsolete("cannot use this function.", true)]
	public override void Show(UIPopup.Callback callback)
	{
	}

	public virtual void Show(List<AlchemyBookData> books, UIPopup.Callback callback)
	{
		onClose = callback;
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "card/alchemy/execute/";
		List<IDictionary<string, object>> list = new List<IDictionary<string, object>>();
		foreach (AlchemyBookData book in books)
		{
			// Books with nothing selected are left out of the request; for example, select values
			// of 0 and 2 send one entry with num 2.
			if (book.select > 0)
			{
				list.Add(new Dictionary<string, object>
				{
					{
						"id",
						book.skillid.ToString()
					},
					{
						"num",
						book.select.ToString()
					}
				});
			}
		}
		defaultService.request.param.Add("skillid_list", list);
		defaultService.onRecieveResponse += OnReceiveResponse;
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		resultData = new AlchemyResultData(service.responseObject.param);
		loader.Clear();
		// The Loaders wrapper is made once and reused on later responses, while loader.Clear drops
		// the previous asset list.
		if (loaders == null)
		{
			loaders = new BonusData.Loaders(loader);
		}
		resultData.bonus.AddAssets(loaders);
		loader.Add("common/alchemy");
		if (!string.IsNullOrEmpty(resultData.seid))
		{
			loader.Add("se/" + resultData.seid);
		}
		loader.Load(true);
	}

	public void OnLoadAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		base.Show(onClose);
		if (!string.IsNullOrEmpty(resultData.seid))
		{
			seClip = (loader.LoadObject("se/" + resultData.seid, resultData.seid) as AudioClip);
		}
		icon.Init(loaders, resultData.bonus, false);
		titleLabel.text = resultData.bonus.comment;
		itemLabel.text = Localization.Format("CMN_GET_ITEMS_FORMAT", resultData.bonus.name, resultData.bonus.num, Localization.Get("CMN_ITEM_UNIT"));
		msgLabel.gameObject.SetActive(resultData.present);
		SpineUtility.SpineAsset spineAsset = SpineUtility.Load(new SpineUtility.SpineAssetDirect("common/alchemy", "motion"), loader);
		spine.Create(spineAsset, string.Empty, null, -1);
		// The motion is drawn at sorting order 101 and loops the anim named in the reply.
		spine.sortingOrder = 101;
		spine.SetAnimation(0, resultData.anim, true);
		if (seClip != null)
		{
			MonoSingleton<SoundManager>.instance.PlaySE(seClip);
		}
	}
}
