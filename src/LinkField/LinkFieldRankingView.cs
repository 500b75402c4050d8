/*
 * Ranking popup for the link field. Show parses the ranking list and adds a handler to the
 * loader's onLoad, then starts the load; the handler activates the view and builds the scroll view
 * from the rows. If the days value equals the one from the previous Show, the view is just
 * reactivated and the earlier list is kept.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LinkField
{
	public class LinkFieldRankingView : MonoBehaviour
	{
		// ベースになるScrollView
		[SerializeField]
		private UIScrollView scrollView;

		// 周回数
		private int before_days;
		// 周回数を受け取り済みか
		private bool hasBeforeDays;

		// 周回ランキングのリスト
		private List<LinkFieldRankingPrefab.Data> rankingDataList = new List<LinkFieldRankingPrefab.Data>();
		// ランキングリストのPrefab
		[SerializeField]
		private GameObject prefab;
		// アイコンアセット
		private CharacterIconAsset iconAsset;

		internal void Show(AssetBundleLoader loader, IDictionary<string, object> data)
		{
			// Created on the first Show with that call's loader and reused by every later Show.
			if (iconAsset == null) iconAsset = new CharacterIconAsset(loader);

			object o;
			if (data.TryGetValue("days", out o))
			{
				int day = int.Parse(o.ToString());
				// hasBeforeDays keeps a first value of 0 from matching the default field before
				// any days value has been stored.
				if (hasBeforeDays && day == before_days)
				{
					SetActive(true);
					return;
				}
				else
				{
					before_days = day;
					hasBeforeDays = true;
				}
			}

			// ランキング
			if (data.TryGetValue("ranking", out o))
			{
				rankingDataList.Clear();
				// Parsing each row registers its character mid on iconAsset before the load below
				// starts.
				rankingDataList.AddRange((o as object[]).Select(x => new LinkFieldRankingPrefab.Data(iconAsset, x as IDictionary<string, object>)));
			}

			loader.onLoad.Add(new EventDelegate(() =>
				{
					// Clears the loader's onLoad handlers first, so this handler runs only once
					// per load.
					loader.onLoad.Clear();

					SetActive(true);

					Commons.ScrollViewUtility.SetScrollView(scrollView, prefab, rankingDataList, OnInitializeItem, 10);
				}));
			loader.Load(true);
		}

		private void SetActive(bool value)
		{
			gameObject.SetActive(value);
		}

		/// <summary>
		/// スクロールビューの要素生成用コールバック
		/// </summary>
		private void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			var item = obj.GetComponent<LinkFieldRankingPrefab>();
			item.Init(iconAsset, rankingDataList[realIdx]);
		}

		/// <summary>
		/// 閉じるボタンが押されたときの処理
		/// </summary>
		public void OnClickCloseButton()
		{
			SetActive(false);
		}
	}
}
