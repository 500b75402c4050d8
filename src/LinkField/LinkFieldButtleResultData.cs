/*
 * Turns a key-value result for one selected grid into a read-only battle result. Each key is
 * optional, and a missing key leaves its property at 0 or false. Every value is read through
 * ToString and int.Parse, so a value that is not an integer throws FormatException.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LinkField
{
	/// <summary>
	/// リンクフィールド内トーナメントのバトル結果
	/// </summary>
	internal class LinkFieldButtleResultData
	{
		internal int selectedGridNo { get; private set; }
		internal int point { get; private set; }

		internal Tournament.RESULTTYPE restype{ get; private set; }

		/// <summary>
		/// Worked out again on each read as the sum of the four point parts. For example, battle
		/// 10, win 5, repel 0 and field 3 give 18. Neither point nor myGuildTotalPoint is part of
		/// the sum.
		/// </summary>
		internal int totalGetPoint
		{
			get
			{
				return battlePoint + winPoint + repelPoint + fieldPoint;
			}
		}
		internal int battlePoint{ get; private set;}
		internal int winPoint{ get; private set;}
		internal int repelPoint{ get; private set;}
		internal int fieldPoint{ get; private set;}
		internal int myGuildTotalPoint{ get; private set;}

		internal bool isStun{ get; private set; }
		internal bool isNoBattle{ get; private set; }
		internal bool isBoss{ get; private set; }

		internal LinkFieldButtleResultData(int selectedGridNo, IDictionary<string, object> data)
		{
			this.selectedGridNo = selectedGridNo;

			object obj;
			if (data.TryGetValue("point", out obj))
			{
				point = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("totalpt", out obj))
			{
				myGuildTotalPoint = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("restype", out obj))
			{
				// The cast does not check that the number is a defined RESULTTYPE member, so any
				// integer is kept as it is.
				restype = (Tournament.RESULTTYPE)int.Parse(obj.ToString());
			}
			if (data.TryGetValue("stun", out obj))
			{
				// True only when the value parses to exactly 1. Both 0 and 2 give false, and the
				// same rule holds for nobattle and boss.
				isStun = int.Parse(obj.ToString()) == 1;
			}
			if (data.TryGetValue("nobattle", out obj))
			{
				isNoBattle = int.Parse(obj.ToString()) == 1;
			}
			if (data.TryGetValue("boss", out obj))
			{
				isBoss = int.Parse(obj.ToString()) == 1;
			}
			if (data.TryGetValue("battlept", out obj))
			{
				battlePoint = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("winpt", out obj))
			{
				winPoint = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("repelpt", out obj))
			{
				repelPoint = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("fieldpt", out obj))
			{
				fieldPoint = int.Parse(obj.ToString());
			}
		}
	}
}
