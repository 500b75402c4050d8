/*
 * Holds one time and text entry for a variable-height list, with size and pos values that the list
 * sets during layout. Init copies the two strings onto a LogItem component of the given object.
 */
using UnityEngine;

namespace GuildBattle
{
	public class ListItem : IVariableListItem
	{
		public ListItem(string time, string text)
		{
			// Null arguments become empty strings, so the LogItem never receives null.
			this.time = time == null ? string.Empty : time;
			this.text = text == null ? string.Empty : text;
		}

		public string time = string.Empty;
		public string text = string.Empty;

		private int _size = 0;
		public int size
		{
			get
			{
				return this._size;
			}
			set
			{
				this._size = value;
			}
		}
		private float _pos = 0;
		public float pos
		{
			get
			{
				return this._pos;
			}
			set
			{
				this._pos = value;
			}
		}

		public void Init(GameObject go)
		{
			// An object without a LogItem component is left unchanged.
			var logItem = go.GetComponent<LogItem>();
			if (logItem != null)
			{
				logItem.time = this.time;
				logItem.text = this.text;
			}
		}
	}
}
