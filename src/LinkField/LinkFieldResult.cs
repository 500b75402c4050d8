using System.Collections.Generic;
using UnityEngine;

namespace LinkField
{
	/// <summary>
	/// リンクフィールド  バトル結果データ  管理Web向けの結果
	/// </summary>
	internal class LinkFieldResult
	{
		/// <summary>
		/// バトル結果
		/// </summary>
		internal enum RESULT_TYPE
		{
			/// <summary>
			/// 未定義
			/// </summary>
			NONE = 0,
			/// <summary>
			/// 勝利
			/// </summary>
			WIN = 1,
			/// <summary>
			/// 敗北
			/// </summary>
			LOSE = 2,
		}

		/// <summary>
		/// ラウンド
		/// </summary>
		/// <value>The round.</value>
		internal int round { get; private set; }
		/// <summary>
		/// 相手ギルドID
		/// </summary>
		/// <value>The vs guild identifier.</value>
		internal long vsGuildId { get; private set; }
		/// <summary>
		/// 相手ギルド名
		/// </summary>
		/// <value>The name of the vs guild.</value>
		internal string vsGuildName { get; private set; }
		/// <summary>
		/// 単位ｐｔ
		/// </summary>
		internal string pointUnit { get; private set; }
		/// <summary>
		/// 自ギルド　現在ポイント
		/// </summary>
		internal int myGuildPoint { get; private set; }
		/// <summary>
		/// 相手ギルド　現在ポイント
		/// </summary>
		internal int vsGuildPoint { get; private set; }
		/// <summary>
		/// ラウンドの結果
		/// </summary>
		internal RESULT_TYPE type { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="data"></param>
		internal LinkFieldResult(IDictionary<string, object> data)
		{
			// Each missing key keeps its default: 0, null, or NONE for the result.
			object obj;
			if (data.TryGetValue("round", out obj))
			{
				round = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("gid", out obj))
			{
				vsGuildId = long.Parse(obj.ToString());
			}
			if (data.TryGetValue("name", out obj))
			{
				vsGuildName = obj.ToString();
			}
			if (data.TryGetValue("mypoint", out obj))
			{
				myGuildPoint = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("vspoint", out obj))
			{
				vsGuildPoint = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("result", out obj))
			{
				// A code outside 0 to 2 is cast without a check and ends up as an unnamed
				// RESULT_TYPE value.
				type = (RESULT_TYPE)int.Parse(obj.ToString());
			}
			// Always the fixed "pt" and never read from the data, so every round shows the same
			// unit.
			pointUnit = "pt";
		}
	}
}
