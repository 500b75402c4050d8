/*
 * Fills one row of a ranking list. The nested Data reads optional string-keyed entries and builds
 * icon data only when "mid" is present, queuing that id on the icon asset for loading. Init caches
 * the LongTap component on first use and enables it only when a callback is supplied. It then
 * picks a badge sprite from the rank and fills the icon, title, names and score. Icon clicks route
 * through OnTapThis, which passes the ranker's uid to the callback when one was given.
 */
using Commons;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BattleShip
{
	internal class BattleShipRankingPrefab : MonoBehaviour
	{
		internal class Data
		{
			internal string uid;

			internal string name;

			internal int title1;

			internal int title2;

			internal string guildName;

			internal CharacterIconBase.Data iconData;

			internal int rank;

			internal string score;

			internal string unit;

			internal Data(CharacterIconAsset iconAsset, IDictionary<string, object> data)
			{
				object value;
				if (data.TryGetValue("uid", out value))
				{
					uid = value.ToString();
				}
				if (data.TryGetValue("name", out value))
				{
					name = value.ToString();
				}
				if (data.TryGetValue("title1", out value))
				{
					title1 = int.Parse(value.ToString());
				}
				if (data.TryGetValue("title2", out value))
				{
					title2 = int.Parse(value.ToString());
				}
				if (data.TryGetValue("gname", out value))
				{
					guildName = value.ToString();
				}
				// Rarity and awake are read only inside this branch. Without "mid", iconData stays
				// null and both keys are ignored even if present.
				if (data.TryGetValue("mid", out value))
				{
					iconData = new CharacterIconBase.Data(long.Parse(value.ToString()));
					if (data.TryGetValue("rarity", out value))
					{
						iconData.rare = int.Parse(value.ToString());
					}
					if (data.TryGetValue("awake", out value))
					{
						iconData.awake = int.Parse(value.ToString());
					}
					iconAsset.AddLoadMasterId(iconData.mid);
				}
				if (data.TryGetValue("rank", out value))
				{
					rank = int.Parse(value.ToString());
				}
				if (data.TryGetValue("score", out value))
				{
					score = value.ToString();
				}
				if (data.TryGetValue("unit", out value))
				{
					unit = value.ToString();
				}
			}
		}

		[SerializeField]
		private UISprite rankSprite;

		[SerializeField]
		private UILabel rankLabel;

		[SerializeField]
		private CharacterIconBase userIcon;

		[SerializeField]
		private UserTitlePrefab titlePrefab;

		[SerializeField]
		private UILabel userNameLabel;

		[SerializeField]
		private UILabel guildNameLabel;

		[SerializeField]
		private UILabel scoreLabel;

		[SerializeField]
		private UILabel scoreUnitLabel;

		private Data ranker;

		private System.Action<string> onTapCallback;

		private LongTap longtap;

		internal void Init(CharacterIconAsset iconAsset, Data ranker, System.Action<string> onTapCallback = null)
		{
			this.ranker = ranker;
			this.onTapCallback = onTapCallback;
			// GetComponent runs only while nothing is cached, so later Init calls on the same row
			// reuse the same LongTap.
			if (null == longtap)
			{
				longtap = base.gameObject.GetComponent<LongTap>();
			}
			longtap.isEnabled = (null != onTapCallback);
			// The numeric label shows only above rank 3. A rank of 0, which is the default when
			// "rank" is missing, hides the label but still takes the default badge.
			rankLabel.gameObject.SetActive(ranker.rank > 3);
			switch (ranker.rank)
			{
			case 1:
				rankSprite.spriteName = "ranking_batch_a";
				break;
			case 2:
				rankSprite.spriteName = "ranking_batch_b";
				break;
			case 3:
				rankSprite.spriteName = "ranking_batch_c";
				break;
			default:
				rankSprite.spriteName = "ranking_batch_d";
				rankLabel.text = ranker.rank.ToString();
				break;
			}
			// iconData is passed as it is, including null when "mid" was missing.
			userIcon.Init(ranker.iconData, iconAsset, null);
			userIcon.onClickCallback = delegate
			{
				OnTapThis();
			};
			titlePrefab.Init(ranker.title1, ranker.title2);
			userNameLabel.text = ranker.name;
			guildNameLabel.text = ranker.guildName;
			scoreLabel.text = ranker.score;
			scoreUnitLabel.text = ranker.unit;
		}

		public void OnTapThis()
		{
			// With no callback, both icon clicks and direct calls do nothing.
			if (onTapCallback != null)
			{
				onTapCallback(ranker.uid);
			}
		}
	}
}
