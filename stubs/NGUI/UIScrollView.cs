// Stand-in for NGUI (Tasharen's UI kit): UIScrollView, UIProgressBar, UISlider, UIScrollBar, UIGrid, UITable, UICenterOnChild, UIWrapContent, SpringPanel. Layout computed from widget sizes; springs reach their target at once.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This stub has no drag, momentum or scroll-wheel handling, unlike NGUI's scroll view. So
/// restrictWithinPanel and disableDragIfFits are never read, and the content moves only through the
/// methods below.
/// </summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public Movement movement = Movement.Horizontal;
	public bool restrictWithinPanel = true;
	public bool disableDragIfFits = false;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;

	UIPanel mPanel;
	bool mIgnoreCallbacks;

	/// <summary>The scroll bars drive the view: a bar's change scrolls to its value.</summary>
	void Start()
	{
		if (horizontalScrollBar != null) EventDelegate.Add(horizontalScrollBar.onChange, OnScrollBar);
		if (verticalScrollBar != null) EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
	}

	public void OnScrollBar()
	{
		if (mIgnoreCallbacks) return;
		mIgnoreCallbacks = true;
		SetDragAmount(horizontalScrollBar != null ? horizontalScrollBar.value : 0f, verticalScrollBar != null ? verticalScrollBar.value : 0f, false);
		mIgnoreCallbacks = false;
	}

	public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

	/// <summary>Bounds of the content in the scroll view's space.</summary>
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	public bool canMoveHorizontally { get { return movement != Movement.Vertical; } }
	public bool canMoveVertically { get { return movement != Movement.Horizontal; } }

	public void DisableSpring() { SpringPanel sp = NGUITools.Existing<SpringPanel>(gameObject); if (sp != null) sp.enabled = false; }

	/// <summary>Puts the content's pivot corner (contentPivot) at the same corner of the clip area.</summary>
	public void ResetPosition()
	{
		Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
		SetDragAmount(pv.x, 1f - pv.y, false);
		SetDragAmount(pv.x, 1f - pv.y, true);
	}

	/// <summary>Scrolls so that (x, y) in 0..1 of the content's spare room is shown: 0 shows the left/top edge.</summary>
	public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		if (panel == null) return;
		DisableSpring();
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		float left = b.min.x + hx, right = b.max.x - hx, bottom = b.min.y + hy, top = b.max.y - hy;
		if (panel.clipping == UIPanel.Clipping.SoftClip) { left -= panel.clipSoftness.x; right += panel.clipSoftness.x; bottom -= panel.clipSoftness.y; top += panel.clipSoftness.y; }
		float ox = Mathf.Lerp(left, right, x), oy = Mathf.Lerp(top, bottom, y);
		if (!updateScrollbars)
		{
			Vector3 pos = transform.localPosition;
			if (canMoveHorizontally) pos.x += clip.x - ox;
			if (canMoveVertically) pos.y += clip.y - oy;
			transform.localPosition = pos;
		}
		if (canMoveHorizontally) clip.x = ox;
		if (canMoveVertically) clip.y = oy;
		Vector4 cr = panel.baseClipRegion;
		panel.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
		if (updateScrollbars) UpdateScrollbars(false);
	}

	/// <summary>Moves the scroll bars to where the content now stands.</summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (panel == null || mIgnoreCallbacks) return;
		mIgnoreCallbacks = true;
		Bounds b = bounds;
		Vector4 clip = panel.finalClipRegion;
		if (horizontalScrollBar != null && b.size.x > clip.z)
		{
			float spare = b.size.x - clip.z;
			horizontalScrollBar.value = Mathf.Clamp01(((clip.x - clip.z * 0.5f) - b.min.x) / spare);
		}
		if (verticalScrollBar != null && b.size.y > clip.w)
		{
			float spare = b.size.y - clip.w;
			verticalScrollBar.value = Mathf.Clamp01((b.max.y - (clip.y + clip.w * 0.5f)) / spare);
		}
		mIgnoreCallbacks = false;
	}

	public void UpdatePosition()
	{
		UpdateScrollbars(true);
	}

	/// <summary>Moves the content by the offset (the clip area follows the other way).</summary>
	public virtual void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		if (panel != null)
		{
			Vector2 co = panel.clipOffset;
			panel.clipOffset = new Vector2(co.x - relative.x, co.y - relative.y);
		}
		UpdateScrollbars(false);
	}

	/// <summary>Pulls the content back inside the clip area; true when it moved.</summary>
	public bool RestrictWithinBounds(bool instant) { return RestrictWithinBounds(instant, true, true); }

	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		if (panel == null) return false;
		Bounds b = bounds;
		Vector4 clip = panel.finalClipRegion;
		Vector3 c = Vector3.zero;
		if (horizontal && canMoveHorizontally) c.x = Constrain(b.min.x, b.max.x, clip.x - clip.z * 0.5f, clip.x + clip.z * 0.5f, contentPivot, true);
		if (vertical && canMoveVertically) c.y = Constrain(b.min.y, b.max.y, clip.y - clip.w * 0.5f, clip.y + clip.w * 0.5f, contentPivot, false);
		if (c.sqrMagnitude < 0.1f) return false;
		// The instant flag is not read here: the content always jumps by MoveRelative. NGUI
		// instead eases it back with SpringPanel when the call is not instant and its drag effect
		// uses a spring.
		MoveRelative(c);
		return true;
	}

	static float Constrain(float min, float max, float cmin, float cmax, UIWidget.Pivot pv, bool horizontal)
	{
		if (max - min < cmax - cmin)
		{
			// Content smaller than the view: keep it at its pivot's side.
			Vector2 po = NGUIMath.GetPivotOffset(pv);
			float p = horizontal ? po.x : po.y;
			return Mathf.Lerp(cmin - min, cmax - max, p);
		}
		if (min > cmin) return cmin - min;
		if (max < cmax) return cmax - max;
		return 0f;
	}
}

public class UIProgressBar : UIWidgetContainer
{
	public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected UIWidget mBG;
	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected float mValue = 1f;
	[SerializeField] protected FillDirection mFill = FillDirection.LeftToRight;

	/// <summary>0..1; a change runs onChange with current set to this.</summary>
	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			ForceUpdate();
			if (current == null && NGUITools.GetActive(this) && EventDelegate.IsValid(onChange))
			{
				current = this;
				try { EventDelegate.Execute(onChange); }
				finally { current = null; }
			}
		}
	}

	public bool isColliderEnabled
	{
		get
		{
			Collider c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
	}

	/// <summary>Shows the value on the foreground: a filled sprite's fill amount, else the foreground's width or height.</summary>
	public virtual void ForceUpdate()
	{
		float v = value;
		if (mFG == null) return;
		var sprite = mFG as UIBasicSprite;
		if (sprite != null && sprite.type == UIBasicSprite.Type.Filled)
		{
			sprite.fillAmount = v;
			return;
		}
		if (mBG == null) return;
		bool horizontal = mFill == FillDirection.LeftToRight || mFill == FillDirection.RightToLeft;
		if (horizontal) mFG.width = Mathf.Max(2, Mathf.RoundToInt(mBG.width * v));
		else mFG.height = Mathf.Max(2, Mathf.RoundToInt(mBG.height * v));
	}
}

/// <summary>
/// Empty in this stub. NGUI's slider also sets its value from presses and drags on its collider,
/// which this one does not.
/// </summary>
public class UISlider : UIProgressBar { }

public class UIScrollBar : UISlider { }

/// <summary>Lays its children out in cells, in rows (or columns) of maxPerLine.</summary>
public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical, CellSnap }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
	public delegate void OnReposition();

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = false;
	public bool keepWithinPanel = false;
	public OnReposition onReposition;
	public Comparison<Transform> onCustomSort;

	protected bool mReposition = false;
	protected bool mInitDone = false;

	/// <summary>Setting it lays the grid out again on the next update.</summary>
	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	public List<Transform> GetChildList()
	{
		var list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || (t != null && t.gameObject.activeSelf)) list.Add(t);
		}
		if (sorting == Sorting.Alphabetic) list.Sort(SortByName);
		else if (sorting == Sorting.Horizontal) list.Sort(SortHorizontal);
		else if (sorting == Sorting.Vertical) list.Sort(SortVertical);
		else if (sorting == Sorting.Custom && onCustomSort != null) list.Sort(onCustomSort);
		return list;
	}

	public static int SortByName(Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); }
	public static int SortHorizontal(Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }
	public static int SortVertical(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }

	protected virtual void Start()
	{
		Reposition();
		enabled = false;
	}

	protected virtual void Update()
	{
		if (mReposition) Reposition();
		enabled = false;
	}

	/// <summary>Places the children cell by cell, then shifts them for the pivot and runs onReposition.</summary>
	public virtual void Reposition()
	{
		mReposition = false;
		mInitDone = true;
		ResetPosition(GetChildList());
		if (keepWithinPanel)
		{
			UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
			if (sv != null) sv.RestrictWithinBounds(true);
		}
		if (onReposition != null) onReposition();
	}

	protected void ResetPosition(List<Transform> list)
	{
		int x = 0, y = 0, maxX = 0, maxY = 0;
		foreach (Transform t in list)
		{
			float depth = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.CellSnap
				? new Vector3(cellWidth > 0 ? Mathf.Round(t.localPosition.x / cellWidth) * cellWidth : t.localPosition.x,
					cellHeight > 0 ? Mathf.Round(t.localPosition.y / cellHeight) * cellHeight : t.localPosition.y, depth)
				: arrangement == Arrangement.Horizontal
					? new Vector3(cellWidth * x, -cellHeight * y, depth)
					: new Vector3(cellWidth * y, -cellHeight * x, depth);
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
		if (pivot == UIWidget.Pivot.TopLeft || list.Count == 0) return;
		Vector2 po = NGUIMath.GetPivotOffset(pivot);
		float fx, fy;
		if (arrangement == Arrangement.Horizontal) { fx = Mathf.Lerp(0f, maxX * cellWidth, po.x); fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y); }
		else { fx = Mathf.Lerp(0f, maxY * cellWidth, po.x); fy = Mathf.Lerp(-maxX * cellHeight, 0f, po.y); }
		foreach (Transform t in list)
		{
			Vector3 p = t.localPosition;
			t.localPosition = new Vector3(p.x - fx, p.y - fy, p.z);
		}
	}
}

/// <summary>Lays its children out by their widgets' sizes, in rows of columns (0: one column).</summary>
public class UITable : UIWidgetContainer
{
	public enum Direction { Down, Up }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
	public delegate void OnReposition();

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public UIWidget.Pivot cellAlignment = UIWidget.Pivot.TopLeft;
	public bool hideInactive = true;
	public bool keepWithinPanel = false;
	public Vector2 padding = Vector2.zero;
	public OnReposition onReposition;
	public Comparison<Transform> onCustomSort;

	protected bool mReposition = false;
	protected bool mInitDone = false;

	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	public List<Transform> GetChildList()
	{
		var list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || (t != null && t.gameObject.activeSelf)) list.Add(t);
		}
		if (sorting == Sorting.Alphabetic) list.Sort(UIGrid.SortByName);
		else if (sorting == Sorting.Horizontal) list.Sort(UIGrid.SortHorizontal);
		else if (sorting == Sorting.Vertical) list.Sort(UIGrid.SortVertical);
		else if (sorting == Sorting.Custom && onCustomSort != null) list.Sort(onCustomSort);
		return list;
	}

	protected virtual void Start()
	{
		Reposition();
		enabled = false;
	}

	protected virtual void LateUpdate()
	{
		if (mReposition) Reposition();
		enabled = false;
	}

	public virtual void Reposition()
	{
		mReposition = false;
		mInitDone = true;
		RepositionVariableSize(GetChildList());
		if (keepWithinPanel)
		{
			UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
			if (sv != null) sv.RestrictWithinBounds(true);
		}
		if (onReposition != null) onReposition();
	}

	/// <summary>Each column as wide and each row as tall as its largest child (plus padding); children stacked from the top.</summary>
	protected void RepositionVariableSize(List<Transform> children)
	{
		int cols = columns > 0 ? columns : 1;
		int rows = (children.Count + cols - 1) / cols;
		var bounds = new Bounds[children.Count];
		var colW = new float[cols];
		var rowH = new float[Mathf.Max(rows, 1)];
		for (int i = 0; i < children.Count; i++)
		{
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(children[i], children[i]);
			bounds[i] = b;
			colW[i % cols] = Mathf.Max(colW[i % cols], b.size.x);
			rowH[i / cols] = Mathf.Max(rowH[i / cols], b.size.y);
		}
		Vector2 ca = NGUIMath.GetPivotOffset(cellAlignment);
		float y = 0f;
		for (int r = 0; r < rows; r++)
		{
			float x = 0f;
			for (int c = 0; c < cols; c++)
			{
				int i = r * cols + c;
				if (i >= children.Count) break;
				Bounds b = bounds[i];
				Transform t = children[i];
				float px = x + padding.x - b.min.x + (colW[c] - b.size.x) * ca.x;
				float py = direction == Direction.Down
					? -(y + padding.y) - b.max.y - (rowH[r] - b.size.y) * (1f - ca.y)
					: (y + padding.y) - b.min.y + (rowH[r] - b.size.y) * ca.y;
				t.localPosition = new Vector3(px, py, t.localPosition.z);
				x += colW[c] + padding.x * 2f;
			}
			y += rowH[r] + padding.y * 2f;
		}
		if (pivot == UIWidget.Pivot.TopLeft || children.Count == 0) return;
		Bounds all = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
		Vector2 po = NGUIMath.GetPivotOffset(pivot);
		float fx = Mathf.Lerp(0f, all.size.x, po.x), fy = Mathf.Lerp(-all.size.y, 0f, po.y);
		foreach (Transform t in children)
		{
			Vector3 p = t.localPosition;
			t.localPosition = new Vector3(p.x - fx, p.y - fy, p.z);
		}
	}
}

/// <summary>Moves a scroll view so that a chosen child sits at the middle of its clip area.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	/// <summary>
	/// Never read in this stub. NGUI's Recenter uses it to move to the next or previous child after
	/// a short drag.
	/// </summary>
	public float nextPageThreshold = 0f;
	public SpringPanel.OnFinished onFinished;
	public OnCenterCallback onCenter;

	UIScrollView mScrollView;
	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void Start() { Recenter(); }
	void OnEnable() { if (mScrollView == null) mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject); }

	/// <summary>Centres on the active child nearest to the middle of the view.</summary>
	public void Recenter()
	{
		if (mScrollView == null) mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (mScrollView == null || mScrollView.panel == null) return;
		if (transform.childCount == 0) return;
		UIPanel panel = mScrollView.panel;
		Vector3[] corners = panel.worldCorners;
		Vector3 center = (corners[2] + corners[0]) * 0.5f;
		float min = float.MaxValue;
		Transform closest = null;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			float d = Vector3.Distance(t.position, center);
			if (d < min) { min = d; closest = t; }
		}
		CenterOn(closest, center);
	}

	public void CenterOn(Transform target)
	{
		if (mScrollView == null) mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (mScrollView != null && mScrollView.panel != null)
		{
			Vector3[] corners = mScrollView.panel.worldCorners;
			CenterOn(target, (corners[2] + corners[0]) * 0.5f);
		}
	}

	void CenterOn(Transform target, Vector3 panelCenter)
	{
		if (target != null && mScrollView != null && mScrollView.panel != null)
		{
			Transform panelTrans = mScrollView.panel.transform;
			mCenteredObject = target.gameObject;
			Vector3 cp = panelTrans.InverseTransformPoint(target.position);
			Vector3 cc = panelTrans.InverseTransformPoint(panelCenter);
			Vector3 localOffset = cp - cc;
			if (!mScrollView.canMoveHorizontally) localOffset.x = 0f;
			if (!mScrollView.canMoveVertically) localOffset.y = 0f;
			localOffset.z = 0f;
			SpringPanel.Begin(mScrollView.panel.gameObject, panelTrans.localPosition - localOffset, springStrength).onFinished = onFinished;
		}
		else mCenteredObject = null;
		if (onCenter != null) onCenter(mCenteredObject);
	}
}

/// <summary>Recycles a few children for a long list: each child gets an index and onInitializeItem fills it.</summary>
public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	public bool cullContent = true;
	public int minIndex = 0;
	public int maxIndex = 0;
	public bool hideInactive = false;
	public OnInitializeItem onInitializeItem;

	protected List<Transform> mChildren = new List<Transform>();
	protected UIScrollView mScroll;
	readonly Dictionary<Transform, int> mShown = new Dictionary<Transform, int>();

	protected bool horizontal
	{
		get
		{
			if (mScroll == null) mScroll = NGUITools.FindInParents<UIScrollView>(gameObject);
			return mScroll == null || mScroll.movement != UIScrollView.Movement.Vertical;
		}
	}

	protected virtual void Start()
	{
		SortBasedOnScrollMovement();
		WrapContent();
	}

	void CollectChildren()
	{
		mChildren.Clear();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeInHierarchy) mChildren.Add(t);
		}
	}

	public virtual void SortBasedOnScrollMovement()
	{
		CollectChildren();
		if (horizontal) mChildren.Sort(UIGrid.SortHorizontal);
		else mChildren.Sort(UIGrid.SortVertical);
		ResetChildPositions();
	}

	public virtual void SortAlphabetically()
	{
		CollectChildren();
		mChildren.Sort(UIGrid.SortByName);
		ResetChildPositions();
	}

	/// <summary>Child i goes to i item sizes along the scroll direction (downward for vertical lists) and is filled.</summary>
	protected virtual void ResetChildPositions()
	{
		bool h = horizontal;
		mShown.Clear();
		for (int i = 0; i < mChildren.Count; i++)
		{
			Transform t = mChildren[i];
			t.localPosition = h ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
			UpdateItem(t, i);
		}
	}

	/// <summary>Fills again the children whose list position changed since they were last filled.</summary>
	public virtual void WrapContent()
	{
		// NGUI's WrapContent also moves children that leave the clip area to the far end of the
		// list as the view scrolls. This stub never moves them; it only fills again those whose
		// position-based index changed.
		for (int i = 0; i < mChildren.Count; i++)
		{
			Transform t = mChildren[i];
			if (t == null) continue;
			int real = RealIndex(t);
			if (!mShown.TryGetValue(t, out int shown) || shown != real) UpdateItem(t, i);
		}
	}

	int RealIndex(Transform item)
	{
		return horizontal ? Mathf.RoundToInt(item.localPosition.x / itemSize) : Mathf.RoundToInt(item.localPosition.y / itemSize);
	}

	protected virtual void UpdateItem(Transform item, int index)
	{
		int real = RealIndex(item);
		mShown[item] = real;
		if (onInitializeItem != null) onInitializeItem(item.gameObject, index, real);
	}
}

/// <summary>Moves a panel (its transform, and its clip offset the other way) to a target; here it gets there at once.</summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public static SpringPanel current;

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	/// <summary>Runs onFinished on the next update, once the caller has set it.</summary>
	protected virtual void Update()
	{
		// NGUI's spring steps toward target by strength every frame and runs onFinished on
		// arrival. Here Begin has already placed the panel, so the first update only disables the
		// component and runs onFinished.
		enabled = false;
		if (onFinished != null)
		{
			current = this;
			try { onFinished(); }
			finally { current = null; }
		}
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		Transform t = go.transform;
		Vector3 before = t.localPosition;
		// Jumps straight to pos, unlike NGUI, which moves the panel there over several frames.
		// Strength is stored but not used.
		t.localPosition = pos;
		UIPanel panel = NGUITools.Existing<UIPanel>(go);
		if (panel != null)
		{
			Vector3 offset = pos - before;
			Vector2 cr = panel.clipOffset;
			panel.clipOffset = new Vector2(cr.x - offset.x, cr.y - offset.y);
		}
		UIScrollView sv = NGUITools.Existing<UIScrollView>(go);
		if (sv != null) sv.UpdateScrollbars(false);
		sp.enabled = true;
		return sp;
	}
}
