/*
 * Runs the popup that opens a present pack. Show stores the box, loaders and item, then shows the
 * confirm view. OnClickPackOpen sends a pack-open request for the item's id and, when the response
 * arrives, replaces the confirm view with the success or failure view. On success the response
 * becomes a pack party, which the two follow-up buttons read to open party editing or a caution
 * alert, and the owning Present's active tab is asked to reload. The three nested views share a
 * base that switches one root object, and each fills an item icon and a localized label.
 */
namespace PresentBox
{
	using ProtocolService;
	using System.Collections.Generic;
	using UnityEngine;

	public class PresentPackItemOpenPopup : MonoBehaviour
	{
		/// <summary>
		/// The views are plain serialized classes, not components, so their objects and widgets are
		/// wired in the inspector on this popup.
		/// </summary>
		[SerializeField] private ConfirmView confirmView;
		[SerializeField] private SuccessView successView;
		[SerializeField] private FailureView failureView;

		private BonusData.Loaders loaders = null;
		private PresentData.Item data = null;
		/// <summary>
		/// Stays null until a pack-open response contains "success"; both party buttons do nothing
		/// while it is null.
		/// </summary>
		private PartyData.PackParty packParty = null;
		private Present root = null;

		public void Show(Present root, BonusData.Loaders loaders, PresentData.Item data)
		{
			this.root = root;
			this.loaders = loaders;
			this.data = data;

			// Every view is hidden first so a reused popup never leaves an earlier success or
			// failure view showing under the confirm view.
			this.confirmView.Hide();
			this.successView.Hide();
			this.failureView.Hide();

			this.gameObject.SetActive(true);
			this.confirmView.Show(loaders, data);
		}

		public void OnTapCancel()
		{
			this.gameObject.SetActive(false);
		}

		public void OnClickPackOpen()
		{
			// Cleared before each request so a failed open cannot leave the previous party usable.
			this.packParty = null;

			var service = new DefaultService();

			service.url = "present/packopen/";
			service.request.param.Add("id", data.id);

			service.onRecieveResponse += response =>
			{
				MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

				this.confirmView.Hide();

				IDictionary<string, object> obj = response.responseObject.param;
				object success;

				// Only the presence of the key is tested; its value is never read.
				if (obj.TryGetValue("success", out success))
				{
					this.successView.Show(loaders, data, obj);

					this.packParty = new PartyData.PackParty(obj);

					root.ActiveTabView.RequestIndex(true);
				}
				else
				{
					failureView.Show(loaders, data, obj);
				}
			};

			// The service's own loading display is turned off; the scene loading overlay is shown
			// here and hidden in the response callback instead.
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		public void OnClickSetPartyPack()
		{
			if (packParty != null)
			{
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.PartyEdit, packParty);
			}
		}

		public void OnClickNotSetPartyPack()
		{
			if (this.packParty != null && string.IsNullOrEmpty(packParty.manual_desc) == false)
			{
				Alert.cautionDesc = packParty.manual_desc;

				MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
			}
		}

		[System.Serializable]
		private class BaseView
		{
			[SerializeField] private GameObject baseGroup;

			/// <summary>
			/// Only Show is virtual; each subclass adds an overload with data that fills its
			/// widgets and then calls this.
			/// </summary>
			public virtual void Show() { this.baseGroup.SetActive(true); }
			public void Hide() { this.baseGroup.SetActive(false); }
		}

		[System.Serializable]
		private class ConfirmView : BaseView
		{
			[SerializeField] private ItemIcon itemIcon;
			[SerializeField] private UILabel label1;

			public void Show(BonusData.Loaders loaders, BonusData.Item item)
			{
				itemIcon.Init(loaders.itemAsset, item.category, item.type, (int)item.mid);
				this.label1.text = Localization.Format("PRESENT_RECEIVED_CONFIRM_FORMAT", item.name);
				base.Show();
			}
		}

		[System.Serializable]
		private class SuccessView : BaseView
		{
			[SerializeField] private ItemIcon itemIcon;
			[SerializeField] private UILabel label;

			public void Show(BonusData.Loaders loaders, BonusData.Item item, IDictionary<string, object> dict)
			{
				this.itemIcon.Init(loaders.itemAsset, item.category, item.type, (int)item.mid);
				this.label.text = Localization.Format("PRESENT_SET_PARTY_CONFIRM_FORMAT", System.Environment.NewLine, item.name);
				base.Show();
			}
		}

		[System.Serializable]
		private class FailureView : BaseView
		{
			[SerializeField] private ItemIcon itemIcon;
			[SerializeField] private UILabel label;

			public void Show(BonusData.Loaders loaders, BonusData.Item item, IDictionary<string, object> data)
			{
				this.itemIcon.Init(loaders.itemAsset, item.category, item.type, (int)item.mid);

				object temp;

				// Each missing count falls back to "0", so a response without "own_card" still
				// formats, with "0" as the first count.
				this.label.text = Localization.Format("PRESENT_HAVE_FORMAT", System.Environment.NewLine,
					data.TryGetValue("own_card", out temp) ? temp.ToString() : 0.ToString(),
					data.TryGetValue("card_limit", out temp) ? temp.ToString() : 0.ToString(),
					data.TryGetValue("own_accs", out temp) ? temp.ToString() : 0.ToString(),
					data.TryGetValue("accs_limit", out temp) ? temp.ToString() : 0.ToString());

				base.Show();
			}
		}
	}
}
