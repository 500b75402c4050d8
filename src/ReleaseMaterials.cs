using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The materials a latent skill's release takes, shown in a row: one LatentSkillItem (icon, owned
/// and needed count) for each.
/// </summary>
public class ReleaseMaterials : MonoBehaviour
{
	[SerializeField] private UIGrid grid;
	[SerializeField] private GameObject itemPrefab;

	private List<LatentSkillItem> items = new List<LatentSkillItem>();

	public List<LatentSkillItem> Items { get { return items; } }

	public void Init(ItemIconAsset itemAsset, List<LatentSkillItem.Material> materials)
	{
		foreach (var item in items) Destroy(item.gameObject);
		items.Clear();
		foreach (var material in materials)
		{
			var item = NGUITools.AddChild(grid.gameObject, itemPrefab).GetComponent<LatentSkillItem>();
			item.Init(itemAsset, material);
			items.Add(item);
		}
		grid.Reposition();
	}
}
