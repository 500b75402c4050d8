/*
 * Row in the link field ranking list. The nested Data class parses one ranking dictionary into
 * rank, uid, name, two title ids, points and optional character icon data, and registers the
 * character's mid with the shared icon asset. Init shows a badge sprite for the rank, binds the
 * icon so a tap opens that user's profile, and fills in the name, points and title.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LinkField
{
	public class LinkFieldRankingPrefab : MonoBehaviour
	{
		[SerializeField]
		private UISprite rankNumSprite;
		[SerializeField]
		private UILabel rankNumLabel;

		// アイコン
		[SerializeField]
		private CharacterIconBase icon;
		// ランキング名
		[SerializeField]
		private UILabel rankerNameLabel;
		// 称号
		[SerializeField]
		private UILabel rankerTitleLabel;
		// PtLabel
		[SerializeField]
		private UILabel rankerPointLabel;

		private Data data;

		internal class Data
		{
			internal int rank { get; private set; }
			internal string uid { get; private set; }
			internal string name { get; private set; }
			internal int title1 { get; private set; }
			internal int title2 { get; private set; }
			internal int point { get; private set; }
			internal CharacterIconBase.Data iconData{ get; private set; }

			internal Data(CharacterIconAsset iconAsset, IDictionary<string,object> data)
			{
				object o;
				if (data.TryGetValue("rank", out o)) rank = int.Parse(o.ToString());
				if (data.TryGetValue("uid", out o)) uid = o.ToString();
				if (data.TryGetValue("name", out o)) name = o.ToString();
				if (data.TryGetValue("title1", out o)) title1 = int.Parse(o.ToString());
				if (data.TryGetValue("title2", out o)) title2 = int.Parse(o.ToString());
				if (data.TryGetValue("point", out o)) point = int.Parse(o.ToString());

				// Without a char entry, iconData stays null.
				if (data.TryGetValue("char", out o))
				{
					var testDic = o as IDictionary<string, object>;
					iconData = new CharacterIconBase.Data();

					// アイコン情報
					if (testDic.TryGetValue("mid", out o))
					{
						iconData.mid = long.Parse(o.ToString());
						// Registers the mid with the shared icon asset, which is the same asset
						// later passed to Init.
						iconAsset.AddLoadMasterId(iconData.mid);
					}
					if (testDic.TryGetValue("attr", out o)) iconData.attr = int.Parse(o.ToString());
					if (testDic.TryGetValue("rarity", out o)) iconData.rare = int.Parse(o.ToString());
					if (testDic.TryGetValue("awake", out o)) iconData.awake = int.Parse(o.ToString());
				}
			}
		}

		/// <summary>
		/// リストの初期化
		/// </summary>
		internal void Init(CharacterIconAsset iconAsset, Data data)
		{
			this.data = data;

			// 順位
			rankNumLabel.gameObject.SetActive(false);
			// Ranks 1, 2 and 3 each get their own badge with the number label hidden. Every other
			// rank, including 0 from a missing key, uses the fourth badge with the number shown.
			switch (data.rank)
			{
				case 1:
					rankNumSprite.spriteName = "ranking_batch_a";
					break;
				case 2:
					rankNumSprite.spriteName = "ranking_batch_b";
					break;
				case 3:
					rankNumSprite.spriteName = "ranking_batch_c";
					break;
				default:
					rankNumSprite.spriteName = "ranking_batch_d";
					rankNumLabel.gameObject.SetActive(true);
					rankNumLabel.text = data.rank.ToString();
					break;
			}

			// キャラクターアイコン
			icon.Init(data.iconData, iconAsset);
			icon.onClickCallback = (dummy) =>
			{
				// Captures the data parameter, so the profile opened is always the one bound in
				// this call.
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, data.uid);
			};

			// ユーザー情報
			rankerNameLabel.text = data.name;
			// Adds the current culture's group separator, so 12345 shows as 12,345pt in a culture
			// that groups with commas.
			rankerPointLabel.text = string.Format("{0:#,0}pt", data.point);
			rankerTitleLabel.text = TitleData.GetTitle(data.title1, data.title2).name;
		}
	}
}
