using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists pages by label (one row each); choosing one closes the popup with that label, closing
/// it without a choice gives null.
/// </summary>
public class CommonPagerPopup : UIPopup
{
	[SerializeField] private UIGrid grid;
	[SerializeField] private GameObject itemPrefab;

	private List<string> labels = new List<string>();

	public void Show(List<string> labels, Callback callback)
	{
		this.labels = new List<string>(labels);
		NGUITools.DestroyChildren(grid.transform);
		for (int i = 0; i < this.labels.Count; i++)
		{
			var row = NGUITools.AddChild(grid.gameObject, itemPrefab);
			row.name = i.ToString();
			row.GetComponentInChildren<UILabel>(true).text = this.labels[i];
		}
		grid.Reposition();
		base.Show(callback);
	}

	/// <summary>A row's button: its name is the page's index.</summary>
	public void OnClickItem(GameObject row)
	{
		int index;
		if (int.TryParse(row.name, out index) && index >= 0 && index < labels.Count) Close(labels[index]);
	}

	/// <summary>Chooses the page by its label (a label not listed is ignored).</summary>
	public void Select(string label)
	{
		if (labels.Contains(label)) Close(label);
	}

	public void OnClickClose()
	{
		Close(null);
	}
}
