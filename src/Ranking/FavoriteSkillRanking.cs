/*
 * Shows the skill or ability favorite ranking, with attribute toggles that filter it. Show sets
 * the title and its color by category and requests the all-time list once; the response is stored
 * and Reload builds the view. Toggle changes also call Reload, which filters the stored list
 * locally and sends no new request. Reload renumbers the filtered entries, rebuilds the scroll
 * list and opens the popup the first time.
 */
namespace Ranking
{
	using System;
	using System.Linq;
	using UnityEngine;
	using System.Collections.Generic;

	public class FavoriteSkillRanking : RankingPopup
	{
		[SerializeField] UILabel        titleLabel = null;
		[SerializeField] UIScrollView   scrollView = null;
		[SerializeField] GameObject     itemPrefab = null;
		/// <summary>
		/// Each toggle name is parsed as an integer and matched against skill attributes plus one,
		/// so toggle "0" selects attribute 1.
		/// </summary>
		[SerializeField] List<UIToggle> attrs      = new List<UIToggle>();

		private UIPopup.Callback callback     = null;
		private CategoryDetailData detailData = null;
		private List<RankingUserData> contents   = new List<RankingUserData>();

		public void OnValueChange(UIToggle toggle)
		{
			// Fires for every toggle change, on or off, and rebuilds from the already fetched
			// detailData.
			Reload();
		}

		[Obsolete("cannot use this function.", true)]
		public override void Show(UIPopup.Callback callback)
		{
		}

		public virtual void Show(CommonRanking.Param param, UIPopup.Callback callback)
		{
			this.callback    = callback;
			
			// Any category other than FAVORITE_SKILL gets the ability title and the pink gradient.
			titleLabel.text = Localization.Get(param.category == AddSceneParam.FAVORITE_SKILL ? "CMN_SKILL" : "CMN_ABILITY");
			var color       = new Color();
			// The gradient is changed only when the color string parses.
			if (ColorUtility.TryParseHtmlString(param.category == AddSceneParam.FAVORITE_SKILL ? "#5DFF6C" : "#FF6594", out color))
			{
				titleLabel.gradientBottom = color;
			}

			var service = new ProtocolService.DefaultService()
			{
				url = "ranking/category/detail/",
			};
			// Stores the data and then calls Reload, which also hides the loading indicator shown
			// below.
			service.onRecieveResponse += delegate(ProtocolService.ProtocolServiceBase response) {
				detailData = new CategoryDetailData(response.responseObject.param);
				Reload();
			};
			// FAVORITE_SKILL maps to SKILL and FAVORITE_ABILITY to ABILITY through
			// convertToRankCategoryFrom.
			service.request.param.Add("category", ((int)RankingExtention.convertToRankCategoryFrom(param.category)).ToString());   // category 
			service.request.param.Add("type",      0.ToString());                                                    // type
			service.request.param.Add("subtype",   0.ToString());                                                    // sub type
			service.request.param.Add("term",      ((int)TERMTYPE.TOTAL).ToString());                                // term
			service.request.param.Add("year",      0.ToString());                                                    // year
			service.request.param.Add("month",     0.ToString());                                                    // month
			service.request.param.Add("day",       "1");                                                             // day
			service.isLoading = false;

			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
		}

		protected override void Reload()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

					/* set popup active */
					var isAlreadyActive = gameObject.activeSelf;
					gameObject.SetActive(true);

					/* filter user list */
					var attr_list = attrs.Where(t => t.value).Select(s => int.Parse(s.name) + 1).ToArray();
					// With no toggle on, no filter applies and the whole list is shown.
					if (attr_list.Length == 0)
					{
						contents = detailData.user_list.ToList();
					}
					else
					{
						// Each entry's uid is used as the skill id for GetSkill2, and the entry is
						// kept when that skill's attr is in the selected set. With toggles "0" and
						// "2" on, the set is {1, 3}.
						contents = detailData.user_list.Where(s => Array.IndexOf(attr_list, MonoSingleton<DataManager>.instance.GetSkill2((int)s.uid).attr) != -1).ToList();
					}

					/* reset ranking */
					for (var i = 0; i < contents.Count; i++)
					{
						// This overwrites rank on the shared RankingUserData objects in
						// detailData, so server ranks are lost. A later unfiltered view shows 1..n
						// in filtered order.
						contents[i].rank = i + 1;
					}

					var content = scrollView.GetComponent<UIScrollContent>();
					content.ResetAll();

					scrollView.restrictWithinPanel = true;
					content.onInitializeItem       = OnInitializeItem;
					content.minIndex               = 0;
					content.maxIndex               = contents.Count - 1;

					// At most eight item objects are created; the rest are reached through
					// onInitializeItem.
					var count = Math.Min(contents.Count, 8);
					for (var i = 0; i < count; i++)
					{
						var obj    = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
						var prefab = obj.GetComponent<RankingRankerSkillPrefab>();
						OnInitializeItem(obj, 0, i);
					}
					content.SortBasedOnScrollMovement();
					scrollView.ResetPosition();

					if (!isAlreadyActive)
					{
						base.Show(callback);
					}

					UpdatePager();
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			var ranker = obj.GetComponent<RankingRankerSkillPrefab>();
			ranker.Init(contents[realIdx]);
			// Tapping an item opens the skill detail scene for the tapped skill.
			ranker.onTap = delegate(MasterData.Skill2 skill) {
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillDetail, new SkillDetail.BootParam() { skillId = skill.id });
			};
		}
	}
}
