/*
 * Builds one battle's playback description from a decoded key/value dictionary: up to five parties
 * per side, both users' info, result codes, scene ids, actions, abilities, status snapshots and
 * rankings. The parse order matters because later steps read earlier ones. Actions are built with
 * the default spine and anime strings, the turn count falls back to the action count, and rankings
 * are kept only for parties already stored. GetActionParty then maps a parsed action back to its
 * party.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BattleData
{
	public class BattleDirection
	{
		/// <summary>
		/// Keyed by each party's own index field, not by its position in the input array.
		/// </summary>
		public Dictionary<int, BattleParty> players = new Dictionary<int, BattleParty>();

		public Dictionary<int, BattleParty> enemies = new Dictionary<int, BattleParty>();

		public UserInfo playerInfo;

		public UserInfo enemyInfo;

		public int result;

		/// <summary>
		/// Stays 4 when the data has no result_type key.
		/// </summary>
		public int resultType = 4;

		public int bgid = 1;

		public int bgmid;

		public bool is_enemy;

		public List<BattleAction> actions = new List<BattleAction>();

		public List<Ability> abilities = new List<Ability>();

		public StatusParam startparam;

		public StatusParam endparam;

		public RANKINGTYPE rankType;

		public List<MaxDamageRanking> maxDamages = new List<MaxDamageRanking>();

		/// <summary>
		/// Stays null when act_ranking is missing or when none of its entries match a stored party.
		/// </summary>
		public List<ActRanking> actRank;

		public int turnnum;

		public int turnmax;

		public int trueResult;

		public int battle_index = 1;

		public string defaultSpine = "00_001";

		public string defaultAnime = "s_01";

		public bool use_icon;

		/// <summary>
		/// Slot order 0 to 4 maps to the alternating pos values 0,1,0,1,0.
		/// </summary>
		private static readonly List<int> positionTable = new List<int>
		{
			0,
			1,
			0,
			1,
			0
		};

		public BattleDirection(IDictionary<string, object> data)
		{
			// With null data every field keeps its initializer, so playerInfo and enemyInfo stay
			// null instead of holding empty UserInfo objects.
			if (data == null)
			{
				return;
			}
			object value;
			if (data.TryGetValue("players", out value))
			{
				object[] array = value as object[];
				// Only the first five entries are read; with seven entries num is 5, and each
				// stored party records num 5.
				int num = Mathf.Min(array.Length, 5);
				for (int i = 0; i < num; i++)
				{
					BattleParty battleParty = new BattleParty(array[i] as IDictionary<string, object>);
					battleParty.is_player = true;
					battleParty.pos = FixedPosition(i);
					battleParty.order = i;
					battleParty.num = num;
					// A later entry with the same index replaces the earlier one, so the
					// dictionary can hold fewer than num parties.
					players[battleParty.index] = battleParty;
				}
			}
			if (data.TryGetValue("enemies", out value))
			{
				object[] array2 = value as object[];
				int num2 = Mathf.Min(array2.Length, 5);
				for (int j = 0; j < num2; j++)
				{
					BattleParty battleParty2 = new BattleParty(array2[j] as IDictionary<string, object>);
					battleParty2.is_player = false;
					battleParty2.pos = FixedPosition(j);
					battleParty2.order = j;
					battleParty2.num = num2;
					enemies[battleParty2.index] = battleParty2;
				}
			}
			if (data.TryGetValue("player_info", out value))
			{
				playerInfo = new UserInfo(value as IDictionary<string, object>);
			}
			else
			{
				playerInfo = new UserInfo(null);
			}
			if (data.TryGetValue("enemy_info", out value))
			{
				enemyInfo = new UserInfo(value as IDictionary<string, object>);
			}
			else
			{
				enemyInfo = new UserInfo(null);
			}
			if (data.TryGetValue("result", out value))
			{
				result = int.Parse(value.ToString());
			}
			if (data.TryGetValue("result_type", out value))
			{
				resultType = int.Parse(value.ToString());
			}
			if (data.TryGetValue("true_result", out value))
			{
				trueResult = int.Parse(value.ToString());
			}
			if (data.TryGetValue("back_ground", out value))
			{
				bgid = int.Parse(value.ToString());
			}
			if (data.TryGetValue("bgm", out value))
			{
				bgmid = int.Parse(value.ToString());
			}
			if (data.TryGetValue("is_enemy", out value))
			{
				// Only the exact text "1" sets the flag; "true" or "2" leave it false.
				is_enemy = (value.ToString() == "1");
			}
			if (data.TryGetValue("default_spine", out value))
			{
				defaultSpine = value.ToString();
			}
			if (data.TryGetValue("default_anime", out value))
			{
				defaultAnime = value.ToString();
			}
			// Must run after default_spine and default_anime are read, since each action is built
			// with those defaults.
			if (data.TryGetValue("actions", out value))
			{
				foreach (object item in value as object[])
				{
					actions.Add(new BattleAction(item as IDictionary<string, object>, defaultSpine, defaultAnime));
				}
			}
			if (data.TryGetValue("abilities", out value))
			{
				foreach (object item2 in value as object[])
				{
					abilities.Add(new Ability(item2 as IDictionary<string, object>));
				}
			}
			if (data.TryGetValue("start_param", out value))
			{
				startparam = new StatusParam(value as IDictionary<string, object>);
			}
			if (data.TryGetValue("end_param", out value))
			{
				endparam = new StatusParam(value as IDictionary<string, object>);
			}
			if (data.TryGetValue("rank_type", out value))
			{
				rankType = (RANKINGTYPE)int.Parse(value.ToString());
			}
			if (data.TryGetValue("turnnum", out value))
			{
				turnnum = int.Parse(value.ToString());
			}
			else
			{
				// Without a turnnum key the number of parsed actions stands in, e.g. 12 actions
				// give turnnum 12.
				turnnum = actions.Count;
			}
			// Relies on the actions parsed above and takes the first action's turn, not the
			// largest turn in the list.
			turnmax = ((actions.Count > 0) ? actions[0].turn : 0);
			if (data.TryGetValue("dmg_ranking", out value) && value != null)
			{
				foreach (object item3 in value as object[])
				{
					MaxDamageRanking maxDamageRanking = new MaxDamageRanking(item3 as IDictionary<string, object>);
					if (maxDamageRanking.is_player)
					{
						// Entries whose index has no stored party on their side are dropped, which
						// is why rankings are parsed after both party dictionaries.
						if (players.ContainsKey(maxDamageRanking.index))
						{
							maxDamages.Add(maxDamageRanking);
						}
					}
					else if (enemies.ContainsKey(maxDamageRanking.index))
					{
						maxDamages.Add(maxDamageRanking);
					}
				}
			}
			if (data.TryGetValue("act_ranking", out value) && value != null)
			{
				actRank = new List<ActRanking>();
				foreach (object item4 in value as object[])
				{
					ActRanking actRanking = new ActRanking(item4 as IDictionary<string, object>);
					if (actRanking.is_player)
					{
						if (players.ContainsKey(actRanking.index))
						{
							actRank.Add(actRanking);
						}
					}
					else if (enemies.ContainsKey(actRanking.index))
					{
						actRank.Add(actRanking);
					}
				}
				// An empty list is turned back into null, so null means there is no usable act
				// ranking.
				if (actRank.Count <= 0)
				{
					actRank = null;
				}
			}
			if (data.TryGetValue("battle_index", out value))
			{
				battle_index = int.Parse(value.ToString());
			}
			if (data.TryGetValue("use_icon", out value))
			{
				// Any text except "0" enables icons, the opposite of the check used for is_enemy.
				use_icon = (value.ToString() != "0");
			}
		}

		/// <summary>
		/// Indices past the table give 0; the constructor never passes more than 4.
		/// </summary>
		private int FixedPosition(int idx)
		{
			if (idx < positionTable.Count)
			{
				return positionTable[idx];
			}
			return 0;
		}

		/// <summary>
		/// Throws KeyNotFoundException when the action's index has no party on the chosen side.
		/// </summary>
		public BattleParty GetActionParty(BattleAction act)
		{
			if (act.is_player)
			{
				return players[act.index];
			}
			return enemies[act.index];
		}
	}
}
