/*
 * Builds the state of the player's own guild home from one server response dictionary. This covers
 * identity, rank and experience, policies, the guild message, the master, the displayed and full
 * member lists, departed users, the battle record and the player's own role. Card ids met while
 * parsing are queued on the shared loaders object through the member classes. After construction,
 * the Set methods let later responses replace single parts, such as members, daily gifts, the
 * message or the policy, without rebuilding the object. Missing keys leave defaults, so getters
 * return 0, null or the default time.
 */
using System;
using System.Collections.Generic;

namespace GuildData
{
	public class GuildHomeData
	{
		public string gid; // ギルドID
		public string guildCode; // ギルドコード
		public string guildName; // ギルド名
		public int guildRank; // ギルドランク
        public int guildExp; // ギルドの経験値
        public int guildExpToNeedNextLv; // ランク上げに必要な経験値
		public DateTime guildCreateDT; // 結成日

		/// <summary>
		/// Stays 0 when the response has no "membermax" key.
		/// </summary>
		private int memberMax = 0;

		private int applyCount;

		private string guildMasterName;

		public long guildMasterFavMid;

        public string guildMasterUID;

        private string guildMessage; // ギルドメッセージ全文

		private DateTime guildMessageTime;

		/// <summary>
		/// Created up front so the policy keys and SetPolicyData can write into it without a null
		/// check.
		/// </summary>
		public GuildPolicyData policy = new GuildPolicyData();

		/// <summary>
		/// Filled from the "favcard" array. It is separate from guildMembers, which comes from
		/// "member".
		/// </summary>
		public List<GuildMember> homeMembers = new List<GuildMember>();

		public List<GuildMember> guildMembers = new List<GuildMember>();

        public List<LeavedUser> leavedMembers = new List<LeavedUser>();

		public int chatCount = 0;

        public bool isGuildMaster = false;

        public bool isGuildMasterSub = false;

        internal Commons.ChatRoomPopupPrefab.BootParam chatBootParam;

		private int dailyGiftStatus;

		public BonusData.Item dailyGift;

		public List<BonusData.Item> dailyGifts = new List<BonusData.Item>();

		/// <summary>
		/// Null when the response has no "battle_info"; the battle getters then report 0.
		/// </summary>
		public BattleData gvgData;

		/// <summary>
		/// Every numeric value is parsed from its string form, so a non-numeric or out-of-range
		/// value throws and stops construction.
		/// </summary>
		public GuildHomeData(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			object value;

			if (data.TryGetValue("gid", out value))
			{
				gid = value.ToString();
			}

			if (data.TryGetValue("gcode", out value))
			{
				guildCode = value.ToString();
			}

			if (data.TryGetValue("glv", out value))
			{
				guildRank = int.Parse(value.ToString());
			}

            if (data.TryGetValue("exp", out value))
            {
                guildExp = int.Parse(value.ToString());
            }

            if (data.TryGetValue("nextlv", out value))
            {
                guildExpToNeedNextLv = int.Parse(value.ToString());
            }

            if (data.TryGetValue("gname", out value))
			{
				guildName = value.ToString();
			}

			if (data.TryGetValue("created", out value))
			{
				// The Unix time is converted through UnixTime.FromUnixTime; SetGuildMessage uses
				// the same conversion for the message time.
				guildCreateDT = UnixTime.FromUnixTime(long.Parse(value.ToString()));
			}

			if (data.TryGetValue("policyprm", out value))
			{
				policy.policyParam = int.Parse(value.ToString());
			}

			if (data.TryGetValue("policybtl", out value))
			{
				policy.policyBattle = int.Parse(value.ToString());
			}

			if (data.TryGetValue("policytens", out value))
			{
				policy.policyTension = int.Parse(value.ToString());
			}

			if (data.TryGetValue("policychat", out value))
			{
				policy.policyChat = int.Parse(value.ToString());
			}

			if (data.TryGetValue("membermax", out value))
			{
				memberMax = int.Parse(value.ToString());
			}

			if (data.TryGetValue("apply_cnt", out value))
			{
				applyCount = int.Parse(value.ToString());
			}


			if (data.TryGetValue("msg", out value))
			{
				guildMessage = value.ToString();
			}

			if (data.TryGetValue("msgtime", out value))
			{
				guildMessageTime = UnixTime.FromUnixTime(long.Parse(value.ToString()));
			}

			if (data.TryGetValue("chat_cnt", out value))
			{
				chatCount = int.Parse(value.ToString());
			}


			if (data.TryGetValue("gmaster", out value))
			{
				// Expects the master entry to be a dictionary; any other type makes the cast null
				// and the next lookup throws.
				IDictionary<string, object> userData = value as IDictionary<string, object>;

				if (userData.TryGetValue("mname", out value))
				{
					guildMasterName = value.ToString();
				}

				if (userData.TryGetValue("mid", out value))
				{
					guildMasterFavMid = long.Parse(value.ToString());
				}

                if (userData.TryGetValue("uid", out value))
                {
                    guildMasterUID = value.ToString();
                }
            }


			if (data.TryGetValue("favcard", out value))
			{
				// Each element becomes a GuildMember, which queues its non-zero card id on
				// loaders.
				object[] members = value as object[];
				foreach (object item in members)
				{
					homeMembers.Add(
						new GuildMember(loaders, item as IDictionary<string, object>)
					);
				}
			}

			if (data.TryGetValue("bonusstatus", out value))
			{
				dailyGiftStatus = int.Parse(value.ToString());
			}

            // Reset first so that a missing "position", or a value outside the three handled
            // cases, leaves the player as neither master nor sub-master. For example, position 5
            // matches no case and both flags stay false.
            isGuildMaster = isGuildMasterSub = false;
            if (data.TryGetValue("position", out value))
			{
				GuildMemberPosition position = (GuildMemberPosition)int.Parse(value.ToString());

				switch (position)
				{
					case GuildMemberPosition.NONE:
                        isGuildMaster = false;
                        isGuildMasterSub = false;
                        break;
					case GuildMemberPosition.MASTER:
                        isGuildMaster = true;
                        isGuildMasterSub = false;
                        break;
					case GuildMemberPosition.SUBMASTER:
                        isGuildMaster = false;
                        isGuildMasterSub = true;
                        break;
				}
			}

			if (data.TryGetValue("battle_info", out value))
			{
				gvgData = new BattleData(value as IDictionary<string, object>);
			}

            if (data.TryGetValue("leaved", out value))
            {
                leavedMembers.Clear();

                object[] members = value as object[];
                foreach (object item in members)
                {
                    leavedMembers.Add(
                        new LeavedUser(loaders, item as IDictionary<string, object>)
                    );
                }
            }

            // Built from the whole response dictionary, not from a sub-entry.
            chatBootParam = new Commons.ChatRoomPopupPrefab.BootParam(data);
            // Runs last and fills guildMembers from "member" through the same method later
            // refreshes call.
            SetGuildMemberInfo(loaders, data);
        }

		public void SetGuildMessage(string msg, long updateDT)
		{
			guildMessage = msg;
			guildMessageTime = UnixTime.FromUnixTime(updateDT);
		}

		public int GetDailyGiftStatus()
		{
			return dailyGiftStatus;
		}

		public string GetGuildMasterName()
		{
			return guildMasterName;
		}

		public string GetGuildMessage()
		{
			return guildMessage;
		}

		public string GetGuildMessageTime()
		{
			// Uses a custom format: the "/" separator follows the current culture's date
			// separator, and HH gives a 24-hour clock.
			return guildMessageTime.ToString("yyyy/MM/dd HH:mm");
		}

		public int GetMemberMax()
		{
			return memberMax;
		}

		public int GetApplyCount()
		{
			return applyCount;
		}

		public int GetBattleDataWinCount()
		{
			// Returns 0 instead of reading gvgData when no battle record was received.
			return gvgData == null ? 0 : gvgData.winCount;
		}

		public int GetBattleDataLoseCount()
		{
			return gvgData == null ? 0 : gvgData.loseCount;
		}

		public int GetBattleDataWinStreak()
		{
			return gvgData == null ? 0 : gvgData.winStreak;
		}

		public int GetBattleDataWinStreakMax()
		{
			return gvgData == null ? 0 : gvgData.winStreakMax;
		}

		public void SetApplyCount(int count)
		{
			applyCount = count;
		}

		public void SetDailyGiftStatus (int status)
		{
			dailyGiftStatus = status;
		}

		/// <summary>
		/// Leaves guildMembers untouched when "member" is absent. When it is present, the list is
		/// cleared and rebuilt, so old and new entries never mix.
		/// </summary>
		public void SetGuildMemberInfo(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			object value;

			if (data.TryGetValue("member", out value))
			{
				guildMembers.Clear();
				object[] members = value as object[];
				foreach (object item in members)
				{
					guildMembers.Add(
						new GuildMember(loaders, item as IDictionary<string, object>)
					);
				}
			}
		}

		public void SetDailyGift(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			object value;

			if (data.TryGetValue("bonus", out value))
			{
				// Replaces dailyGift only when "bonus" is present; otherwise the previous item
				// stays.
				dailyGift = new BonusData.Item(loaders, value as IDictionary<string, object>);
			}
		}

		public void SetDailyGiftList(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			object value;

			if (data.TryGetValue("bonus_list", out value))
			{
				// Cleared before refilling so that repeated calls do not duplicate gifts.
				dailyGifts.Clear();

				object[] members = value as object[];
				foreach (object item in members)
				{
					dailyGifts.Add(
						new BonusData.Item(loaders, item as IDictionary<string, object>)
					);
				}
			}
		}

		/// <summary>
		/// Overwrites all four policy values at once, in the order param, battle, tension, chat.
		/// </summary>
		public void SetPolicyData(int prm, int btl, int tens, int chat)
		{
			policy.policyParam = prm;
			policy.policyBattle = btl;
			policy.policyTension = tens;
			policy.policyChat = chat;
		}
	}
}
