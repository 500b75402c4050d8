using UnityEngine;

/// <summary>
/// A scrolled list of accessory icons, five a row: the data are added one by one, then Setup
/// makes up to numCacheItem rows (AccessoryIconContainer) that the scroll content fills with the
/// row of their place; a tap or long press of an icon calls onSelect / onSelectLong.
/// </summary>
public class UIScrollAccessoryIcon : MonoBehaviour
{
	public UIScrollView scrollView;
	public UIScrollContent scrollContent;
	[SerializeField] private GameObject linePrefab;
	[SerializeField] private GameObject iconPrefab;

	public AccessoryIconContainer.OnSelectCallback onSelect;
	public AccessoryIconContainer.OnSelectCallback onSelectLong;

	private AccessoryIconContainer.DataSet dataSet = new AccessoryIconContainer.DataSet();
	private AccessoryIconAsset iconAsset;
	private int firstLine;

	public int numLine { get { return dataSet.numLine; } }

	public void ClearAll()
	{
		dataSet.Clear();
		scrollContent.ClearAll();
	}

	public void AddIconData(AccessoryIcon.Data data)
	{
		dataSet.Add(data);
	}

	/// <summary>Makes the rows (numCacheItem at most) and fills them from line firstLine on.</summary>
	public void Setup(int numCacheItem, AccessoryIconAsset asset, int firstLine)
	{
		iconAsset = asset;
		this.firstLine = Mathf.Max(0, firstLine);
		scrollContent.ClearAll();
		scrollContent.minIndex = -Mathf.Max(0, dataSet.numLine - 1);
		scrollContent.maxIndex = 0;
		scrollContent.onInitializeItem = OnInitializeItem;
		int rows = Mathf.Min(numCacheItem, dataSet.numLine - this.firstLine);
		for (int i = 0; i < rows; i++)
		{
			var line = NGUITools.AddChild(scrollContent.gameObject, linePrefab);
			line.name = string.Format("line{0:00}", i);
			var container = line.GetComponent<AccessoryIconContainer>();
			// A row made here from a bare prefab gets its five icons.
			for (int k = container.icons.Count; k < 5 && iconPrefab != null; k++)
			{
				container.icons.Add(NGUITools.AddChild(line, iconPrefab).GetComponent<AccessoryIcon>());
			}
			container.onSelect = OnSelect;
			container.onSelectLong = OnSelectLong;
		}
		scrollContent.SortBasedOnScrollMovement();
	}

	/// <summary>Sets every row's icons' long-press time and info display time.</summary>
	public void SetupButtons(float expireTime, float infoDuration)
	{
		foreach (var container in scrollContent.GetComponentsInChildren<AccessoryIconContainer>(true))
		{
			container.SetButtonParam(expireTime, infoDuration);
		}
	}

	public void ResetPosition()
	{
		scrollView.ResetPosition();
	}

	private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
	{
		var lineData = dataSet.Get(firstLine - realIndex);
		go.SetActive(lineData != null);
		if (lineData != null) go.GetComponent<AccessoryIconContainer>().SetLineData(lineData, iconAsset);
	}

	private void OnSelect(AccessoryIcon icon)
	{
		if (onSelect != null) onSelect(icon);
	}

	private void OnSelectLong(AccessoryIcon icon)
	{
		if (onSelectLong != null) onSelectLong(icon);
	}
}
