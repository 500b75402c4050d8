/*
 * Fills the colosseum tab of the ranking top. Init activates the object, then gives one shared
 * icon asset and the matching ranking data to each monthly ranker slot and to the weekly, daily,
 * maniac and rookie top slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ranking
{
	public class RankingTopColosseumList : MonoBehaviour
	{
		/// <summary>月間ランキングリスト</summary>
		[SerializeField]
		List<RankingRankerUserPrefab> monthlyRankerList = new List<RankingRankerUserPrefab>();

		/// <summary>週間ランキング</summary>
		[SerializeField]
		RankingRankerUserPrefab weeklyTopRanker;

		/// <summary>デイリーランキング</summary>
		[SerializeField]
		RankingRankerUserPrefab dailyTopRanker;

		/// <summary>マニアック</summary>
		[SerializeField]
		RankingTopItem maniacTopRanker;

		/// <summary>ルーキー</summary>
		[SerializeField]
		RankingRankerUserPrefab rookieTopRanker;

		/// <summary>初期化を行ったか</summary>
		private bool inited = false;

		/// <summary>初期化</summary>
		internal void Init(AssetBundleLoader loader, RankingData data)
		{
			// The object is activated before the inited check, so an early return still shows the
			// list.
			gameObject.SetActive(true);
			if (inited)
			{
				return;
			}

			var asset = new CharacterIconAsset(loader);

			//月間ランキング
			for (int i = 0; i < monthlyRankerList.Count; ++i)
			{
				// Slots are filled only up to the number of monthly entries. With 5 slots and 3
				// entries, slots 3 and 4 keep whatever they held.
				if (i < data.monthlyRankerList.Count)
				{
					monthlyRankerList[i].asset = asset;
					monthlyRankerList[i].data = data.monthlyRankerList[i];
				}
			}

			//週間ランキング
			weeklyTopRanker.asset = asset;
			weeklyTopRanker.data = data.weeklyTopRanker;

			//デイリーランキング
			dailyTopRanker.asset = asset;
			dailyTopRanker.data = data.dailyTopRanker;

			//マニアック
			maniacTopRanker.Init(data.maniacTopRanker, asset);

			//ルーキー
			rookieTopRanker.asset = asset;
			rookieTopRanker.data = data.rookieTopRanker;
		}
	}
}
