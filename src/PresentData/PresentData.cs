/*
 * Parses present box entries from server dictionaries. Item extends the shared bonus item with
 * present fields, reading each only if its key is there. It then takes rarity from character or
 * equipment master data, based on the category the base constructor set. ItemLimitOver holds the
 * name and count of an entry that went over a holding limit.
 */
using System.Collections;
using System.Collections.Generic;
using Definition;

namespace PresentData
{
	/// <summary>プレゼントBOXアイテム</summary>
	public class Item : BonusData.Item
	{
		/// <summary>プレゼントID</summary> 
		public int id;
		/// <summary>プレゼントNo</summary> 
		public string cid;
		/// <summary>レベル(＋)</summary> 
		public int level;
		/// <summary>レア度</summary> 
		public int rare;
		/// <summary>プレゼントボックスに届いた日時</summary> 
		public string date;
		/// <summary>有効期限</summary> 
		public string limdate;
		/// <summary>破棄期限(未使用)</summary> 
		public int disable;
		/// <summary>価格（復元情報とは無関係で、売却価格等に使われる）</summary> 
		public int price;
		/// <summary>選択状態</summary> 
		public bool selected;

		public Item(BonusData.Loaders loaders, IDictionary<string, object> data) : base(loaders, data)
		{
			object obj;
			if(data.TryGetValue("id", out obj))
			{
				// Numeric fields are parsed from the value's string form, so a value that is
				// present but not numeric throws FormatException.
				id = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("cid", out obj))
			{
				cid = obj.ToString();
			}
			if(data.TryGetValue("level", out obj))
			{
				level = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("sndtime", out obj))
			{
				date = obj.ToString();
			}
			if(data.TryGetValue("limtime", out obj))
			{
				limdate = obj.ToString();
			}
			if(data.TryGetValue("disable", out obj))
			{
				disable = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("price", out obj))
			{
				price = int.Parse(obj.ToString());
			}

			// レアリティを取得
			if(category == BonusData.ITEMCATEGORY.CARD)
			{
				// Only card and equipment entries get a rarity; other categories keep rare at 0.
				var character = MonoSingleton<DataManager>.instance.GetCharacter(mid);
				rare = character.rare;
			}
			else if(category == BonusData.ITEMCATEGORY.EQUIPMENT)
			{
				var equipment = MonoSingleton<DataManager>.instance.GetEquipment(mid);
				rare = equipment.rare;
			}
		}
	}

	/// <summary>所持数上限を超えてはみ出たアイテム</summary>
	public class ItemLimitOver
	{
		public string name;
		public int num;

		/// <summary>
		/// A missing key leaves name null or num 0.
		/// </summary>
		public ItemLimitOver(IDictionary<string, object> data)
		{
			object obj;
			if(data.TryGetValue("name", out obj))
			{
				name = obj.ToString();
			}
			if(data.TryGetValue("num", out obj))
			{
				num = int.Parse(obj.ToString());
			}
		}
	}
}
