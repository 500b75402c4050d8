using System.Collections.Generic;
using UnityEngine;

namespace Commons
{
	/// <summary>
	/// One page of the party selector: the party's name and power, and a row per member with its
	/// name, level, skills (or abilities when the skill frame is shown) and accessory plate.
	/// </summary>
	public class PartySelectorParty : MonoBehaviour
	{
		public delegate void OnTapCharSkillsCallback(bool isDown, PartySelector.Data.Char data);
		public delegate void OnTapAccessaryCallback(int mid, string eid, int pid, int pos);
		public delegate void OnTapCharacterCallback(int mid, string cid);

		public OnTapCharSkillsCallback onTapCharSkills;
		public OnTapCharSkillsCallback onTapCharAbilities;
		public OnTapAccessaryCallback onTapAccessary;
		public OnTapCharacterCallback onTapCharacter;

		[SerializeField] UILabel nameLabel;
		[SerializeField] UILabel powerLabel;
		[SerializeField] UIGrid charGrid;
		// A member row: its UILabel, PartySelectorCharSkills and AccessaryPlate.
		[SerializeField] GameObject charPrefab;

		List<GameObject> rows = new List<GameObject>();
		List<bool> selected = new List<bool>();
		bool skillView;

		public PartySelector.Data.Party Data { get; private set; }
		public int Index { get; private set; }

		public void Init(AssetBundleLoader loader, PartySelector.Data.Party data, int index, bool skillView, PartySelector.AtlasCache cache)
		{
			Data = data;
			Index = index;
			this.skillView = skillView;
			foreach (GameObject row in rows)
			{
				Object.DestroyImmediate(row);
			}
			rows.Clear();
			selected.Clear();
			nameLabel.text = data == null ? string.Empty
				: string.IsNullOrEmpty(data.name) ? Localization.Format("BTL_PARTY_NO_FORMAT", data.pid) : data.name;
			powerLabel.text = data == null ? string.Empty : data.bpt.ToString();
			if (data == null)
			{
				return;
			}
			for (int i = 0; i < data.chars.Count; i++)
			{
				PartySelector.Data.Char c = data.chars[i];
				// Rows are numbered here; skill taps report this index back.
				c.index = i;
				GameObject row = NGUITools.AddChild(charGrid.gameObject, charPrefab);
				row.name = "Char" + (i + 1);
				rows.Add(row);
				selected.Add(false);
				row.GetComponent<PartySelectorCharSkills>().SetTapHandler(OnTapSkills, OnTapAbilities, c);
				AccessaryPlate plate = row.GetComponent<AccessaryPlate>();
				plate.Init(c.acce, c.acceEId, c.acceAwake, loader, cache.accePlate);
				plate.SetPositionInfo(data.pid, i);
				plate.onTap = OnTapAcce;
				if (c.mid != 0)
				{
					CharacterPlateAsset.LoadAtlas(loader, c.mid, cache.charPlate);
				}
				ShowRow(i);
			}
			charGrid.Reposition();
		}

		void ShowRow(int i)
		{
			PartySelector.Data.Char c = Data.chars[i];
			string text = c.mid == 0 ? "-" : c.name + " Lv" + c.level;
			List<MasterData.Skill2> list = skillView ? c.skills : c.abilis;
			foreach (MasterData.Skill2 s in list)
			{
				if (s != null) text += " / " + s.name;
			}
			rows[i].GetComponent<UILabel>().text = (selected[i] ? "* " : string.Empty) + text;
		}

		void OnTapSkills(bool isDown, PartySelector.Data.Char data)
		{
			if (onTapCharSkills != null) onTapCharSkills(isDown, data);
		}

		void OnTapAbilities(bool isDown, PartySelector.Data.Char data)
		{
			if (onTapCharAbilities != null) onTapCharAbilities(isDown, data);
		}

		void OnTapAcce(int mid, string eid, int pid, int pos)
		{
			if (onTapAccessary != null) onTapAccessary(mid, eid, pid, pos);
		}

		/// <summary>A tap on a member's plate reports its master id and card id.</summary>
		public void OnTapChar(GameObject row)
		{
			int i = rows.IndexOf(row);
			if (0 <= i && onTapCharacter != null) onTapCharacter(Data.chars[i].mid, Data.chars[i].cid);
		}

		/// <summary>Shows skills (true) or abilities (false) on every row.</summary>
		public void SwitchFrame(bool skillView)
		{
			this.skillView = skillView;
			UpdateAbilities();
		}

		/// <summary>Marks the member whose index matches (all others cleared); false clears every mark.</summary>
		public void SetCharSkillsSelected(bool isSelected, int index)
		{
			for (int i = 0; i < selected.Count; i++)
			{
				selected[i] = isSelected && Data.chars[i].index == index;
				ShowRow(i);
			}
		}

		public void UpdateAbilities()
		{
			for (int i = 0; i < rows.Count; i++) ShowRow(i);
		}

		public void UpdateCharacter(AssetBundleLoader loader, int idx)
		{
			if (0 <= idx && idx < rows.Count)
			{
				PartySelector.Data.Char c = Data.chars[idx];
				rows[idx].GetComponent<AccessaryPlate>().Init(c.acce, c.acceEId, c.acceAwake, loader);
				ShowRow(idx);
			}
		}

		public AccessaryPlate GetAccePlate(int index)
		{
			return 0 <= index && index < rows.Count ? rows[index].GetComponent<AccessaryPlate>() : null;
		}

		/// <summary>Takes the used abilities of the detail's character into every copy of it here.</summary>
		public void ChangeCharacterAbility(CharacterDetailData.Detail detail)
		{
			if (Data == null) return;
			foreach (PartySelector.Data.Char c in Data.chars)
			{
				if (c.cid != detail.cid) continue;
				c.abilis = new List<MasterData.Skill2>();
				foreach (CharacterDetailData.Skill s in detail.abilities)
				{
					if (s.used) c.abilis.Add(MonoSingleton<DataManager>.instance.GetSkill2(s.id));
				}
			}
			UpdateAbilities();
		}
	}
}
