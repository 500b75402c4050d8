/*
 * Builds and shows one row of a guild tournament reward list. The nested Data class turns a server
 * dictionary into fields ready for display: a tournament label from area and count, a point string
 * from type, point and unit, the ranker's character icon data, and a list of reward items. It also
 * queues an illustration path for each item-category reward. Init then binds that Data to the
 * serialized labels and icons and shows only the first reward. It wires taps on the ranker icon
 * and reward icon to scene transitions or to the onClickRewardItemIcon callback set by the owner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class GuildTournamentRankerPrefab : MonoBehaviour
{
	/// <summary>
	/// Raised with the tapped item reward's mid cast to int; the owning list assigns it after
	/// calling Init.
	/// </summary>
	public delegate void OnClickRewardItemIcon(int mid);
	public OnClickRewardItemIcon onClickRewardItemIcon;

	[SerializeField]
	private CharacterIconBase rankerIcon;
	[SerializeField] 
	private UILabel tournamentName;
	[SerializeField] 
	private UILabel rankerName;
	[SerializeField] 
	private UILabel rankerRank;
	[SerializeField] 
	private UILabel rankerPoint;
	[SerializeField] 
	private UITable rewardTable;
	[SerializeField] 
	private MultiTypeIcon rewardIcon;
	[SerializeField] 
	private UILabel rewardNum;
	
	/// <summary>
	/// Kept so the ranker icon's click handler reads the uid from whichever Data was bound most
	/// recently.
	/// </summary>
	private Data data;

	public class Data
	{
		public int sort;
		public string tournamentName;
		public long rankerUid;
		public string rankerName;
		public int rankerRank;
		public string rankerPointDetail;
		public List<BonusData.Item> rewards = new List<BonusData.Item>();
		public CharacterIconBase.Data rankerData;

		/// <summary>
		/// Every key is optional, and a missing key leaves its field at the default. Values that
		/// are present are parsed from their string form with int.Parse or long.Parse, so a
		/// non-numeric value throws.
		/// </summary>
		public Data(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			rankerData = new CharacterIconBase.Data();

			object o;

			if(data.TryGetValue("sort", out o)) 			sort = int.Parse(o.ToString());
			if(data.TryGetValue("cid", out o))				rankerData.cid = o.ToString();
			if(data.TryGetValue("mid", out o)) 
			{
				rankerData.mid = long.Parse(o.ToString());
				// The attribute comes from the master character record looked up by mid, not from
				// the server dictionary.
				MasterData.Character m = MonoSingleton<DataManager>.instance.GetCharacter(rankerData.mid);
				rankerData.attr = m.attr;
			}
			if(data.TryGetValue("rare", out o)) 			rankerData.rare = int.Parse(o.ToString());
			if(data.TryGetValue("awake", out o)) 			rankerData.awake = int.Parse(o.ToString());

			string area = string.Empty;
			int 	count = 0;
			if(data.TryGetValue("area", out o)) 			area = o.ToString();
			if(data.TryGetValue("count", out o)) 			count = int.Parse(o.ToString());
			// Area and count are joined with a space inside the round label format; a missing
			// count shows as 0.
			tournamentName = string.Format("{0} 第{1}回大会", area, count.ToString());


			if(data.TryGetValue("uid", out o)) 				rankerUid = long.Parse(o.ToString());
			if(data.TryGetValue("username", out o)) 		rankerName = o.ToString();
			if(data.TryGetValue("rank", out o)) 			rankerRank = int.Parse(o.ToString());


			int point = 0;
			string type = string.Empty;
			string unit = string.Empty;
			if(data.TryGetValue("type", out o)) 			type = o.ToString();
			if(data.TryGetValue("point", out o)) 			point = int.Parse(o.ToString());
			if(data.TryGetValue("unit", out o)) 			unit = o.ToString();
			// Type and point are separated by a space and the unit is appended directly, so type
			// "Score", point 1200 and unit "pt" give "Score 1200pt".
			rankerPointDetail = string.Format("{0} {1}{2}", type, point, unit);


			if(data.TryGetValue("bonus_list", out o)) 
			{
				// bonus_list is read as an object array whose elements are dictionaries, each
				// parsed by BonusData.Item with the shared loaders.
				foreach(object t in o as object[])
				{
					rewards.Add(new BonusData.Item(loaders, t as IDictionary<string, object>));
				}
			}

			// Only item-category rewards get an illustration path, added to the shared loader as
			// item_illust/<mid>.
			var itemRewards = rewards.Where(r => r.category == BonusData.ITEMCATEGORY.ITEM);
			foreach(var ir in itemRewards)
			{
				loaders.loader.Add(string.Format("item_illust/{0}", ir.mid));
			}
		}
	}

	public void Init(BonusData.Loaders loaders, Data data)
	{
		this.data = data;

		rankerIcon.Init(data.rankerData, loaders.iconAsset);
		rankerIcon.onClickCallback = (icon) => 
		{
			// Reads this.data rather than the parameter, so a reused row opens the profile of the
			// ranker bound last.
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, this.data.rankerUid.ToString());
		};


		// Only the first reward is displayed, even when bonus_list holds several.
		var rewardData = data.rewards[0];
		BonusData.ITEMCATEGORY[] isComparisonTypes = new BonusData.ITEMCATEGORY[] { BonusData.ITEMCATEGORY.COIN, BonusData.ITEMCATEGORY.GRAN, BonusData.ITEMCATEGORY.TITLE };
		// True when the reward's category is not COIN, GRAN or TITLE; it is passed as the third
		// argument to the icon's Init.
		bool isComparisonType = Array.IndexOf(isComparisonTypes, rewardData.category) == -1;
		rewardIcon.Init(loaders, rewardData, isComparisonType);
		rewardIcon.onTapCharIcon = (iconData) => 
		{
			// Skill-type characters open the skill book detail with the icon's skill id instead of
			// the character detail.
			if(MonoSingleton<DataManager>.instance.GetCharacter(iconData.mid).type == MasterData.Character.TYPE.SKILL)
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, new SkillBookDetail.Param(iconData.skillid, null));
                return;
			}
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, new CharacterDetailData.BootParam()
			{
				mid = iconData.mid, 
				isMaster = true
			} );
		};
		rewardIcon.onTapAccsIcon = (iconData) => 
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, new AcceDetail.BootParam()
			{
				mid = iconData.mid, 
				isMaster = true
			});
		};
		rewardIcon.onTapItemIcon = (iconData) => 
		{
			if(onClickRewardItemIcon != null) onClickRewardItemIcon(((int)iconData.mid));
		};

		rewardNum.text = string.Format("+{0}獲得", rewardData.num);

		tournamentName.text = data.tournamentName;
		rankerName.text = data.rankerName;
		// The rank number is placed before the rank suffix, so rank 3 shows as 3 followed by the
		// suffix.
		rankerRank.text = string.Format("{0}位", data.rankerRank);
		rankerPoint.text = data.rankerPointDetail;
	}
}
