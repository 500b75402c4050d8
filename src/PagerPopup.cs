using UnityEngine;

/// <summary>
/// The Pager's page picker: a page number stepped between 1 and the page count, shown on its
/// label; the decide button hands the chosen page to onSelect (the Pager, which then hides it).
/// </summary>
public class PagerPopup : MonoBehaviour
{
	public delegate void OnSelectCallback(int page);

	public OnSelectCallback onSelect;

	[SerializeField] UILabel pageLabel;

	int page = 1;
	int pageMax = 1;

	public int Page { get { return page; } }

	public void Setup(int pageNum, int pageMax)
	{
		this.pageMax = Mathf.Max(1, pageMax);
		this.page = Mathf.Clamp(pageNum, 1, this.pageMax);
		if (pageLabel != null) { pageLabel.text = string.Format("{0}/{1}", page, this.pageMax); }
	}

	public void Show(int pageNum, int pageMax)
	{
		Setup(pageNum, pageMax);
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnTapUp() { Setup(page + 1, pageMax); }

	public void OnTapDown() { Setup(page - 1, pageMax); }

	public void OnTapDecide()
	{
		if (onSelect != null) { onSelect(page); }
	}
}
