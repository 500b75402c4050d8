/*
 * Holds selected characters in slots keyed by position, up to maxSelectNum, and raises an event on
 * each change so the slot UIs can redraw. Add stores data at its own select position, and Remove
 * clears a slot and points EmptyIndex at it. Otherwise SearchEmptyIndex picks the first null slot
 * in enumeration order.
 */
using System.Collections.Generic;
using UnityEngine;

public class PartyMemberData : MonoBehaviour {

	public delegate void ChangeSelectValue();
	event ChangeSelectValue cof;

	private Dictionary<int, CharacterIcon.Data> _selectData;

	private Dictionary<int, CharacterIcon.Data> selectData
	{
		get
		{
			if(_selectData == null)
			{
				// The capacity is only an initial size; Add accepts any select value up to
				// maxSelectNum, including 0 or negative ones.
				_selectData = new Dictionary<int, CharacterIcon.Data>(maxSelectNum);
			}
			return _selectData;
		}
	}

	[SerializeField]
	private int maxSelectNum = 5;

	public int EmptyIndex { get; set; }

	public event ChangeSelectValue observer
	{
		add
		{
			cof += value;
		}
		remove
		{
			cof -= value;
		}
	}
	public void Reset()
	{
		// Keys 1 to maxSelectNum are set to null, so after Reset every slot key exists for the
		// ContainsKey checks in Remove and GetData.
		for(int i = 1; i <= maxSelectNum; i++)
		{
			selectData[i] = null;
		}
		SearchEmptyIndex();
		if(cof != null) cof();
	}

	public void Add(CharacterIcon.Data data)
	{
		if(data.select > maxSelectNum)
		{
			return;
		}
		selectData[data.select] = data;
		SearchEmptyIndex();
		if(cof != null) cof();
	}

	public void Remove(int index)
	{
		if(!selectData.ContainsKey(index))
		{
			return;
		}

		selectData[index] = null;
		// EmptyIndex moves straight to the freed slot without a search, so the slot removed last
		// becomes the next target.
		EmptyIndex = index;
		if(cof != null) cof();
	}

	public CharacterIcon.Data GetData(int index)
	{
		if(!selectData.ContainsKey(index))
		{
			return null;
		}
		return selectData[index];
	}

	public int GetIndex(CharacterIcon.Data data)
	{
		foreach(var item in selectData)
		{
			if(data == item.Value)
			{
				return item.Key;
			}
		}
		// 0 means not found, since Reset creates slot keys from 1.
		return 0;
	}

	void SearchEmptyIndex()
	{
		int oldIndex = EmptyIndex;
		EmptyIndex = -1;
		foreach(var item in selectData)
		{
			// The first null slot in enumeration order becomes the empty index.
			if(item.Value != null) continue;
			EmptyIndex = item.Key;
			break;
		}

		if(EmptyIndex == -1)
		{
			// When every slot is filled, EmptyIndex keeps its previous value instead of staying at
			// -1.
			EmptyIndex = oldIndex;
		}
	}

	public List<CharacterIcon.Data> GetSelectedData()
	{
		List<CharacterIcon.Data> dataList = new List<CharacterIcon.Data>();
		foreach(var item in selectData.Values)
		{
			if(item != null)
			{
				dataList.Add(item);
			}
		}
		return dataList;
	}
}
