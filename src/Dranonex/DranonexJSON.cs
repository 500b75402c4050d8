/*
 * Turns decoded JSON dictionaries from Dranonex server responses into plain objects. Each
 * constructor returns early on null input, leaving the field defaults, and reads only the keys
 * that are present. Numbers go through Parse on ToString, so numeric and string JSON values both
 * work, while non-numeric text throws. Nested lists are built by passing each element to the
 * element type's constructor. MikoInfo, PresentDetailInfo and DranonexData also fill names and
 * rarity from DataManager character master data, looked up by mid.
 */
using System.Collections.Generic;

namespace Dranonex
{
	/// <summary>
	/// One character entry as sent by the server, reused by the navi, select, ranking and top-level
	/// data; mid, attr, awake and rare are inherited from CharacterIconBase.Data.
	/// </summary>
	public class MikoInfo : CharacterIconBase.Data
	{
		public string byword = string.Empty;
		public string name = string.Empty;
		public string info = string.Empty;
		/// <summary>
		/// A percentage; DranonexFavorite shows it with a % sign.
		/// </summary>
		public int rate;
		public int rank;
		public int release_flg;
		public string condition = string.Empty;
		public List<MissionInfo> mission_list = new List<MissionInfo>();

		public MasterData.MikoProfile profile;

		public List<ColosseumData.NaviAction> naviActions = new List<ColosseumData.NaviAction>();
		public ColosseumData.NaviAction selAction;
		public ColosseumData.NaviAction profAction;
		public ColosseumData.NaviAction heartAction;
		public bool isHeartAction;

		public bool selected;

		public MikoInfo(IDictionary<string, object> data)
		{
			if (data == null)
			{
				return;
			}

			// awake is -1 when the key is absent; with null data the early return leaves the base
			// default instead.
			awake = -1;

			object value;
			if (data.TryGetValue("mid", out value))
			{
				mid = int.Parse(value.ToString());
			}
			if (data.TryGetValue("attr", out value))
			{
				attr = int.Parse(value.ToString());
			}
			if (data.TryGetValue("rate", out value))
			{
				rate = int.Parse(value.ToString());
			}
			if (data.TryGetValue("rank", out value))
			{
				rank = int.Parse(value.ToString());
			}
			if (data.TryGetValue("awake", out value))
			{
				awake = int.Parse(value.ToString());
			}
			if (data.TryGetValue("release_flg", out value))
			{
				release_flg = int.Parse(value.ToString());
			}
			if (data.TryGetValue("condition", out value))
			{
				condition = value.ToString();
			}
			if (data.TryGetValue("mission_list", out value))
			{
				foreach (var info in value as object[])
				{
					mission_list.Add(new MissionInfo(info as IDictionary<string, object>));
				}
			}

			// Runs after mid is parsed. When a character master exists, its byword, name, info and
			// rare replace the defaults; otherwise they keep them.
			var chara = MonoSingleton<DataManager>.instance.GetCharacter(mid);
			if (chara != null)
			{
				byword = chara.byword;
				name = chara.name;
				info = chara.info;
				rare = chara.rare;
			}

			profile = MonoSingleton<DataManager>.instance.GetMikoMaster((int)mid);

			if (data.TryGetValue("naviact", out value))
			{
				foreach (var info in value as object[])
					naviActions.Add(new ColosseumData.NaviAction(info as IDictionary<string, object>));
			}

			if (data.TryGetValue("selact", out value))
			{
				selAction = new ColosseumData.NaviAction(value as IDictionary<string, object>);
			}

			if (data.TryGetValue("profact", out value))
			{
				profAction = new ColosseumData.NaviAction(value as IDictionary<string, object>);
			}

			if (data.TryGetValue("heartact", out value))
			{
				heartAction = new ColosseumData.NaviAction(value as IDictionary<string, object>);
				// Records whether heartact was present, since heartAction stays null without it.
				isHeartAction = true;
			}
		}
	}

	/// <summary>
	/// Adds the send time and disable flag to a bonus item. The base constructor gets the same
	/// loaders and data, including null, before the null check here.
	/// </summary>
	public class BonusInfo : BonusData.Item
	{
		public string sndtime = string.Empty;
		public int disable;

		public BonusInfo(BonusData.Loaders loaders, IDictionary<string, object> data)
			: base(loaders, data)
		{
			if (data == null)
			{
				return;
			}

			object value;
			if (data.TryGetValue("sndtime", out value))
			{
				sndtime = value.ToString();
			}
			if (data.TryGetValue("disable", out value))
			{
				disable = int.Parse(value.ToString());
			}
		}

	}

    /// <summary>
    /// A received present: the sending character and the bonus item under a server id. Either part
    /// stays null when its key is missing.
    /// </summary>
    public class PresentInfo
    {
        public long id;
        public MikoInfo miko;
        public BonusInfo bonus;

        public PresentInfo(BonusData.Loaders loaders, IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object value;
            if (data.TryGetValue("id", out value))
            {
                id = long.Parse(value.ToString());
            }

            if (data.TryGetValue("miko", out value))
            {
                miko = new MikoInfo(value as IDictionary<string, object>);
            }

            if (data.TryGetValue("bonus", out value))
            {
                bonus = new BonusInfo(loaders, value as IDictionary<string, object>);
            }
        }
    }

    /// <summary>
    /// One mission of a character. rate is a 0–100 percentage read by DranonexHeart and
    /// DranonexMissionPopup, and a nonzero get_flg makes DranonexMissionPopup request
    /// dranonex/mission/get/ and show the bonus.
    /// </summary>
    public class MissionInfo
	{
		public int rate;
		public string condition = string.Empty;
		public string progress = string.Empty;
		public string bonus = string.Empty;
		public int no;
		public int get_flg;
		public string typeName = string.Empty;
		public bool enable_max;

		public MissionInfo(IDictionary<string, object> data)
		{
			if (data == null)
			{
				return;
			}

			object value;
			if (data.TryGetValue("rate", out value))
			{
				rate = int.Parse(value.ToString());
			}
			if (data.TryGetValue("condition", out value))
			{
				condition = value.ToString();
			}
			if (data.TryGetValue("progress", out value))
			{
				progress = value.ToString();
			}
			if (data.TryGetValue("bonus", out value))
			{
				bonus = value.ToString();
			}
			if (data.TryGetValue("no", out value))
			{
				no = int.Parse(value.ToString());
			}
			if (data.TryGetValue("get_flg", out value))
			{
				get_flg = int.Parse(value.ToString());
			}
			if (data.TryGetValue("typename", out value))
			{
				typeName = value.ToString();
			}
			if (data.TryGetValue("enable_max", out value))
			{
				// Only the exact text "1" counts as true; "true" or 2 give false.
				enable_max = value.ToString() == "1";
			}
		}
	}

	public class DranonexPresentData
    {
        public List<PresentInfo> presents = new List<PresentInfo>();

        public DranonexPresentData(BonusData.Loaders loaders, IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object value;

            if (data.TryGetValue("presents", out value))
            {
                foreach (var info in value as object[])
                {
                    presents.Add(new PresentInfo(loaders, info as IDictionary<string, object>));
                }
            }
        }
    }

	/// <summary>
	/// Holds the mid from select_mid, left at 0 when the key is missing.
	/// </summary>
	public class DranonexNaviChangeData
	{
		public long mid = 0;

		public DranonexNaviChangeData(IDictionary<string, object> data)
		{
			if (data == null)
			{
				return;
			}

			object value;
			if (data.TryGetValue("select_mid", out value))
			{
				mid = long.Parse(value.ToString());
			}
		}
	}

	public class DranonexMissionData
	{
		public int release_flg;
		public BonusInfo bonus;
		public string message = string.Empty;

		public DranonexMissionData(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			if (data == null)
			{
				return;
			}

			object value;
			if (data.TryGetValue("release_flg", out value))
			{
				release_flg = int.Parse(value.ToString());
			}
			if (data.TryGetValue("message", out value))
			{
				message = value.ToString();
			}
			if (data.TryGetValue("bonus", out value))
			{
				bonus = new BonusInfo(loaders, value as IDictionary<string, object>);
			}
		}
	}

	public class DranonexNaviData
	{
		public long mid;
		public List<MikoInfo> miko_list = new List<MikoInfo>();

		public DranonexNaviData(IDictionary<string, object> data)
		{
			if (data == null)
			{
				return;
			}

			object value;

			if (data.TryGetValue("select_mid", out value))
			{
				mid = long.Parse(value.ToString());
			}

			if (data.TryGetValue("miko_list", out value))
			{
				foreach (var info in value as object[])
				{
					miko_list.Add(new MikoInfo(info as IDictionary<string, object>));
				}
			}
		}
	}

	/// <summary>
	/// The order of miko_list is kept as sent. DranonexFavorite treats index 0 as the top-ranked
	/// character.
	/// </summary>
	public class DranonexRankingData
	{
		public List<MikoInfo> miko_list = new List<MikoInfo>();

		public DranonexRankingData(IDictionary<string, object> data)
		{
			if (data == null)
			{
				return;
			}

			if (data.TryGetValue("miko_list", out var value))
			{
				foreach (var param in (value as object[]))
				{
					miko_list.Add(new MikoInfo(param as IDictionary<string, object>));
				}
			}
		}
	}

	/// <summary>
	/// A present-history row: a character mid and time text, with name, attr and rare copied from
	/// master data.
	/// </summary>
	public class PresentDetailInfo : CharacterIconBase.Data
	{
		public string timeText;
		public string name = string.Empty;

		public PresentDetailInfo(CharacterIconAsset iconAsset, IDictionary<string, object> data)
		{
			if (data == null)
			{
				return;
			}

			object value;
			if (data.TryGetValue("mid", out value))
			{
				mid = int.Parse(value.ToString());
			}
			if (data.TryGetValue("tmstr", out value))
			{
				timeText = value.ToString();
			}

			var chara = MonoSingleton<DataManager>.instance.GetCharacter(mid);
			if (chara != null)
			{
				name = chara.name;
				attr = chara.attr;
				rare = chara.rare;

				// Only characters found in master data are queued for icon loading, so the loader
				// has to run after every row is built.
				iconAsset.AddLoadMasterId(mid);
			}
		}
	}

	public class DranonexPresentDetailData
	{
		public List<PresentDetailInfo> infos = new List<PresentDetailInfo>();

		public DranonexPresentDetailData(CharacterIconAsset iconAsset, IDictionary<string, object> data)
		{
			if (data == null)
			{
				return;
			}

			if (data.TryGetValue("infos", out var value))
			{
				foreach (var info in (value as object[]))
				{
					infos.Add(new PresentDetailInfo(iconAsset, info as IDictionary<string, object>));
				}
			}
		}

	}

	/// <summary>
	/// The key read here is mid, not select_mid as in DranonexNaviData, and the list field is named
	/// mikolist.
	/// </summary>
	public class DranonexSelectData
	{
		public long mid;
		public List<MikoInfo> mikolist = new List<MikoInfo>();

		public DranonexSelectData(IDictionary<string, object> data)
		{
			if (data == null)
			{
				return;
			}

			if (data.TryGetValue("mid", out var value))
			{
				mid = long.Parse(value.ToString());
			}

			if (data.TryGetValue("miko_list", out value))
			{
				foreach (var info in (value as object[]))
				{
					mikolist.Add(new MikoInfo(info as IDictionary<string, object>));
				}
			}
		}
	}

	/// <summary>
	/// Top-level Dranonex state: the selected character, the present count and the character list.
	/// The name fields come from master data for mid, after parsing.
	/// </summary>
	public class DranonexData
	{
		public long mid;
		public int present_num;
		public string byword = string.Empty;
		public string name = string.Empty;
		public string info = string.Empty;
		public List<MikoInfo> miko_list = new List<MikoInfo>();
		public ColosseumData.NaviAction openingAction;

		public DranonexData(IDictionary<string, object> data)
		{
			if (data == null)
			{
				return;
			}

			object value;
			if (data.TryGetValue("mid", out value))
			{
				mid = long.Parse(value.ToString());
			}

			if (data.TryGetValue("present_num", out value))
			{
				present_num = int.Parse(value.ToString());
			}

			if (data.TryGetValue("miko_list", out value))
			{
				foreach (var info in value as object[])
				{
					miko_list.Add(new MikoInfo(info as IDictionary<string, object>));
				}
			}

			if (data.TryGetValue("openingact", out value))
			{
				openingAction = new ColosseumData.NaviAction(value as IDictionary<string, object>);
			 }

			var chara = MonoSingleton<DataManager>.instance.GetCharacter(mid);
			if (chara != null)
			{
				byword = chara.byword;
				name = chara.name;
				info = chara.info;
			}
		}
	}
}
