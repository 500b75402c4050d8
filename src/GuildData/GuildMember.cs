/*
 * Turns one member entry of a guild response into a member record. The record holds profile, guild
 * status, ranking values, friend and bookmark state, and the card shown as the member's icon. The
 * card fields come from a nested "favcard" dictionary when present, otherwise from the top level
 * of the same entry. Once a non-zero card id is known, it is queued on the loaders' icon asset
 * list. IsMaster and IsSubMaster read the numeric position sent by the server.
 */
using System.Collections.Generic;

namespace GuildData
{
	public class GuildMember : CharacterIcon.Data
	{
		public string uid;
		public string name;
		public int rank;
		public int title1;
		public int title2;

		// memStatus
		// 1:招待中
		// 2:申請中
		// 3:メンバー
		public int memStatus;

		// position
		// 0:なし
		// 1:ギルマス
		// 2:サブマス
		public int position;
		public int gran;
		public int bpt;

		// friend
		// 0:フレンドじゃない
		// 1:フレンド申請できる状態
		// 2:フレンド申請した状態
		// 3:フレンド申請受けた状態
		// 4:フレンド
		public int friend;

		// bookmarkFlag
		// 1:用心棒した状態
		// 2:用心棒してない
		public int bookmarkFlag;

		// Unixtime
		public long joinDate;

		// Unixtime
		public long lastLoginDate;

		// マスターの呼び出し可能か
		public bool isEnableToCall;

		public bool isInHomeTop;
        
        public int gvgWinCount;

        public int gvgScore;

        public int hp;

        public int atk;

        public int def;

        public int spd;

        internal Definition.RateBattleStage stage;

		/// <summary>
		/// Absent keys leave their fields at the type default. Every numeric value goes through
		/// int.Parse or long.Parse of its string form, so malformed text throws.
		/// </summary>
		public GuildMember(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			object value;

			if (data.TryGetValue("uid", out value))
			{
				uid = value.ToString();
			}

			// Prefers "name" and falls back to "mname", so an entry carrying both keeps the "name"
			// value.
			if (data.TryGetValue("name", out value))
			{
				name = value.ToString();
			}
			else if (data.TryGetValue("mname", out value))
			{
				name = value.ToString();
			}

			// The server's "level" value is stored in rank.
			if (data.TryGetValue("level", out value))
			{
				rank = int.Parse(value.ToString());
			}

			if (data.TryGetValue("title1", out value))
			{
				title1 = int.Parse(value.ToString());
			}

			if (data.TryGetValue("title2", out value))
			{
				title2 = int.Parse(value.ToString());
			}

			if (data.TryGetValue("mstatus", out value))
			{
				memStatus = int.Parse(value.ToString());
			}

			if (data.TryGetValue("position", out value))
			{
				position = int.Parse(value.ToString());
			}

			if (data.TryGetValue("gran", out value))
			{
				gran = int.Parse(value.ToString());
			}

			if (data.TryGetValue("bpt", out value))
			{
				bpt = int.Parse(value.ToString());
			}

			if (data.TryGetValue("friend", out value))
			{
				friend = int.Parse(value.ToString());
			}

			if (data.TryGetValue("bookmark", out value))
			{
				bookmarkFlag = int.Parse(value.ToString());
			}

			// Both dates stay as raw Unix-time longs here, while GuildHomeData converts its times
			// to DateTime.
			if (data.TryGetValue("joindt", out value))
			{
				joinDate = long.Parse(value.ToString());
			}

			if (data.TryGetValue("lastlogin", out value))
			{
				lastLoginDate = long.Parse(value.ToString());
			}

			if (data.TryGetValue("callable", out value))
			{
				// Only 1 counts as callable; 0, 2 or any other number gives false.
				isEnableToCall = int.Parse(value.ToString()) == 1;
			}

            if (data.TryGetValue("gvgWinCount", out value))
            {
                gvgWinCount = int.Parse(value.ToString());
            }

            if (data.TryGetValue("gvgScore", out value))
            {
                gvgScore = int.Parse(value.ToString());
            }

            if (data.TryGetValue("bg_stage", out value))
            {
                // Cast without a range check, so an unknown number is kept as an unnamed enum
                // value.
                stage = (Definition.RateBattleStage)int.Parse(value.ToString());
            }

            // For example, {"favcard": {"mid": 12}, "mid": 7} gives mid 12, because the top-level
            // card keys are read only when "favcard" is missing.
            if (data.TryGetValue("favcard", out value))
			{
				// Expects the nested entry to be a dictionary; any other type makes the cast null
				// and the lookup throws.
				IDictionary<string, object> userData = value as IDictionary<string, object>;
				if (userData.TryGetValue("cid", out value))
				{
					// cid, mid, attr, rare and awake are inherited icon fields, not declared in
					// this class.
					cid = value.ToString();
				}

				if (userData.TryGetValue("mid", out value))
				{
					mid = int.Parse(value.ToString());
				}

				if (userData.TryGetValue("attr", out value))
				{
					attr = int.Parse(value.ToString());
				}

				if (userData.TryGetValue("rare", out value))
				{
					rare = int.Parse(value.ToString());
				}

				if (userData.TryGetValue("awake", out value))
				{
					awake = int.Parse(value.ToString());
				}

                if (userData.TryGetValue("hp", out value))
                {
                    hp = int.Parse(value.ToString());
                }

                if (userData.TryGetValue("atk", out value))
                {
                    atk = int.Parse(value.ToString());
                }

                if (userData.TryGetValue("def", out value))
                {
                    def = int.Parse(value.ToString());
                }

                if (userData.TryGetValue("spd", out value))
                {
                    spd = int.Parse(value.ToString());
                }
            }
			else
			{
				if (data.TryGetValue("cid", out value))
				{
					cid = value.ToString();
				}

				if (data.TryGetValue("mid", out value))
				{
					mid = int.Parse(value.ToString());
				}

				if (data.TryGetValue("attr", out value))
				{
					attr = int.Parse(value.ToString());
				}

				if (data.TryGetValue("rare", out value))
				{
					rare = int.Parse(value.ToString());
				}

				if (data.TryGetValue("awake", out value))
				{
					awake = int.Parse(value.ToString());
				}

                if (data.TryGetValue("hp", out value))
                {
                    hp = int.Parse(value.ToString());
                }

                if (data.TryGetValue("atk", out value))
                {
                    atk = int.Parse(value.ToString());
                }

                if (data.TryGetValue("def", out value))
                {
                    def = int.Parse(value.ToString());
                }

                if (data.TryGetValue("spd", out value))
                {
                    spd = int.Parse(value.ToString());
                }
            }

			// A zero id means no card id was received, so nothing is queued for icon loading.
			if (mid != 0)
			{
				loaders.iconAsset.AddLoadMasterId(mid);
			}
		}

		/// <summary>
		/// ギルドマスターか
		/// </summary>
		/// <returns></returns>
		public bool IsMaster()
		{
			// Only position 1 returns true; any other value, including 2, returns false.
			return position == 1;
		}

		/// <summary>
		/// ギルドサブマスターか
		/// </summary>
		/// <returns></returns>
		public bool IsSubMaster()
		{
			// Only position 2 returns true, so a master is never also reported as sub-master.
			return position == 2;
		}
	}
}
