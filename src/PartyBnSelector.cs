using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Battalion picker: a card per battalion (its parties' members), the centred one named with its
/// total power; starts on the battalion last used (else the main one) and reports the chosen one.
/// </summary>
public class PartyBnSelector : MonoBehaviour
{
	[SerializeField] UILabel currentName;
	[SerializeField] UILabel currentBpt;
	[SerializeField] UIGrid grid;
	// A battalion card: its UILabel lists the members.
	[SerializeField] GameObject battalionPrefab;

	List<PartyBnData.PartyBattalion> battalions = new List<PartyBnData.PartyBattalion>();
	int current;

	public void Init(CharacterIconAsset asset, List<PartyBnData.PartyBattalion> list, int lastusepID)
	{
		battalions = list;
		current = list.FindIndex(b => b.pgid == lastusepID.ToString());
		if (current < 0) current = System.Math.Max(0, list.FindIndex(b => b.is_main));
		NGUITools.DestroyChildren(grid.transform);
		for (int i = 0; i < list.Count; i++)
		{
			GameObject card = NGUITools.AddChild(grid.gameObject, battalionPrefab);
			card.name = i.ToString();
			var names = new List<string>();
			foreach (PartyData.Party p in list[i].party.parties)
			{
				foreach (PartyData.Char c in p.chars)
				{
					if (!string.IsNullOrEmpty(c.cid) && c.cid != "0")
					{
						MasterData.Character m = MonoSingleton<DataManager>.instance.GetCharacter(c.mid);
						names.Add(m != null ? m.name : c.mid.ToString());
					}
				}
			}
			card.GetComponent<UILabel>().text = string.Join(", ", names);
		}
		grid.Reposition();
		Show();
	}

	void Show()
	{
		PartyBnData.PartyBattalion bn = GetSelected();
		currentName.text = bn == null ? string.Empty : bn.name;
		int bpt = 0;
		if (bn != null) foreach (PartyData.Party p in bn.party.parties) bpt += p.bpt;
		currentBpt.text = bpt.ToString();
	}

	public void OnClickNextButton()
	{
		if (current + 1 < battalions.Count) { current++; Show(); }
	}

	public void OnClickPrevButton()
	{
		if (0 < current) { current--; Show(); }
	}

	/// <summary>A card or page toggle named by its index picks that battalion.</summary>
	public void OnClickPartyToggle(GameObject obj)
	{
		int to;
		if (int.TryParse(obj.name, out to) && 0 <= to && to < battalions.Count) { current = to; Show(); }
	}

	public PartyBnData.PartyBattalion GetSelected()
	{
		return current < battalions.Count ? battalions[current] : null;
	}
}
