/*
 * Shows the daily battleship score ranking with a day picker and the player's own rank, score and
 * icon. Each Show requests "battleship/ranking/" without a day, and picking a day in the popup
 * requests that 1-based day. The response rebuilds the popup, ranker list and player fields. It
 * then waits for the asset loader before filling the scroll view and listening to the popup again.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

namespace BattleShip
{
	class BattleShipRankingView : MonoBehaviour
	{
		[SerializeField] UIScrollablePopupList dayList = null;
		[SerializeField] UIScrollView scrollView = null;
		[SerializeField] GameObject prefab = null;
		[SerializeField] CharacterIconBase icon = null;
		[SerializeField] UILabel myOldRankLabel = null;
		[SerializeField] UILabel myOldScoreLabel = null;
		[SerializeField] UILabel scoreUnitLabel = null;

		CharacterIconBase.Data iconData = null;

		AssetBundleLoader loader = null;
		CharacterIconAsset iconAsset = null;

		BattleShipType type = default(BattleShipType);

		EventDelegate onChangeCallback = null;

		List<BattleShipRankingPrefab.Data> rankerData = new List<BattleShipRankingPrefab.Data>();

		internal void Init(AssetBundleLoader loader, BattleShipType type)
		{
			this.loader = loader;
			this.type = type;

			if (iconAsset == null)
			{
				iconAsset = new CharacterIconAsset(loader);
			}

			// Kept as one instance so it can be detached by Clear and added again after each load.
			onChangeCallback = new EventDelegate(OnValueChangePopupList);
		}

		internal void Show()
		{
			GetRankingData();
		}

		void GetRankingData(int day = 0)
		{
			var service = new ProtocolService.DefaultService();
			service.url = "battleship/ranking/";
			service.request.param.Add("type", (int)type);

			if (day > 0)
			{
				service.requestObject.param.Add("day", day);
			}

			service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response) =>
			{
				// Detaching first stops the items and value set below from firing
				// OnValueChangePopupList and starting another request.
				dayList.onChange.Clear();

				var param = response.responseObject.param;
				object tmp;

				if (param.TryGetValue("lastday", out tmp))
				{
					switch (type)
					{
						case BattleShipType.NORMAL:
							// NORMAL lists day labels: lastday 3 gives days 1, 2 and 3 through
							// CMN_DAYS_FORMAT.
							dayList.items = Enumerable.Range(1, int.Parse(tmp.ToString())).Select((int i) =>
							{
								return Localization.Format("CMN_DAYS_FORMAT", i);
							}).ToList();
							break;

						case BattleShipType.ROOKIE:
							var lastday = int.Parse(tmp.ToString());
							// ROOKIE lists dates ending today in local time: lastday 3 gives today
							// minus 2 days, today minus 1 day, and today.
							dayList.items = Enumerable.Range(1, lastday).Select((int i) => { return DateTime.Today - new TimeSpan(lastday - i, 0, 0, 0); }).Select((DateTime date) =>
							{
								return date.ToString(Localization.Get("BTLSHP_SCORE_RANKING_DATE_FORMAT"));
							}).ToList();
							break;
					}
				}

				if (param.TryGetValue("shownday", out tmp))
				{
					// shownday is 1-based, so shownday 2 selects items[1]. This relies on items
					// already being filled from lastday.
					dayList.value = dayList.items[int.Parse(tmp.ToString()) - 1];
				}

				// Cleared on each response, so switching days replaces the list instead of
				// appending to it.
				rankerData.Clear();
				if (param.TryGetValue("rankers", out tmp))
				{
					rankerData.AddRange((tmp as object[]).Select((object o) =>
					{
						return new BattleShipRankingPrefab.Data(iconAsset, o as IDictionary<string, object>);
					}));
				}

				// The player's icon is built only when mid is present; rarity and awake are
				// optional. The id is queued on iconAsset before loader.Load runs.
				if (param.TryGetValue("mid", out tmp))
				{
					iconData = new CharacterIconBase.Data(long.Parse(tmp.ToString()));

					if (param.TryGetValue("rarity", out tmp))
					{
						iconData.rare = int.Parse(tmp.ToString());
					}

					if (param.TryGetValue("awake", out tmp))
					{
						iconData.awake = int.Parse(tmp.ToString());
					}

					iconAsset.AddLoadMasterId(iconData.mid);
				}

				if (param.TryGetValue("rank", out tmp))
				{
					myOldRankLabel.text = tmp.ToString();
				}

				if (param.TryGetValue("score", out tmp))
				{
					myOldScoreLabel.text = tmp.ToString();
				}

				if (param.TryGetValue("unit", out tmp))
				{
					scoreUnitLabel.text = tmp.ToString();
				}
				
				loader.onLoad.Add(new EventDelegate(() =>
				{
					loader.onLoad.Clear();
					gameObject.SetActive(true);
					icon.Init(iconData, iconAsset, null);
					icon.enbableCollider = false;

					Commons.ScrollViewUtility.SetScrollView(scrollView, prefab, rankerData, OnInitializeItem, 9);

					dayList.onChange.Add(onChangeCallback);

					MonoSingleton<SceneManager>.instance.HideLoading();
				}));

				loader.Load(true);
			};

			service.isLoading = false;
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true);
		}

		void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			obj.GetComponent<BattleShipRankingPrefab>().Init(iconAsset, rankerData[realIdx], OnTapRankingPrefab);
		}

		void OnTapRankingPrefab(string uid)
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, uid);
		}

		internal void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnTapReturnButton()
		{
			Hide();
		}

		void OnValueChangePopupList()
		{
			// Maps the selected label back to a 1-based day, e.g. the third item gives day 3. A
			// value not in items gives IndexOf -1, so day 0, and the request then omits the day.
			GetRankingData(dayList.items.IndexOf(dayList.value) + 1);
		}
	}
}
