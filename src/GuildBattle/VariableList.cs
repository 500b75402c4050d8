using System.Collections.Generic;
using UnityEngine;

namespace GuildBattle
{
	/// <summary>A row of a VariableList: its height and vertical centre, set by the caller; Init fills a row object.</summary>
	public interface IVariableListItem
	{
		int size { get; set; }
		float pos { get; set; }
		void Init(GameObject go);
	}

	/// <summary>
	/// A list of rows of different heights: Init makes at most `count` row objects from the prefab under this
	/// object, places each at its item's pos and fills it; Reset hands every row object to onReset and hides it.
	/// </summary>
	public class VariableList : MonoBehaviour
	{
		public delegate void OnReset(GameObject go);
		public OnReset onReset;

		List<GameObject> rows = new List<GameObject>();
		GameObject rowPrefab;

		public void Init(List<IVariableListItem> items, GameObject prefab, int count)
		{
			if (rowPrefab != prefab)
			{
				foreach (var go in rows) Destroy(go);
				rows.Clear();
				rowPrefab = prefab;
			}
			int n = Mathf.Min(items.Count, count);
			for (int i = 0; i < n; i++)
			{
				if (i >= rows.Count) rows.Add(NGUITools.AddChild(gameObject, prefab));
				GameObject row = rows[i];
				row.SetActive(true);
				row.transform.localPosition = new Vector3(0, items[i].pos, 0);
				items[i].Init(row);
			}
			for (int i = n; i < rows.Count; i++) rows[i].SetActive(false);
		}

		public void Reset()
		{
			foreach (var go in rows)
			{
				if (onReset != null) onReset(go);
				go.SetActive(false);
			}
		}
	}
}
