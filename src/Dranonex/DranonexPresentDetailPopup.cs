/*
 * Requests the present-detail list and shows it in a recycling scroll view. Parsing the response
 * queues each found character icon on iconAsset, and then the loader runs. OnLoadAsset hides the
 * loading screen, copies the rows into contents and fills the scroll view. Closing passes the
 * parsed data to Close.
 */
using ProtocolService;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonex
{

	public class DranonexPresentDetailPopup : DranonexPopup
	{
		[SerializeField]
		private AssetBundleLoader loader;
		[SerializeField]
		private UIScrollView scrollView;
		[SerializeField]
		private UISlider slider;
		[SerializeField]
		private GameObject itemPrefab;

		private Callback callback;
		private CharacterIconAsset iconAsset;
		private DranonexPresentDetailData presentData;

		private List<PresentDetailInfo> contents = new List<PresentDetailInfo>();

		public override void Show(Callback callback)
		{
			this.callback = callback;
			this.iconAsset = new CharacterIconAsset(loader);

			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "dranonex/present/detail/";
			service.onRecieveResponse += OnReceiveProtocol;
			service.isLoading = false;
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			UpdateData(new DranonexPresentDetailData(iconAsset, service.responseObject.param));
		}

		private void UpdateData(DranonexPresentDetailData data)
		{
			presentData = data;
			loader.Load(true);
		}

		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();

			// Captured before activation, so base.Show runs only on the first display and not when
			// data is reloaded while the popup is open.
			bool enabled = gameObject.activeSelf;
			gameObject.SetActive(true);

			contents.Clear();
			foreach (var info in presentData.infos)
			{
				contents.Add(info);
			}

			UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
			content.ResetAll();
			scrollView.restrictWithinPanel = true;
			content.onInitializeItem = this.OnInitializeItem;
			content.minIndex = 0;
			// With no rows maxIndex becomes -1, leaving an empty index range.
			content.maxIndex = contents.Count - 1;

			// At most 16 row objects are created; the scroll content reuses them for later rows
			// through onInitializeItem.
			for (int i = 0, size = Math.Min(contents.Count, 16); i < size; ++i)
			{
				GameObject go = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				OnInitializeItem(go, 0, i);
			}

			content.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			slider.value = 0;

			if (!enabled)
			{
				base.Show(callback);
			}
		}

		/// <summary>
		/// Only realIdx picks the row data; wrapIdx is ignored.
		/// </summary>
		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			var script = obj.GetComponent<DranonexPresentInfo>();
			script.Init(iconAsset, contents[realIdx]);
		}

		public void OnPressClose()
		{
			Close(presentData);
		}
	}
}
