/*
 * Builds the party selector's data from a list of parties. Each party becomes a Data.Party holding
 * its pid, name and bpt. Each member becomes a Data.Char that copies the card's stats and adds the
 * name, skills and abilities looked up in the DataManager. Members keep their order, and index
 * records their position.
 */
using System.Collections.Generic;
using System.Linq;

namespace ColosseumData
{
	/// <summary>Turns parties into the party selector's data (names and skills from the master data).</summary>
	public static class PartySelectorData
	{
		public static Commons.PartySelector.Data Create(List<Party> parties)
		{
			var dm = MonoSingleton<DataManager>.instance;
			var data = new Commons.PartySelector.Data();
			foreach (var p in parties)
			{
				var party = new Commons.PartySelector.Data.Party { pid = p.pid, name = p.GetName(), bpt = p.bpt };
				for (int i = 0; i < p.chars.Count; i++)
				{
					var c = p.chars[i];
					// A member with mid 0 gets no master lookup, so its name is left empty.
					var master = c.mid != 0 ? dm.GetCharacter(c.mid) : null;
					var ch = new Commons.PartySelector.Data.Char
					{
						cid = c.cid, mid = (int)c.mid, name = master != null ? master.name : string.Empty, level = c.level, attr = c.attr,
						rarity = c.rare, awake = c.awake, hp = c.hp, atk = c.atk, def = c.def, agi = c.agi, index = i,
						acce = c.acce, acceAwake = c.acce_awake,
					};
					// Ids that GetSkill2 returns null for are dropped, so these lists can be
					// shorter than the card's id lists.
					ch.skills = c.skills.Select(id => dm.GetSkill2(id)).Where(s => s != null).ToList();
					ch.abilis = c.pskills.Select(id => dm.GetSkill2(id)).Where(s => s != null).ToList();
					party.chars.Add(ch);
				}
				data.parties.Add(party);
			}
			return data;
		}
	}
}
