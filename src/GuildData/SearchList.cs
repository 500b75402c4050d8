/*
 * Holds one guild from a search result. This covers id, name, level, the viewer's join and
 * favourite state, the master's name and card, average level, member counts and policy. The data
 * constructor parses a response entry and then queues the master's card id on the loaders for icon
 * loading. The empty constructor leaves every field at its default, with guildMaster null.
 */
using System.Collections.Generic;

namespace GuildData
{
	/// <summary>
	/// ギルド検索戻り値一覧
	/// </summary>
	public class SearchList
	{
		public string guildId;//ギルドid
		public string guildName;//ギルド名
		/// <summary>
		/// Kept as the raw string, unlike the integer rank that GuildHomeData parses from the same
		/// "glv" key.
		/// </summary>
		public string guildLevel;//ギルドレベル

		// 申請状態
		// 0.加入可能
		// 1.申請済み
		// 2.加入済み
		// 3.加入者最大
		public int applyFlag;

		// お気に入りフラグ
		// 0.お気に入りになってない
		// 1.お気に入りになっている
		public int favoriteFlag;

		public GuildMasterInfo guildMaster;// guildMaster

		public int averageLevel;//avglv//ギルド平均レベル
		public int memberNum;//member_cnt//所属メンバー
		public int memberMax;//member_max//所属メンバー最大

        // ポリシー
        public GuildPolicyData policy = new GuildPolicyData();

        /// <summary>
        /// Leaves guildMaster null; only the data constructor creates it.
        /// </summary>
        public SearchList()
		{
		}

		public SearchList(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			// Created before parsing so the master fields can be assigned even when only some keys
			// are sent.
			guildMaster = new GuildMasterInfo();

			object value;

			if (data.TryGetValue("gid", out value))
			{
				guildId = value.ToString();
			}

			//ギルド名
			if (data.TryGetValue("gname", out value))
			{
				guildName = value.ToString();
			}
			//ギルドレベル
			if (data.TryGetValue("glv", out value))
			{
				guildLevel = value.ToString();
			}

			//加入ステータス
			if (data.TryGetValue("app_flg", out value))
			{
				applyFlag = int.Parse(value.ToString());
			}

			//お気に入りステータス
			if (data.TryGetValue("fav_flg", out value))
			{
				favoriteFlag = int.Parse(value.ToString());
			}

			//ギルドマスター
			object guildMasterData;

			// The master's card sits one level deeper under "mcard", so the name and the card are
			// read from different dictionaries.
			if (data.TryGetValue("gmaster", out guildMasterData))
			{
				IDictionary<string, object> userData = guildMasterData as IDictionary<string, object>;

				//ユーザ名
				if (userData.TryGetValue("mname", out value))
				{
					guildMaster.userName = value.ToString();
				}

				object userCard;

				//マスターカード
				if (userData.TryGetValue("mcard", out userCard))
				{
					IDictionary<string, object> cardData = userCard as IDictionary<string, object>;

					//ユニットID
					if (cardData.TryGetValue("mid", out value))
					{
						guildMaster.mid = int.Parse(value.ToString());
					}

					//属性
					if (cardData.TryGetValue("attr", out value))
					{
						guildMaster.attr = int.Parse(value.ToString());
					}

					//レアリティ
					if (cardData.TryGetValue("rare", out value))
					{
						guildMaster.rare = int.Parse(value.ToString());
					}

					//覚醒数
					if (cardData.TryGetValue("awake_cnt", out value))
					{
						// The awakening count comes from "awake_cnt" here, while GuildMember reads
						// "awake".
						guildMaster.awake = int.Parse(value.ToString());
					}
				}
			}

			//ギルド平均レベル
			if (data.TryGetValue("avglv", out value))
			{
				averageLevel = int.Parse(value.ToString());
			}

			//所属メンバー
			if (data.TryGetValue("member_cnt", out value))
			{
				memberNum = int.Parse(value.ToString());
			}

			//所属メンバー最大
			if (data.TryGetValue("member_max", out value))
			{
				memberMax = int.Parse(value.ToString());
			}

			// policyprm param
			if (data.TryGetValue("policyprm", out value))
			{
				policy.policyParam = int.Parse(value.ToString());
			}

			// policybtl 共闘参加設定
			// 0:可能
			// 1:不可能
			if (data.TryGetValue("policybtl", out value))
			{
				policy.policyBattle = int.Parse(value.ToString());
			}

			// policytens テンション参加設定
			// 0:LOW
			// 1:HIGH
			if (data.TryGetValue("policytens", out value))
			{
				policy.policyTension = int.Parse(value.ToString());
			}

			// policychat チャット参加設定
			// 0:不可能
			// 1:可能
			if (data.TryGetValue("policychat", out value))
			{
				policy.policyChat = int.Parse(value.ToString());
			}

			// Runs whether or not a card was parsed; with no "mcard", the id passed is 0.
			loaders.iconAsset.AddLoadMasterId(guildMaster.mid);
		}

		/// <summary>
		/// Adds the master's user name to the inherited icon fields mid, attr, rare and awake.
		/// </summary>
		public class GuildMasterInfo : CharacterIcon.Data
		{
			public string userName;
		}
	}
}
