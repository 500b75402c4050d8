using UnityEngine;

/// <summary>
/// A scrolled list of character icons, five a row: the data are added one by one, then Setup
/// makes up to numCacheItem rows (CharacterIconContainer) that the scroll content fills with the
/// row of their place; a tap or long press of an icon calls onSelect / onSelectLong.
/// </summary>
public class UIScrollCharacterIcon : MonoBehaviour
{
	public UIScrollView scrollView;
	public UIScrollContent scrollContent;
	[SerializeField] private GameObject linePrefab;
	[SerializeField] private GameObject iconPrefab;

	public CharacterIconContainer.OnSelectCallback onSelect;
	public CharacterIconContainer.OnSelectCallback onSelectLong;

	private CharacterIconContainer.DataSet dataSet = new CharacterIconContainer.DataSet();
	private CharacterIconAsset iconAsset;
	private int firstLine;

	public int numLine { get { return dataSet.numLine; } }

	public void ClearAll()
	{
		dataSet.Clear();
		scrollContent.ClearAll();
	}

	public void AddIconData(CharacterIcon.Data data)
	{
		dataSet.Add(data);
	}

	/// <summary>Makes the rows (numCacheItem at most) and fills them from line firstLine on.</summary>
	public void Setup(int numCacheItem, CharacterIconAsset asset, int firstLine)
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
			var container = line.GetComponent<CharacterIconContainer>();
			// A row made here from a bare prefab gets its five icons.
			for (int k = container.icons.Count; k < 5 && iconPrefab != null; k++)
			{
				container.icons.Add(NGUITools.AddChild(line, iconPrefab).GetComponent<CharacterIcon>());
			}
			container.onSelect = OnSelect;
			container.onSelectLong = OnSelectLong;
		}
		scrollContent.SortBasedOnScrollMovement();
	}

	public void ResetPosition()
	{
		scrollView.ResetPosition();
	}

	private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
	{
		var lineData = dataSet.Get(firstLine - realIndex);
		go.SetActive(lineData != null);
		if (lineData != null) go.GetComponent<CharacterIconContainer>().SetLineData(lineData, iconAsset);
	}

	private void OnSelect(CharacterIcon icon)
	{
		if (onSelect != null) onSelect(icon);
	}

	private void OnSelectLong(CharacterIcon icon)
	{
		if (onSelectLong != null) onSelectLong(icon);
	}
}
