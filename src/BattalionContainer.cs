/*
 * Wraps one battalion's data over a fixed list of platoon slots. Init hands the parties to the
 * slots in order, and status requests and the Bpt total run across every slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattalionContainer : MonoBehaviour
{
	[SerializeField]
	List<PlatoonContainer> pnContainer;

	QuestData.BattalionData data;
	[HideInInspector]
	public int index;

	public void Init(CharacterIconAsset asset, QuestData.BattalionData _data)
	{
		data = _data;
		int index = 0;
		foreach (var party in data.parties)
		{
			// Parties past the last slot are dropped.
			if (index >= pnContainer.Count)
				break;
			pnContainer[index].Init(asset, party);
			index++;
		}
	}

	public void requestChangeStatus()
	{
		foreach (var pn in pnContainer)
		{
			pn.requestChangeStatus();
		}
	}

	public QuestData.BattalionData GetData()
	{
		return data;
	}

	public string GetName()
	{
		return data == null ? string.Empty : data.name;
	}

	/// <summary>
	/// Sums over every slot, including any that Init did not fill.
	/// </summary>
	public int GetBpt()
	{
		int bpt = 0;
		foreach (var pn in pnContainer)
		{
			bpt += pn.GetBpt();
		}
		return bpt;
	}
}
