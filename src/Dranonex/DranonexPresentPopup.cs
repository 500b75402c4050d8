/*
 * Fetches the player's present list from the server and shows it in a scrolling popup. Show stores
 * the callback, builds the loader set and sends the request. OnReceiveProtocol hands the reply to
 * UpdateData, which queues an icon for each present's miko and starts the asset load. OnLoadAsset
 * then copies the presents into contents and builds the pooled list rows, whose data is bound
 * through OnInitializeItem. Receiving all presents goes through multiPopup, and a
 * DranonexPresentData result runs UpdateData again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonex
{
	public class DranonexPresentPopup : DranonexPopup
	{
		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private UIScrollView scrollView;

		[SerializeField]
		private UISlider slider;

		[SerializeField]
		private GameObject itemPrefab;

		[SerializeField]
		private Commons.LongTap allButton;

		[SerializeField]
		private DranonexPresentMulti multiPopup;

		private UIPopup.Callback callback;

		/// <summary>
		/// Created fresh in each Show around the serialized loader, and shared with every list row
		/// and with multiPopup.
		/// </summary>
		private BonusData.Loaders loaders;

		/// <summary>
		/// Flat copy of presentData.presents that OnInitializeItem indexes by realIdx, so it must
		/// be refilled before any row is initialized.
		/// </summary>
		private List<PresentInfo> contents = new List<PresentInfo> ();

		private DranonexPresentData presentData;

		public override void Show (UIPopup.Callback callback)
		{
			this.callback = callback;
			loaders = new BonusData.Loaders (loader);
			ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService ();
			defaultService.url = "dranonex/present/";
			// The reply is handled in OnReceiveProtocol, which needs loaders from the line above
			// to already exist.
			defaultService.onRecieveResponse += OnReceiveProtocol;
			defaultService.isLoading = false;
			ProtocolManager.Request (defaultService);
			SceneManager instance = MonoSingleton<SceneManager>.instance;
			// The connect loading screen stays up through the request and the asset load, and is
			// hidden only in OnLoadAsset.
			instance.ShowLoading (true, Loading.TYPE.CONNECT, 0f);
		}

		public void OnReceiveProtocol (ProtocolService.ProtocolServiceBase service)
		{
			UpdateData (new DranonexPresentData (loaders, service.responseObject.param));
		}

		private void UpdateData (DranonexPresentData data)
		{
			presentData = data;
			foreach (PresentInfo item in presentData.presents) {
				loaders.iconAsset.AddLoadMasterId (item.miko.mid);
			}
			// Loading runs again on every UpdateData, including the reload after receiving all
			// presents.
			loader.Load (true);
		}

		public void OnLoadAsset ()
		{
			SceneManager instance = MonoSingleton<SceneManager>.instance;
			instance.HideLoading (0f, false);
			// Records whether the popup was already open, so that a reload after a receive
			// refreshes the rows without calling base.Show a second time.
			bool activeSelf = base.gameObject.activeSelf;
			base.gameObject.SetActive (true);
			// With no presents the receive-all button is disabled, matching the guard in
			// OnPressAllReceive.
			allButton.isEnabled = (presentData.presents.Count > 0);
			contents.Clear ();
			foreach (PresentInfo present in presentData.presents) {
				contents.Add (present);
			}
			int count = contents.Count;
			UIScrollContent component = scrollView.GetComponent<UIScrollContent> ();
			component.ResetAll ();
			scrollView.restrictWithinPanel = true;
			component.onInitializeItem = OnInitializeItem;
			component.minIndex = 0;
			component.maxIndex = count - 1;
			// At most 16 row objects are created and the scroll content recycles them over the
			// full index range. For example, 40 presents give 16 rows with maxIndex 39, and 0
			// presents give no rows with maxIndex -1.
			int num = Math.Min (count, 16);
			for (int i = 0; i < num; i++) {
				GameObject gameObject = NGUITools.AddChild (scrollView.gameObject, itemPrefab);
				DranonexPresentItem component2 = gameObject.GetComponent<DranonexPresentItem> ();
				component2.loaders = loaders;
				EventDelegate eventDelegate = new EventDelegate ();
				eventDelegate.target = this;
				// The tap handler is bound by method name with the row as its argument, so
				// renaming OnPressReceive silently breaks the binding.
				eventDelegate.methodName = "OnPressReceive";
				eventDelegate.parameters [0].obj = component2;
				EventDelegate.Set (component2.button.onTap, eventDelegate);
				OnInitializeItem (gameObject, 0, i);
			}
			component.SortBasedOnScrollMovement ();
			scrollView.ResetPosition ();
			slider.value = 0f;
			if (!activeSelf) {
				base.Show (callback);
			}
		}

		public void OnPressReceive (DranonexPresentItem item)
		{
		}

		public void OnPressAllReceive ()
		{
			if (presentData.presents.Count > 0) {
				multiPopup.Show (loaders, presentData.presents, OnPresentCallback);
			}
		}

		private void OnPresentCallback (object obj)
		{
			// Only a DranonexPresentData result triggers a reload. Null or any other object leaves
			// the list unchanged.
			DranonexPresentData x = obj as DranonexPresentData;
			if (x != null) {
				// The loading screen is shown again because UpdateData starts a new load, and
				// OnLoadAsset hides the screen when it runs.
				MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT, 0f);
				UpdateData (x);
			}
		}

		public void OnInitializeItem (GameObject obj, int wrapIdx, int realIdx)
		{
			DranonexPresentItem component = obj.GetComponent<DranonexPresentItem> ();
			// realIdx must lie between 0 and contents.Count - 1, the same range set as minIndex
			// and maxIndex.
			component.info = contents [realIdx];
		}

		public void OnPressClose ()
		{
			// Passes the latest present data to the close callback, where the top panel compares
			// its count with present_num.
			Close (presentData);
		}
	}
}
