using System;
using UnityEngine;

/// <summary>
/// Icon drag panel container.
/// </summary>
public class IconDragPanelContainer : MonoBehaviour
{
	/// <summary>
	/// on init callback.
	/// </summary>
	public OnInitEvent onInit;
	public delegate void OnInitEvent (int index, IconInterface icon);

	/// on drag panel callback.
	public OnPanelEvent onDrag;
	public delegate void OnPanelEvent (IconInterface icon);
	
	/// <summary>
	/// on page callback.
	/// </summary>
	public OnPageEvent onPage;
	public delegate void OnPageEvent ();

	/// <summary>
	/// Current Page.
	/// </summary>
	public int currentPage { get; private set; }
	/// <summary>
	/// Maximum Pages.
	/// </summary>
	public int maxPage { get; private set; }

	/// <summary>
	/// Animation per.
	/// </summary>
	[Range(0.0f, 1.5f)]
	public float animRate = 0.05f;
	/// <summary>
	/// if scaling to 0 of not in screen.
	/// </summary>
	[SerializeField]
	bool scaleAnim = false;
	/// <summary>
	/// if moving to off screen.
	/// </summary>
	[SerializeField]
	bool positionAnim = false;

	/// current drag panel.
	IconDragPanel currentPanel = null;
	
	/// next drag panel.
	IconDragPanel nextPanel = null;

	/// display icons number.
	int iconCount = 0;
	
	/// dataset count.
	int dataCount = 0;
	
	/// drag panel.
	IconDragPanel panel1 = null;
	/// drag panel.
	IconDragPanel panel2 = null;

	/// <summary>
	/// container initialize.
	/// </summary>
	/// <param name="prefab">Icon Prefab.</param>
	public void Setup (GameObject prefab)
	{
		// add drag panel container.
		if (panel1 == null) {
			// The prefab must carry an IconDragPanel; its animation settings are copied once here,
			// so later changes to this container's fields do not reach an existing panel.
			panel1 = NGUITools.AddChild (this.gameObject, prefab).GetComponent<IconDragPanel> ();
			panel1.scaleAnim = this.scaleAnim;
			panel1.positionAnim = this.positionAnim;
			panel1.animRate = this.animRate;
		}
		if (panel2 == null) {
			panel2 = NGUITools.AddChild (this.gameObject, prefab).GetComponent<IconDragPanel> ();
			panel2.scaleAnim = this.scaleAnim;
			panel2.positionAnim = this.positionAnim;
			panel2.animRate = this.animRate;
		}
	}

	/// <summary>
	/// container clear.
	/// </summary>
	public void Clear ()
	{
		// delete drag panel container.
		if (panel1 != null) {
			// DestroyImmediate removes the panels at once, so Setup called straight after can
			// build fresh ones without old icons lingering for a frame.
			GameObject.DestroyImmediate (panel1.gameObject);
			panel1 = null;
		}
		if (panel2 != null) {
			GameObject.DestroyImmediate (panel2.gameObject);
			panel2 = null;
		}
	}
	
	/// <summary>
	/// container initialize.
	/// </summary>
	/// <param name="count">dataset count</param>
	public void Init (int count)
	{
		// Init does nothing until Setup has built both panels.
		if (panel1 == null || panel2 == null) {
			return;
		}

		// current settings.
		currentPanel = panel1;
		nextPanel = panel2;
		// Both panels start hidden; UpdatePanel shows only the one holding the current page.
		currentPanel.gameObject.SetActive (false);
		nextPanel.gameObject.SetActive (false);
		currentPanel.onDrag = OnDragPanel;
		currentPanel.onPrev = OnPrevPanel;
		currentPanel.onNext = OnNextPanel;
		nextPanel.onDrag = OnDragPanel;
		nextPanel.onPrev = OnPrevPanel;
		nextPanel.onNext = OnNextPanel;

		// display icons number.
		iconCount = currentPanel.icons.Count;
		// dataset count setup.
		dataCount = count;
		
		// maximum pages.
		maxPage = dataCount / iconCount + ((dataCount % iconCount > 0) ? 1 : 0);
		// An empty dataset still gets one page, so Next and SetPage have a valid range and the
		// single page shows all icons hidden.
		if (maxPage == 0) {
			maxPage = 1;
		}

		// current page.
		currentPage = 0;
		currentPanel.transform.localPosition = Vector3.zero;
		UpdatePanel (currentPanel);
		
		// on page callback.
		if (onPage != null) {
			onPage ();
		}
	}

	/// <summary>
	/// get Icon.
	/// </summary>
	/// <returns>The icon.</returns>
	/// <param name="index">index</param>
	public IconInterface GetIcon (int index)
	{
		// Icons are read from the panel now on screen; index is the slot on the page, not the
		// dataset index.
		if (index >= 0 && index < currentPanel.icons.Count) {
			return currentPanel.icons [index].GetComponent<IconInterface> ();
		}
		return null;
	}
	
	/// <summary>
	/// all icon redraw.
	/// </summary>
	public void Redraw ()
	{
		foreach (GameObject item in currentPanel.icons) {
			IconInterface icon = item.GetComponent<IconInterface> ();
			if (icon != null) {
				icon.Redraw ();
			}
		}
	}

	/// <summary>
	/// on drag panel.
	/// </summary>
	/// <param name="panel">drag target panel</param>
	/// <param name="icon">icon.</param>
	void OnDragPanel (IconDragPanel panel, IconInterface icon)
	{
		// Both panels share these handlers; events from the panel sliding out are ignored.
		if (panel != currentPanel) {
			return;
		}
		
		if (onDrag != null) {
			onDrag (icon);
		}
	}

	/// <summary>
	/// on touch left area.
	/// </summary>
	/// <param name="panel">drag target panel</param>
	/// <param name="icon">icon.</param>
	void OnPrevPanel (IconDragPanel panel, IconInterface icon)
	{
		if (panel != currentPanel) {
			return;
		}

		// All page left touches left scroll.
		Prev ();
	}
	
	/// <summary>
	/// on touch right area.
	/// </summary>
	/// <param name="panel">drag target panel</param>
	/// <param name="icon">icon.</param>
	void OnNextPanel (IconDragPanel panel, IconInterface icon)
	{
		if (panel != currentPanel) {
			return;
		}
		
		// All page right touches right scroll.
		Next ();
	}

	/// <summary>
	/// set Page.
	/// </summary>
	/// <param name="page">Page Number(1 start)</param>
	public void SetPage (int page)
	{
		// Callers pass a 1-based page; it is made 0-based here to match currentPage.
		page--;

		// at least once.
		if (page < 0 || page >= maxPage || currentPage == page) {
			return;
		}

		// current page change setup.
		int oldCurrentPage = currentPage;
		currentPage = page;
		
		// Page update.
		UpdatePanel (nextPanel);
		
		// scroll start.
		if (page > oldCurrentPage) {
			currentPanel.Left (false);
			nextPanel.Left (true);
		} else {
			currentPanel.Right (false);
			nextPanel.Right (true);
		}
		
		// Change drag panel.
		IconDragPanel tmp = nextPanel;
		nextPanel = currentPanel;
		currentPanel = tmp;
		
		// on page callback.
		if (onPage != null) {
			onPage ();
		}
	}
	
	/// <summary>
	/// previous page.
	/// </summary>
	public void Prev ()
	{
		// not if first page.
		if (currentPage <= 0) {
			return;
		}
		
		// current page -.
		currentPage--;

		// Page update.
		UpdatePanel (nextPanel);
		
		// scroll start.
		currentPanel.Right (false);
		nextPanel.Right (true);
		
		// Change drag panel.
		IconDragPanel tmp = nextPanel;
		nextPanel = currentPanel;
		currentPanel = tmp;
		
		// on page callback.
		if (onPage != null) {
			onPage ();
		}
	}

	/// <summary>
	/// next page.
	/// </summary>
	public void Next ()
	{
		// not if last page.
		if (currentPage >= maxPage - 1) {
			return;
		}
		
		// current page +.
		currentPage++;
		
		UpdatePanel (nextPanel);
		
		// scroll start.
		currentPanel.Left (false);
		nextPanel.Left (true);

		// Change drag panel.
		IconDragPanel tmp = nextPanel;
		nextPanel = currentPanel;
		currentPanel = tmp;

		// on page callback.
		if (onPage != null) {
			onPage ();
		}
	}
	
	/// <summary>
	/// update panel.
	/// </summary>
	/// <param name="panel">target panel.</param>
	void UpdatePanel (IconDragPanel panel)
	{
		// icon.
		panel. gameObject.SetActive (true);
		for (int i = 0; i < iconCount; ++i) {
			IconInterface icon = panel.icons [i].GetComponent<IconInterface> ();
			
			// Dataset index of this slot: page 2 with 10 icons makes slot 3 item 23.
			int num = currentPage * iconCount + i;
			// Slots past the data end are hidden and get no onInit call, so a partial last page
			// shows only its real items.
			if (num < dataCount) {
				icon.gameObject.SetActive (true);
				// Scale is reset because a scale animation may have left the icon shrunk.
				icon.transform.localScale = Vector3.one;
				
				// on init callback.
				if (onInit != null) {
					onInit (num, icon);
				}
			} else {
				icon.gameObject.SetActive (false);
			}
		}
	}
}
