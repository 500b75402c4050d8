/*
 * Fills the event tab with personal and guild event rows and up to two section headers. Rows are
 * bound to ranking data or hidden, and headers are assigned so that the first visible section
 * always uses firstHeader. The object hides itself when no rows are visible. The first full run
 * sets inited, so later calls only reactivate the object.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Ranking
{
	public class RankingTopEventList : MonoBehaviour
	{
		/// <summary>
		/// A section header: its root object, separator bar and title label.
		/// </summary>
		[Serializable]
		class RankingTopEventHeader
		{
			public GameObject root;
			public GameObject barSprite;
			public UILabel title;
		}

		[SerializeField]
		List<EventRankItem> personalList = new List<EventRankItem>();

		[SerializeField]
		List<EventRankItem> guildList = new List<EventRankItem>();

		[SerializeField]
		UITable table;

		[SerializeField]
		RankingTopEventHeader firstHeader;
		
		[SerializeField]
		RankingTopEventHeader secondHeader;

		/// <summary>初期化を行ったか</summary>
		private bool inited = false;
		
		/// <summary>初期化</summary>>
		internal void Init(AssetBundleLoader loader, ImageLoader imageLoader, RankingData data)
		{
			gameObject.SetActive(true);
			if (inited)
			{
				return;
			}
			
			// ヘッダー初期化
			firstHeader.root.SetActive(false);
			firstHeader.barSprite.SetActive(false);
			secondHeader.root.SetActive(false);
			secondHeader.barSprite.SetActive(true);

			//個人ランキング
			for (int i = 0; i < personalList.Count; ++i)
			{
				// Rows past the number of events are hidden. For example, 4 rows and 2 events show
				// rows 0 and 1 and hide rows 2 and 3.
				if (i < data.eventList.Count)
				{
					personalList[i].loader = loader;
					personalList[i].imageLoader = imageLoader;
					personalList[i].data = data.eventList[i];
					personalList[i].gameObject.SetActive(true);
					// Tapping a row adds the common ranking scene for that event's type and
					// sub_type, as a personal ranking here and as a guild ranking below.
					personalList[i].onTap = item =>
					{
						MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, 
							new CommonRanking.Param(AddSceneParam.EVENT_PERSONAL, 
								item.data.type,
								item.data.sub_type
						));
					};
					
				}
				else
				{
					personalList[i].gameObject.SetActive(false);
				}
			}

			// The personal header appears only if at least one personal row is visible.
			if (personalList.Any(i => i.gameObject.activeSelf))
			{
				firstHeader.root.SetActive(true);
				firstHeader.title.text = Localization.Get("RKG_PERSON_RANKING");
			}

			//ギルドランキング
			for (int i = 0; i < guildList.Count; ++i)
			{
				if (i < data.eventGuildList.Count)
				{
					guildList[i].loader = loader;
					guildList[i].imageLoader = imageLoader;
					guildList[i].data = data.eventGuildList[i];
					guildList[i].gameObject.SetActive(true);
					guildList[i].onTap = item =>
					{
						MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, 
							new CommonRanking.Param(AddSceneParam.EVENT_GUILD,
								item.data.type, 
								item.data.sub_type
						));
					};
				}
				else
				{
					guildList[i].gameObject.SetActive(false);
				}
			}

			if (guildList.Any(i => i.gameObject.activeSelf))
			{
				// The guild header uses the first slot when there are no personal rows and the
				// second slot otherwise.
				RankingTopEventHeader header = firstHeader;
				if (firstHeader.root.activeSelf)
				{
					header = secondHeader;
				}
				
				header.root.SetActive(true);
				header.title.text = Localization.Get("RKG_GUILD_RANKING");
			}

			// firstHeader is active exactly when some row is visible, so it decides between laying
			// out the table and hiding the whole list.
			if (firstHeader.root.activeSelf)
			{
				// 見出しがある場合はリポジション
				table.Reposition();
			}
			else
			{
				// イベントが一つもない場合は非表示
				this.gameObject.SetActive(false);
			}
			
			inited = true;
		}
	}
}
