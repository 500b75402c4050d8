/*
 * Lets the player choose a party and start a battle with it, passing that party's pid to the
 * callback. Init registers the party assets with the selector, and the first Show loads them, so
 * Init must come first.
 */
using UnityEngine;
using System;
using Commons;

namespace BattleShip
{
	class BattleShipPartyView : MonoBehaviour
	{
		[SerializeField] BattleShipMainView mainView = null;
		[SerializeField] GameObject navi = null;
		[SerializeField] PartySelector partySelector = null;

		AssetBundleLoader loader = null;
		TopData topData = null;
		Action<int> onExecuteBattleCallback = null;

		bool isLoadedPartyAsset = false;

		internal void Init(AssetBundleLoader loader, TopData topData, Action<int> onExecuteBattleCallback)
		{
			this.loader = loader;
			this.topData = topData;
			this.onExecuteBattleCallback = onExecuteBattleCallback;

			//インスペクタ上での設定が効かないので代入
			partySelector.activeOnly = true;

			partySelector.AddAssets(loader, topData.userData.partyData, topData.userData.lastPartyIndex);
		}

		internal void Show()
		{
			navi.SetActive(false);

			gameObject.SetActive(true);

			if (!isLoadedPartyAsset)
			{
				// isLoadedPartyAsset limits this to a single load across repeated Show calls.
				partySelector.OnLoadAssets(loader, topData.userData.partyData);
				isLoadedPartyAsset = true;
			}
		}

		internal void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnTapReturnButton()
		{
			Hide();

			mainView.Show();

			navi.SetActive(true);
		}

		public void OnTapExecuteBattleButton()
		{
			if(onExecuteBattleCallback != null)
			{
				// Uses whichever party the selector currently shows.
				onExecuteBattleCallback(partySelector.GetCurrentPartyData().pid);
			}
		}
	}
}
