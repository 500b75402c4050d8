/*
 * Holds data types for the my page. FavCharData builds a character icon record from a server
 * dictionary and queues its master id on the icon asset for loading. The two parameter classes
 * hold a first-access flag, and an after-action kind with a mission category that defaults to
 * daily.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MypageData
{
	public class FavCharData : CharacterIconBase.Data
	{
		public FavCharData(CharacterIconAsset iconAsset, IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("cid", out obj))
			{
				this.cid = obj.ToString();
			}
			if (data.TryGetValue("mid", out obj))
			{
				this.mid = long.Parse(obj.ToString());
			}
			if (data.TryGetValue("rare", out obj))
			{
				this.rare = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("attr", out obj))
			{
				this.attr = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("awake", out obj))
			{
				this.awake = int.Parse(obj.ToString());
			}
			// A master id of 0 is never queued.
			if (this.mid != 0L)
			{
				iconAsset.AddLoadMasterId(this.mid);
			}
		}

		public FavCharData()
		{
		}
	}
	public class bootFromTitleParam
	{
		public bool isFirstAccess;
	}
	public class bootFromGachaAfterActionParam
	{
		public enum ActionKind
		{
			NONE,
			MISSION
		}

		public bootFromGachaAfterActionParam.ActionKind action;

		public MissionData.Category missionCategory = MissionData.Category.DAILY;
	}
}
