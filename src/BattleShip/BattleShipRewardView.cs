/*
 * Shows a scrollable list of reward ranks and their bonuses for one battleship type. Init must run
 * before Show, because Show uses the loader, type and bonus loaders that Init stores. The first
 * Show requests the rewards from the server and flattens each rank into a RANK row followed by its
 * BONUS rows in contents. It then waits for the asset loader before filling the scroll view. Later
 * calls find contents non-empty and reuse it without a new request.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace BattleShip
{
	internal class BattleShipRewardView : MonoBehaviour {

		[SerializeField] private UILabel battleShipNameLabel;
		[SerializeField] private UIScrollView scrollView;
		[SerializeField] private GameObject prefab;

		private AssetBundleLoader loader;
		private BattleShipType type;
		private BonusData.Loaders loaders;

		private const int listItemMaxNum = 20;

		private List<RewardListData> contents = new List<RewardListData>();

		private class RewardTempData {
			internal readonly string rankName;
			internal readonly List<BonusData.Item> bonusList = new List<BonusData.Item>();

			internal RewardTempData(BonusData.Loaders loaders, IDictionary<string, object> data) {

				object value;
				if(data.TryGetValue("name", out value)) {
					rankName = value.ToString();
				}
				if(data.TryGetValue("bonus_list", out value)) {
					bonusList.AddRange((value as object[]).Select(o => new BonusData.Item(loaders, o as IDictionary<string, object>)));
				}
			}
		}

		/// <summary>
		/// One row of the flattened list: RANK rows carry only name, and BONUS rows carry only
		/// bonusData.
		/// </summary>
		internal class RewardListData {
			internal enum TYPE {
				RANK,
				BONUS,
			}
			internal readonly TYPE type;
			internal readonly string name;
			internal readonly BonusData.Item bonusData;
			internal RewardListData(TYPE type, string name, BonusData.Item bonusData) {
				this.type = type;
				this.name = name;
				this.bonusData = bonusData;
			}
		}

		internal void Init(AssetBundleLoader loader, BattleShipType type) {
			this.loader = loader;
			this.type = type;
			this.loaders = new BonusData.Loaders(loader);
		}

		internal void Show() {
			if(contents.Count > 0) {
				this.gameObject.SetActive(true);
				Commons.ScrollViewUtility.SetScrollView(scrollView, prefab, contents, OnInitilaizeItem, listItemMaxNum);
			} else {
				var service = new ProtocolService.DefaultService();
				service.url = "battleship/reward/";
				service.request.param.Add("type", (int)type);
				service.onRecieveResponse += (response) => {
					object value;
					if(response.responseObject.param.TryGetValue("rewards", out value)) {
						// For two ranks with 2 and 1 bonuses, contents becomes RANK, BONUS, BONUS,
						// RANK, BONUS, which is five rows in server order.
						foreach(var o in (value as object[]).Select(o => new RewardTempData(loaders, o as IDictionary<string, object>))) {
							contents.Add(new RewardListData(RewardListData.TYPE.RANK, o.rankName, null));
							foreach(var bonus in o.bonusList) {
								contents.Add(new RewardListData(RewardListData.TYPE.BONUS, null, bonus));
							}
						}
					}
					loader.onLoad.Add(new EventDelegate(()=>
					{
						// Clears onLoad so this handler is not left registered for a later load.
						loader.onLoad.Clear();
						this.gameObject.SetActive(true);
						Commons.ScrollViewUtility.SetScrollView(scrollView, prefab, contents, OnInitilaizeItem, listItemMaxNum);

						SceneManager.instance.HideLoading();
					}));
					loader.Load();

				};
				service.isLoading = false;
				ProtocolManager.Request(service);
				// The loading overlay shown here is hidden only inside the onLoad handler, after
				// the list has been built.
				SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			}
		}

		void OnInitilaizeItem(GameObject obj, int wrapIndex, int realIndex) {
			// realIndex indexes contents directly, so each recycled item is bound to its own row.
			obj.GetComponent<BattleShipRewardListItem>().Init(loaders, contents[realIndex]);
		}

		internal void Hide() {
			this.gameObject.SetActive(false);
		}
		
		public void OnTapCloseButton() {
			Hide();
		}
	}
}
