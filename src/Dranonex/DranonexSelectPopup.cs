/*
 * Lists every miko in a scrolling popup and reports the tapped one through onSelect. Show requests
 * the list, and UpdateData marks the currently chosen mid as selected and queues each icon for
 * loading. OnLoadAsset then builds up to 16 pooled rows that OnInitializeItem binds by index. The
 * close path returns selectData to the popup callback.
 */
using System;
using UnityEngine;

namespace Dranonex
{
	public class DranonexSelectPopup : DranonexPopup
	{
		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private UIScrollView scrollView;

		[SerializeField]
		private UISlider slider;

		[SerializeField]
		private GameObject itemPrefab;

		private UIPopup.Callback callback;

		private CharacterIconAsset iconAsset;

		private DranonexSelectData selectData;

		/// <summary>
		/// Set by the top panel, which decides whether a tap switches the character or just closes
		/// the popup.
		/// </summary>
		public OnSelectCallback onSelect;

		public override void Show (UIPopup.Callback callback)
		{
			this.callback = callback;
			iconAsset = new CharacterIconAsset (loader);
			ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService ();
			defaultService.url = "dranonex/";
			defaultService.onRecieveResponse += OnReceiveProtocol;
			// The "unsort" parameter is sent as the char '1'.
			defaultService.request.param.Add ("unsort", '1');
			defaultService.isLoading = false;
			ProtocolManager.Request (defaultService);
			SceneManager instance = MonoSingleton<SceneManager>.instance;
			instance.ShowLoading (true, Loading.TYPE.CONNECT, 0f);
		}

		public void OnReceiveProtocol (ProtocolService.ProtocolServiceBase service)
		{
			UpdateData (new DranonexSelectData (service.responseObject.param));
		}

		private void UpdateData (DranonexSelectData data)
		{
			selectData = data;
			foreach (MikoInfo mikolist in selectData.mikolist) {
				iconAsset.AddLoadMasterId (mikolist.mid);
				// Only entries whose mid equals the reply's mid are marked selected, and every
				// other entry is cleared.
				mikolist.selected = (mikolist.mid == data.mid);
			}
			loader.Load (true);
		}

		public void OnLoadAsset ()
		{
			SceneManager instance = MonoSingleton<SceneManager>.instance;
			instance.HideLoading (0f, false);
			// As in the present popup, base.Show runs only when the popup was not already visible.
			bool activeSelf = base.gameObject.activeSelf;
			base.gameObject.SetActive (true);
			UIScrollContent component = scrollView.GetComponent<UIScrollContent> ();
			component.ResetAll ();
			scrollView.restrictWithinPanel = true;
			component.onInitializeItem = OnInitializeItem;
			component.minIndex = 0;
			// An empty list gives maxIndex -1 and no rows.
			component.maxIndex = (selectData.mikolist.Count - 1);
			// Only 16 or fewer row objects are created, and scrolling reuses them through
			// OnInitializeItem.
			int num = Math.Min (selectData.mikolist.Count, 16);
			for (int i = 0; i < num; i++) {
				GameObject gameObject = NGUITools.AddChild (scrollView.gameObject, itemPrefab);
				DranonexSelectItem component2 = gameObject.GetComponent<DranonexSelectItem> ();
				EventDelegate eventDelegate = new EventDelegate ();
				eventDelegate.target = this;
				// The tap is bound by method name, so OnSelect must keep this name and take a
				// DranonexSelectItem.
				eventDelegate.methodName = "OnSelect";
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

		public void OnSelect (DranonexSelectItem item)
		{
			if (onSelect != null) {
				// Passes the row's MikoInfo, which is null only if the row was never initialized.
				onSelect (item.data);
			}
		}

		public void OnInitializeItem (GameObject obj, int wrapIdx, int realIdx)
		{
			DranonexSelectItem component = obj.GetComponent<DranonexSelectItem> ();
			// realIdx indexes the full mikolist and not just the 16 pooled rows.
			component.Init (iconAsset, selectData.mikolist [realIdx]);
		}

		public void OnPressClose ()
		{
			Close (selectData);
		}

		public delegate void OnSelectCallback (MikoInfo data);
	}
}
