/*
 * Receives a single present through the server and then shows what was received: the miko's icon,
 * the bonus icon, its name, the amount and a message. Show sends the present's id and remembers
 * the PresentInfo. OnReceiveProtocol builds the loader set once, keeps the reply data and queues
 * the miko icon for loading. OnLoadAsset fills the labels and opens the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonex
{
	public class DranonexPresentSingle : DranonexPopup
	{
		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private CharacterIconBase mikoIcon;

		[SerializeField]
		private MultiTypeIcon presentIcon;

		[SerializeField]
		private UILabel nameLabel;

		[SerializeField]
		private UILabel numLabel;

		[SerializeField]
		private UILabel messageLabel;

		private UIPopup.Callback callback;

		private BonusData.Loaders loaders;

		private PresentInfo presentInfo;

		private DranonexPresentData presentData;

		/// <summary>
		/// Marked obsolete as an error so that callers must use the overload that takes a
		/// PresentInfo.
		/// </summary>
		[Obsolete("cannot use this function.", true)]
		public override void Show (UIPopup.Callback callback)
		{
		}

		public virtual void Show (PresentInfo info, UIPopup.Callback callback)
		{
			this.callback = callback;
			presentInfo = info;
			ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService ();
			defaultService.url = "dranonex/present/";
			defaultService.onRecieveResponse += OnReceiveProtocol;
			// The id is sent as a one-item list under "receive".
			defaultService.request.param.Add ("receive", new List<long> {
				info.id
			});
			defaultService.isLoading = false;
			ProtocolManager.Request (defaultService);
			SceneManager instance = MonoSingleton<SceneManager>.instance;
			instance.ShowLoading (true, Loading.TYPE.CONNECT, 0f);
		}

		public void OnReceiveProtocol (ProtocolService.ProtocolServiceBase service)
		{
			// Clears the loader before queuing this present's icon, while the loaders wrapper is
			// created only on the first reply and reused afterwards.
			loader.Clear ();
			if (loaders == null) {
				loaders = new BonusData.Loaders (loader);
			}
			presentData = new DranonexPresentData (loaders, service.responseObject.param);
			// Only the icon of the sender miko is queued. The bonus icon is initialized later from
			// the same loaders.
			loaders.iconAsset.AddLoadMasterId (presentInfo.miko.mid);
			loader.Load (true);
		}

		public void OnLoadAsset ()
		{
			SceneManager instance = MonoSingleton<SceneManager>.instance;
			instance.HideLoading (0f, false);
			mikoIcon.Init (presentInfo.miko, loaders.iconAsset, null);
			presentIcon.Init (loaders, presentInfo.bonus, false);
			nameLabel.text = presentInfo.bonus.name;
			// The amount is followed by the localized unit, for example 5 with the unit string
			// appended.
			numLabel.text = presentInfo.bonus.num.ToString () + Localization.Get ("CMN_ITEM_UNIT");
			messageLabel.text = Localization.Format ("SK_GET_PRESENT_FORMAT", presentInfo.miko.name);
			base.Show (callback);
		}

		public void OnPressClose ()
		{
			// Closes with the reply data, which stays null if the popup closes before any reply.
			Close (presentData);
		}
	}
}
