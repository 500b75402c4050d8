/*
 * Serves as the entry point of the ranking scene. OnStartScene reads the boot parameter, picks one
 * serialized panel by category and shows it, and OnCloseCallback removes the scene when that panel
 * closes. The chosen Param is kept in a field so the close path can notify its target. A category
 * with no matching case removes the scene at once.
 */
using System.Collections.Generic;
using UnityEngine;
using Commons;

namespace Ranking
{
	public class CommonRanking : MonoBehaviour
	{
		/// <summary>
		/// Boot parameter for the scene: category selects the panel, and target, when set, receives
		/// the result passed to OnCloseCallback.
		/// </summary>
		public class Param
		{
			public AddSceneParam category = AddSceneParam.COLOSSEUM_MONTHLY;
			public IRankingScene target;
			public List<DayInfoData> term_list;
			public int type = 0;
			public string eventId;
			public string sub_type = string.Empty;

			public Param(AddSceneParam category)
			{
				this.category = category;
			}

			public Param(AddSceneParam category, int type, string sub_type, List<DayInfoData> term_list = null)
			{
				this.category = category;
				this.type = type;
				this.sub_type = sub_type;
				this.term_list = term_list;
			}
		}

		[SerializeField]
		CommonRankingTop commonPanel;
		[SerializeField]
		CommonRankingDetail detailPanel;
		[SerializeField]
		FavoriteRankingTop favoritePanel;
		[SerializeField]
		FavoriteSkillRanking skillPanel;
		[SerializeField]
		CommonMyRanking mydataPanel;
		[SerializeField]
		EventRankingTop eventPanel;
		[SerializeField]
		CommonRankingGuildInside guildInsidePanel;
		[SerializeField]
		BattleShipRookieRanking battleShipRookiePanel;

		Param param;

		/// <summary>
		/// Builds the boot parameter that OnStartScene sends to the guild-internal panel; it
		/// carries only the event id.
		/// </summary>
		public static CommonRanking.Param CreateGuildInsideRankingParam(string evId)
		{
			CommonRanking.Param param = new Param(AddSceneParam.EVENT_GUILD_INTERNAL);
			param.eventId = evId;
			return param;
		}

		void OnStartScene(object bootParam)
		{
			// Anything that is not a Param, null included, falls back to the monthly colosseum
			// ranking.
			param = bootParam as Param;
			if (param == null)
			{
				param = new Param(AddSceneParam.COLOSSEUM_MONTHLY);
			}

			switch (param.category)
			{
			case AddSceneParam.COLOSSEUM_MONTHLY:
			case AddSceneParam.COLOSSEUM_WEEKLY:
			case AddSceneParam.COLOSSEUM_DAILY:
				// Type 13 makes CommonRankingDetail.Reload send the term chosen by its toggles
				// instead of a fixed monthly term.
				param.type = 13;
				detailPanel.Show(param, OnCloseCallback);
				break;

			case AddSceneParam.ROOKIE_REALTIME:
			case AddSceneParam.ROOKIE_HISTORY:
				param.type = 13;
				detailPanel.Show(param, OnCloseCallback);
				break;
				
			case AddSceneParam.COLOSSEUM_MANIAC:
				commonPanel.Show(param, OnCloseCallback);
				break;

			case AddSceneParam.EVENT_PERSONAL:
			case AddSceneParam.EVENT_GUILD:
				eventPanel.Show(param);
				break;

			case AddSceneParam.EVENT_GUILD_INTERNAL:
				// The term list is passed as null, so the guild panel's pager starts from null.
				guildInsidePanel.Show (param.eventId, null, OnCloseCallback);
				break;

			case AddSceneParam.FAVORITE_CHARACTER:
				favoritePanel.Show(param, OnCloseCallback);
				break;

			case AddSceneParam.FAVORITE_SKILL:
			case AddSceneParam.FAVORITE_ABILITY:
				skillPanel.Show(param, OnCloseCallback);
				break;

			case AddSceneParam.MY_RANKING:
				mydataPanel.Show(param, OnCloseCallback);
				break;
			case AddSceneParam.ROOKIE_BATTLESHIP:
				battleShipRookiePanel.Show(param,OnCloseCallback);
				break;

			default:
				MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.RankingCommon);
				break;
			}
		}

		/// <summary>
		/// The scene is removed first, then the panel's result object is forwarded to the target,
		/// which is skipped when no target was set.
		/// </summary>
		void OnCloseCallback(object obj)
		{
			MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.RankingCommon);
			if (param != null && param.target != null)
			{
				param.target.OnRemoveRankingScene(obj);
			}

		}
	}
}
