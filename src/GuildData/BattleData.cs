/*
 * Holds a guild's battle record of wins, losses, current streak and best streak, starting at zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GuildData
{
	public class BattleData
	{
		public int winCount; //勝数
		public int loseCount; //敗数
		public int winStreak; //連勝数
		public int winStreakMax; //最大連勝数

		public BattleData()
		{
			winCount = 0;
			loseCount = 0;
			winStreak = 0;
			winStreakMax = 0;
		}

		/// <summary>
		/// Each key is optional, and a missing key leaves its field at 0. Values are parsed from
		/// their string form, so non-numeric text throws.
		/// </summary>
		public BattleData(IDictionary<string, object> data)
		{
			object value;

			if (data.TryGetValue("win_cnt", out value))
			{
				winCount = int.Parse(value.ToString());
			}
			if (data.TryGetValue("lose_cnt", out value))
			{
				loseCount = int.Parse(value.ToString());
			}
			if (data.TryGetValue("winstreak", out value))
			{
				winStreak = int.Parse(value.ToString());
			}
			if (data.TryGetValue("winstreakmax", out value))
			{
				winStreakMax = int.Parse(value.ToString());
			}
		}
	}
}
