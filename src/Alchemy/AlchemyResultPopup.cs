/*
 * Sends an alchemy request for the selected books and shows its result in a popup. Show sends the
 * request and shows a connection loading screen. OnReceiveResponse parses the reply into
 * AlchemyResultData and queues the bonus assets, the "common/alchemy" bundle and an optional sound
 * on the loader. OnLoadAsset then hides the loading screen, opens the popup and fills it from
 * resultData, so it needs OnReceiveResponse to have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alchemy
{
	public class AlchemyResultPopup : UIPopup
	{
		Callback onClose;
		[SerializeField] AssetBundleLoader loader;
		[SerializeField] SpineUtility spine;
		[SerializeField] MultiTypeIcon icon;
		[SerializeField] UILabel titleLabel;
		[SerializeField] UILabel itemLabel;
		[SerializeField] UILabel msgLabel;
		/// <summary>
		/// Marked obsolete as an error, so the callback-only Show cannot be called and callers must
		/// use the overload that takes books.
		/// </summary>
		[System.Obsolete("cannot use this function.", true)]
		public override void Show(Callback callback)
		{

		}

		public AlchemyResultData resultData;

		private BonusData.Loaders loaders;
		private AudioClip seClip;

		public virtual void Show(List<AlchemyBookData> books, Callback callback)
		{
			onClose = callback;

			var param = new ProtocolService.DefaultService();
			param.url = "card/alchemy/execute/";
			var ids = new List<IDictionary<string, object>>();
			foreach (var book in books)
			{
				// Only books with select above 0 are sent, each as a string id and a string count.
				if (book.select > 0)
				{
					ids.Add(new Dictionary<string, object>()
					{
						{"id", book.skillid.ToString()},
						{"num", book.select.ToString()},
					});
				}
			}

			param.request.param.Add("skillid_list", ids);
			param.onRecieveResponse += OnReceiveResponse;
			param.isLoading = false;
			ProtocolManager.Request(param);

			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		public void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
		{
			resultData = new AlchemyResultData(service.responseObject.param);

			loader.Clear();
			// The loaders wrapper is created once and reused on later responses, while loader is
			// cleared each time.
			if (loaders == null) loaders = new BonusData.Loaders(loader);
			resultData.bonus.AddAssets(loaders);
			loader.Add("common/alchemy");
			if (!string.IsNullOrEmpty(resultData.seid)) loader.Add("se/" + resultData.seid);
			loader.Load();
		}

		public void OnLoadAsset()
		{
			SceneManager.instance.HideLoading();
			base.Show(onClose);

			if (!string.IsNullOrEmpty(resultData.seid))
			{
				seClip = loader.LoadObject("se/" + resultData.seid, resultData.seid) as AudioClip;
			}

			icon.Init(loaders, resultData.bonus);
			titleLabel.text = resultData.bonus.comment;
			itemLabel.text = Localization.Format(
				"CMN_GET_ITEMS_FORMAT",
				resultData.bonus.name,
				resultData.bonus.num,
				Localization.Get("CMN_ITEM_UNIT")
				);

			// The message label stays visible unless the reply sets presentflg to something other
			// than "1".
			msgLabel.gameObject.SetActive(resultData.present);

			var spineAssetDirect = new SpineUtility.SpineAssetDirect("common/alchemy", "motion");
			SpineUtility.SpineAsset spineAsset = SpineUtility.Load(spineAssetDirect, loader);
			spine.Create(spineAsset, "");
			spine.sortingOrder = 101;
			spine.SetAnimation(resultData.anim);

			if (seClip != null)
			{
				SoundManager.instance.PlaySE(seClip);
			}
		}

		/// <summary>
		/// The AlchemyData constructor also runs on the same reply, so any "skillbooks" and
		/// "maxskills" in it are parsed too; each field keeps its default when "result" or its key
		/// is missing.
		/// </summary>
		public class AlchemyResultData : AlchemyData
		{
			public float delayTime = 0f;
			public BonusData.Item bonus = new BonusData.Item(null, null);
			public string seid = null;
			public string anim = "bookalresult_1star";
			public bool present = true;

			public AlchemyResultData(IDictionary<string, object> data) : base(data)
			{
				object result;
				if (data.TryGetValue("result", out result))
				{
					IDictionary<string, object> resultData = result as IDictionary<string, object>;
					if (resultData != null)
					{
						if (resultData.TryGetValue("bonus", out result))
						{
							bonus = new BonusData.Item(null, result as IDictionary<string, object>);
						}

						if (resultData.TryGetValue("delay", out result))
						{
							delayTime = float.Parse(result.ToString());
						}

						if (resultData.TryGetValue("seid", out result))
						{
							seid = result.ToString();
						}

						if (resultData.TryGetValue("anim", out result))
						{
							anim = result.ToString();
						}

						if (resultData.TryGetValue("presentflg", out result))
						{
							// Only the string "1" sets present, and any other value clears it.
							present = result.ToString() == "1";
						}
					}
				}
			}
		}
	}
}
