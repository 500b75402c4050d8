/*
 * Shows the battleship top screen: the player's remaining battles, rank and score, and a grid of
 * top rankers that opens a profile when tapped. Init fills the player labels from the event data
 * and creates the icon asset only once. Show builds the ranker rows and the logo only on its first
 * call.
 */
using UnityEngine;

namespace BattleShip
{
	class BattleShipMainView : MonoBehaviour
	{
		[SerializeField] UIGrid topRankerGrid = null;
		[SerializeField] GameObject prefab = null;
		[SerializeField] UISprite titleLogoSprite = null;
		[SerializeField] UILabel battleRemainLabel = null;
		[SerializeField] GameObject battleButtonMask = null;

		AssetBundleLoader loader = null;
		CharacterIconAsset iconAsset = null;

		BattleShipType type = default(BattleShipType);
		[SerializeField] UILabel myRankLabel = null;
		[SerializeField] UILabel myScoreLabel = null;
		[SerializeField] UILabel scoreUnitLabel = null;

		TopData data = null;

		bool isInited = false;

		internal void Init(AssetBundleLoader loader, BattleShipType type, TopData data)
		{
			this.loader = loader;
			this.type = type;
			this.data = data;

			if (iconAsset == null)
			{
				iconAsset = new CharacterIconAsset(loader);
			}

			// Battles are offered only while the event is in session with at least one try left.
			// Otherwise the mask covers the battle button and the count label is hidden.
			if (data.userData.remain > 0 && data.state == BattleShipState.IN_SESSION)
			{
				battleRemainLabel.text = Localization.Format("CMN_MORE_TIMES_FORMAT", data.userData.remain);
				battleButtonMask.SetActive(false);
			}
			else
			{
				battleRemainLabel.gameObject.SetActive(false);
				battleButtonMask.SetActive(true);
			}

			myRankLabel.text = data.userData.rank.ToString();
			myScoreLabel.text = data.userData.score;
			scoreUnitLabel.text = data.userData.unit;
		}

		internal void Show()
		{
			gameObject.SetActive(true);

			// Rows come from the data present at the first Show; later Shows keep them, even after
			// another Init.
			if (!isInited)
			{
				foreach (var rankingData in data.rankingList)
				{
					var instance = NGUITools.AddChild(topRankerGrid.gameObject, prefab);
					var rankingPrefab = instance.GetComponent<BattleShipRankingPrefab>();
					rankingPrefab.Init(iconAsset, rankingData, OnTapRankingView);
				}
				topRankerGrid.Reposition();
				isInited = true;

				switch (type)
				{
					case BattleShipType.NORMAL:
						titleLogoSprite.spriteName = "logo_battleship";
						break;
					case BattleShipType.ROOKIE:
						titleLogoSprite.spriteName = "logo_rookieship";
						break;
				}
			}
		}

		void OnTapRankingView(string uid)
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, uid);
		}

		internal void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
