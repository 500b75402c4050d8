/*
 * Builds one quest area's detail record from a parsed response dictionary. Each known key is
 * copied only when it is present, so a missing key leaves the field at its default: zero, null, an
 * empty string or an empty list. While parsing, it also queues asset names on the shared loader:
 * item illustrations for drops and, for a non-zero area type, an event banner. A later Load call
 * can then fetch them all together. The quest comes from the caller when one is passed in,
 * otherwise from the nested "quest" entry.
 */
using System.Collections.Generic;
using QuestData;

namespace QuestData
{
	public class DetailData
	{
		public Quest questData;

		public int chapter_id;

		public string chapter_no;

		public string chapter_caption;

		public string chapter_name;

		public int quest_id;

		public int area_id;

		public string area_name;

		public string banner_url = string.Empty;

		public string announce_url = string.Empty;

		public QUESTTYPE areaType;

		public Campaign areaBonus;

		public List<Boss> boss = new List<Boss>();

		public List<Monster> monsters = new List<Monster>();

		public List<BonusData.Item> drops = new List<BonusData.Item>();

		public BonusData.Item stampBonus;

		public BonusData.Item clearBonus;

		public int userClearNum;

		public bool isShowableRewards;

		/// <summary>
		/// Numeric fields go through int.Parse on the value's string form, so a present but
		/// non-numeric value throws a FormatException instead of leaving the default.
		/// </summary>
		public DetailData(Quest questData, Loaders loaders, ImageLoader imageLoader, IDictionary<string, object> data)
		{
			this.questData = questData;
			if (data.TryGetValue("qc_id", out var value))
			{
				chapter_id = int.Parse(value.ToString());
			}
			if (data.TryGetValue("qc_no", out value))
			{
				chapter_no = value.ToString();
			}
			if (data.TryGetValue("qc_capt", out value))
			{
				chapter_caption = value.ToString();
			}
			if (data.TryGetValue("qc_name", out value))
			{
				chapter_name = value.ToString();
			}
			if (data.TryGetValue("quest_id", out value))
			{
				quest_id = int.Parse(value.ToString());
			}
			if (data.TryGetValue("qa_id", out value))
			{
				area_id = int.Parse(value.ToString());
			}
			if (data.TryGetValue("qa_name", out value))
			{
				area_name = value.ToString();
			}
			if (data.TryGetValue("qa_type", out value))
			{
				areaType = (QUESTTYPE)int.Parse(value.ToString());
			}
			if (data.TryGetValue("banner_url", out value))
			{
				banner_url = value.ToString();
			}
			if (data.TryGetValue("announce_url", out value))
			{
				announce_url = value.ToString();
			}
			if (data.TryGetValue("areabonus", out value))
			{
				areaBonus = new Campaign(value as IDictionary<string, object>);
			}
			if (data.TryGetValue("boss", out value))
			{
				object[] array = value as object[];
				// Each boss entry becomes a Boss built with the shared loaders, kept in response
				// order.
				foreach (object value2 in array)
				{
					boss.Add(new Boss(loaders, value2 as IDictionary<string, object>));
				}
			}
			if (data.TryGetValue("enemies", out value))
			{
				object[] array = value as object[];
				foreach (object value3 in array)
				{
					monsters.Add(new Monster(loaders, value3 as IDictionary<string, object>));
				}
			}
			if (data.TryGetValue("drops", out value))
			{
				object[] array = value as object[];
				foreach (object value4 in array)
				{
					// Each drop gets a new BonusData.Loaders wrapping the same asset loader, so
					// any asset it queues lands in the one shared queue.
					BonusData.Item item = new BonusData.Item(new BonusData.Loaders(loaders.loader), value4 as IDictionary<string, object>);
					string itemIllustAssetName = ItemIconAsset.GetItemIllustAssetName(item.category, item.type, (int)item.mid);
					// A null or empty name means the category, type and id have no illustration,
					// so nothing is queued for that drop.
					if (!string.IsNullOrEmpty(itemIllustAssetName))
					{
						loaders.loader.Add(itemIllustAssetName);
					}
					drops.Add(item);
				}
			}
			if (data.TryGetValue("stampbonus", out value))
			{
				stampBonus = new BonusData.Item(loaders, value as IDictionary<string, object>);
			}
			if (data.TryGetValue("clearbonus", out value))
			{
				clearBonus = new BonusData.Item(new BonusData.Loaders(loaders.loader), value as IDictionary<string, object>);
			}
			if (data.TryGetValue("clear_num", out value))
			{
				userClearNum = int.Parse(value.ToString());
			}
			if (data.TryGetValue("show_reward", out value))
			{
				// Only the exact value 1 enables rewards; 0, 2 or any other number leaves the flag
				// false.
				isShowableRewards = int.Parse(value.ToString()) == 1;
			}
			// A Quest passed in by the caller wins, and the "quest" entry is parsed only when none
			// was given.
			if (this.questData == null && data.TryGetValue("quest", out value))
			{
				this.questData = new Quest(loaders, value as IDictionary<string, object>);
			}
			// Area type 0 queues no banner; any other type queues the chapter and area banner so
			// the popup can show it after loading.
			if (areaType != 0)
			{
				EventQuestBannerPrefab.AddAsset(loaders.loader, chapter_id, area_id);
			}
		}
	}
}
