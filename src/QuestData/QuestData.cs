/*
 * Holds data for quest results and retries, parsed from server response dictionaries. Each
 * constructor looks keys up with TryGetValue and converts values through their string form,
 * because the value type varies. Missing keys leave the field defaults. Lists arrive as object
 * arrays of dictionaries. PlayBoss combines response data with the chapter master through
 * SetMaster and can be overwritten from a retry result.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// クエスト結果格納場
/// </summary>
namespace QuestData {

	/// <summary>
	/// Per-character level and experience before and after a quest; it has no constructor, so its
	/// fields are set directly.
	/// </summary>
	public class CharExpInfo {
		public int mid;						// MasterID
		public int attr;					// 属性
		public int rare;					// レア
		public int cawake;					// カード覚醒数
		public int cbreak;					// カード限界突破数
		public string name;					// キャラ名
		public int prevLv;					// 獲得前レベル
		public int aftrLv;					// 獲得後レベル
		public int lvMax;					// レベルマックス
		public int prevExp;			// 獲得前経験値
		public int aftrExp;			// 獲得後経験値
		public int plusValue;		// 獲得経験値
		public bool fmax;					// 要素覚醒開放
	}

	/// <summary>
	/// Boss quest state: ids, story text, battle direction and the next result type. The
	/// display-name fields stay null until SetMaster runs.
	/// </summary>
	public class PlayBoss {
		public int chapterId;
		public int chapterNo;
		public int areaId;
		public int areaNo;
		public int questId;
		public string pre_bossStory = string.Empty;
		public string bossStory = string.Empty;
		public BattleData.BattleDirection battleData;
		public RESULTTYPE next;

		public string chapterCName;
		public string chapterCaption;
		public string chapterTitle;
		public string areaCaption;
		public string areaName;
		public string numberName;
		public string questName;
		public List<CharExpInfo> charExpList = new List<CharExpInfo>();

		/// <summary>
		/// Copies ids and next from the boot parameter; story text stays empty and battleData stays
		/// null.
		/// </summary>
		public PlayBoss(QuestBossBootParam boot)
		{
			this.chapterId = boot.chapterId;
			this.chapterNo = boot.chapterNo;
			this.areaId = boot.areaId;
			this.questId = boot.questId;
			this.next = boot.next;
		}

		/// <summary>
		/// Reads qcid, qcno, qaid and qid as chapter id, chapter number, area id and quest id;
		/// "battle" becomes a BattleDirection.
		/// </summary>
		public PlayBoss(AssetBundleLoader loader, IDictionary<string, object> data)
		{
			object value; // 複数の型が出現する可能性がある

			if (data.TryGetValue("qcid", out value))
			{
				this.chapterId = int.Parse(value.ToString());
			}

			if (data.TryGetValue("qcno", out value))
			{
				this.chapterNo = int.Parse(value.ToString());
			}

			if (data.TryGetValue("qaid", out value))
			{
				this.areaId = int.Parse(value.ToString());
			}

			if (data.TryGetValue("qid", out value))
			{
				this.questId = int.Parse(value.ToString());
			}

			if (data.TryGetValue("battle", out value))
			{
				this.battleData = new BattleData.BattleDirection(value as IDictionary<string, object>);
			}

			if (data.TryGetValue("pre_bossstory", out value))
			{
				this.pre_bossStory = value.ToString();
			}

			if (data.TryGetValue("bossstory", out value))
            {
				this.bossStory = value.ToString();
			}

			if (data.TryGetValue("next", out value))
            {
				// The integer is cast with no range check, so an unknown number yields an enum
				// value with no named member.
				this.next = (RESULTTYPE)int.Parse(value.ToString());
			}
		}

		/// <summary>
		/// chapterNo is padded to two digits, so 5 gives "Chapter.05" and 12 gives "Chapter.12".
		/// Area and quest labels are set only when GetArea and GetQuest find the ids; otherwise
		/// they keep their earlier values.
		/// </summary>
		public void SetMaster(ChapterMaster master)
		{
			this.chapterCName = string.Format("Chapter.{0:00}", this.chapterNo);
			this.chapterCaption = master.capt;
			this.chapterTitle = master.name;

			var area = master.GetArea(this.areaId);
			if (area != null)
			{
				this.areaCaption = string.Format(Localization.Get("QST_AREA_FMT"), area.no);
				this.areaName = area.name;

				var quest = area.GetQuest(this.questId);
				if (quest != null)
				{
					this.numberName = quest.no.ToString();
					this.questName = quest.name;
				}
			}
		}

		/// <summary>
		/// Replaces battle data, story and next with the retry's values, while the ids and master
		/// labels stay.
		/// </summary>
		public void RetryUpdate(PlayRetry retry)
		{
			this.battleData = retry.battleData;
			this.bossStory = retry.bossStory;
			this.next = retry.next;
		}
	}

	/// <summary>
	/// Adds the player experience gained; the base constructor runs first on the same dictionary.
	/// </summary>
	public class UserResultInfo : ColosseumData.UserResultInfo
	{
		public int exp;


		public UserResultInfo(IDictionary<string, object> data) : base(data)
		{
			object value; // 複数の型が出現する可能性がある

			//プレイヤーEXPUP量
			if (data.TryGetValue("exp", out value))
			{
				this.exp = int.Parse(value.ToString());
			}
		}
	}
	
	/// <summary>
	/// Stamps, an optional bonus and a completion flag; only a stampcomp of exactly 1 sets
	/// isCompleteNow.
	/// </summary>
	public class StampResult
	{
		public List<Stamp> stamp = new List<Stamp>();	// レアリティごとのリストを元に加算情報を格納する

		public BonusData.Item stampBonus;
		public bool isCompleteNow;

		public StampResult(Loaders loaders, IDictionary<string, object> data)
		{
			object value; // 複数の型が出現する可能性がある
			if (data.TryGetValue("stamps", out value))
			{
				var stamps = value as object[];
				foreach (var item in stamps)
				{
					this.stamp.Add(new Stamp(item as IDictionary<string, object>));
				}
			}

			if (data.TryGetValue("stampbonus", out value))
			{
				this.stampBonus = new BonusData.Item(loaders, value as IDictionary<string, object>);
			}

			if (data.TryGetValue("stampcomp", out value))
			{
				this.isCompleteNow = int.Parse(value.ToString()) == 1 ? true : false;
			}
		}
	}
	
	/// <summary>
	/// Banner image URL, a transition type cast from an integer, and a jump string.
	/// </summary>
	public class BannerData
	{
		public string imageUrl;
		public TRANSITIONID type;
		public string jump;

		public BannerData(IDictionary<string, object> data)
		{
			object value;

			if (data.TryGetValue("url", out value))
			{
				this.imageUrl = value.ToString();
			}
			if (data.TryGetValue("type", out value))
			{
				this.type = (TRANSITIONID)int.Parse(value.ToString());
			}
			if (data.TryGetValue("jump", out value))
			{
				this.jump = value.ToString();
			}
		}
	}

	/// <summary>
	/// A card with its point value.
	/// </summary>
	public class UnitPointData
	{
		public CharBase card;
		public int value;

		public UnitPointData(Loaders loaders, IDictionary<string, object> data)
		{
			object value;

			if (data.TryGetValue("card", out value))
			{
				this.card = new CharBase(loaders, value as IDictionary<string, object>);
			}

			if (data.TryGetValue("value", out value))
			{
				this.value = int.Parse(value.ToString());
			}
		}
	}


	/// <summary>
	/// A bonus item and the unit point entries that come with it.
	/// </summary>
	public class EventDropData
	{
		public BonusData.Item bonus;
		public List<UnitPointData> unitPointList = new List<UnitPointData>();

		public EventDropData(Loaders loaders, IDictionary<string, object> data)
		{
			object value;

			if (data.TryGetValue("bonus", out value))
			{
				this.bonus = new BonusData.Item(loaders, value as IDictionary<string, object>);
			}
			if (data.TryGetValue("unit_point_list", out value))
			{
				var cards = value as object[];
				foreach (var item in cards)
				{
					this.unitPointList.Add(new UnitPointData(loaders, item as IDictionary<string, object>));
				}
			}
		}
	}

	public class EventBonusData
	{
		/// <summary>
		/// Points are parsed as long, so totals beyond the int range still fit.
		/// </summary>
		public long getPoint;
		public long battlePoint;
		public long totalPoint;

		public List<EventDropData> eventDropList = new List<EventDropData>();
		/// <summary>
		/// Kept apart from the unit points inside each event drop entry.
		/// </summary>
		public List<UnitPointData> unitPointList = new List<UnitPointData>();
		public int getBonusNum;
		public int ownBonusNum;
		public string webviewUrl;

		public EventBonusData(Loaders loaders, IDictionary<string, object> data)
		{
			object value;

			if (data.TryGetValue("get_point", out value))
			{
				this.getPoint = long.Parse(value.ToString());
			}
			if (data.TryGetValue("battle_point", out value))
			{
				this.battlePoint = long.Parse(value.ToString());
			}
			if (data.TryGetValue("total_point", out value))
			{
				this.totalPoint = long.Parse(value.ToString());
			}
			if (data.TryGetValue("event_drop_list", out value))
			{
				var cards = value as object[];
				foreach (var item in cards)
				{
					this.eventDropList.Add(new EventDropData(loaders, item as IDictionary<string, object>));
				}
			}
			if (data.TryGetValue("unit_point_list", out value))
			{
				var cards = value as object[];
				foreach (var item in cards)
				{
					this.unitPointList.Add(new UnitPointData(loaders, item as IDictionary<string, object>));
				}
			}

			if (data.TryGetValue("get_bonus_num", out value))
			{
				this.getBonusNum = int.Parse(value.ToString());
			}
			if (data.TryGetValue("own_bonus_num", out value))
			{
				this.ownBonusNum = int.Parse(value.ToString());
			}
			// キャンペーン用webview URL
			if (data.TryGetValue("webviewurl", out value))
			{
				this.webviewUrl = value.ToString();
			}
		}
	}

	/// <summary>
	/// isNextFlag is set by the mere presence of "next", whatever its value; next = 0 still gives
	/// true.
	/// </summary>
	public class SpecialData
	{
		public Rank rankData;
		public bool isNextFlag;		// クリアしたかどうか

		/// <summary>
		/// Area name, surviving unit count, turn count and rank, each read only when its key
		/// exists.
		/// </summary>
		public class Rank
		{
			public string areaName;	// 挑戦中エリア
			public int aliveNum;	// 自軍残数
			public int turnNum;		// 開始からのターン数
			public int rank;		// 進撃砲が起つ順位
			public Rank(IDictionary<string, object> data)
			{
				object value;

				if (data.TryGetValue("areaname", out value))
				{
					this.areaName = value.ToString();
				}
				if (data.TryGetValue("alive", out value))
				{
					this.aliveNum = int.Parse(value.ToString());
				}
				if (data.TryGetValue("turn", out value))
				{
					this.turnNum = int.Parse(value.ToString());
				}
				if (data.TryGetValue("rank", out value))
				{
					this.rank = int.Parse(value.ToString());
				}
			}
		}

		public SpecialData(IDictionary<string, object> data)
		{
			object value;

			if (data.TryGetValue("rank", out value))
			{
				this.rankData = new Rank(value as IDictionary<string, object>);
			}

			if (data.TryGetValue("next", out value))
			{
				this.isNextFlag = true;
			}
		}
	}
}
