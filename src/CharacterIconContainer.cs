/*
 * Lays out character icons in fixed rows and fills a row of icon slots from them. DataSet takes a
 * flat sequence of icon data and splits it into LineData rows of five. SetLineData then binds one
 * row to the container's icon slots, showing a slot only when the row has an item at that slot's
 * index. Clicks and long clicks on any icon are passed on to the container's onSelect and
 * onSelectLong delegates.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class CharacterIconContainer : MonoBehaviour
{
	public delegate void OnSelectCallback(CharacterIcon icon);
	public OnSelectCallback onSelect;
	public OnSelectCallback onSelectLong;

	public List<CharacterIcon> icons = new List<CharacterIcon>();

	private int sortDispParamFontSize = 16;

	public class LineData
	{
		public List<CharacterIcon.Data> line = new List<CharacterIcon.Data>();
		public bool isEnableAwakeMark = true;
		
		public bool Add(CharacterIcon.Data data)
		{
			this.line.Add(data);
			// Reports true once the row holds five items, which tells DataSet to start a new row
			// on the next add.
			return 5 <= this.line.Count;
		}
		
		public CharacterIcon.Data Get(int idx)
		{
			// An index past the end gives null, so trailing slots can be hidden.
			if (idx < this.line.Count)
			{
				return this.line[idx];
			}
			return null;
		}
		
		public void Clear()
		{
			this.line.Clear();
			return;
		}
		}
	
	public class DataSet
	{
		public List<LineData> lines = new List<LineData>();
		private LineData current = null;
		public bool isEnableAwakeMark = true;

		public int numLine
		{
			get { return this.lines.Count; }
		}
		
		public void Add(CharacterIcon.Data data)
		{
			// A new row is opened only when needed, so adding 7 items gives two rows of 5 and 2.
			// Each row copies the set's flag at the moment the row is made.
			if (this.current == null)
			{
				LineData line = new LineData() {
					isEnableAwakeMark = isEnableAwakeMark
				};
				this.lines.Add(line);
				this.current = line;
			}
			if (this.current.Add(data) == true)
			{
				this.current = null;
			}
			return;
		}

		public LineData Get(int idx)
		{
			return this.lines[idx];
		}
		
		public void Clear()
		{
			foreach (LineData e in this.lines)
			{
				e.Clear();
			}
			this.lines.Clear();
			this.current = null;
			return;
		}
	}
	
	public void SetLineData(LineData lineData, CharacterIconAsset iconAsset)
	{
		for (int i = 0; i < this.icons.Count; i++)
		{
			CharacterIcon icon = this.icons[i];
			icon.onClickCallback = this.OnClickIcon;
			icon.onClickLongCallback = this.OnLongClickIcon;
			// Callbacks are bound again on every call. A slot whose index has no item is
			// deactivated, and every slot is deactivated when lineData is null.
			icon.gameObject.SetActive(this.SetIconData(icon, lineData, i, iconAsset));
		}
		return;
	}
	
	public void OnClickIcon(CharacterIcon icon)
	{
		if (this.onSelect != null)
		{
			this.onSelect(icon);
		}
		return;
	}
	
	public void OnLongClickIcon(CharacterIcon icon)
	{
		if (this.onSelectLong != null)
		{
			this.onSelectLong(icon);
		}
		return;
	}
	
	private bool SetIconData(CharacterIcon icon, LineData lineData, int idx, CharacterIconAsset iconAsset)
	{
		if (lineData != null)
		{
			CharacterIcon.Data data = lineData.Get(idx);
			if (data != null)
			{
				icon.Init(data, iconAsset);
				icon.enableAwakeMark = lineData.isEnableAwakeMark;

				if (data.sortDispParam != null && data.sortDispParam.Length > 0)
				{
					icon.SetSecondName(data.sortDispParam);
				}
				
				return true;
			}
		}
		return false;
	}
	
	public CharacterIcon GetIcon(int index)
	{
		CharacterIcon icon = null;
		
		if (0 <= index && index < this.icons.Count)
		{
			icon = this.icons[index];
		}
		
		return icon;
	}

	public void Redraw()
	{
		foreach (var e in this.icons)
		{
			e.Redraw();
		}
	}

	public void SetButtonParam(float expireTime = 0.5f, float infoDuration = 0)
	{
		foreach (var icon in this.icons)
		{
			icon.expireTime = expireTime;
			icon.infoDuration = infoDuration;
		}
	}
}
