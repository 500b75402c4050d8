// Stand-in for NGUI (Tasharen's UI kit): UIRect, UIWidget, UIPanel, UIRoot, UIWidgetContainer. Sizes, depth, colour, alpha and clipping kept as plain values.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	public abstract Vector3[] localCorners { get; }
	public abstract Vector3[] worldCorners { get; }

	public abstract void SetRect(float x, float y, float width, float height);

	protected Vector3[] ToWorld(Vector3[] local)
	{
		var w = new Vector3[local.Length];
		for (int i = 0; i < local.Length; i++) w[i] = transform.TransformPoint(local[i]);
		return w;
	}
}

/// <summary>Base of NGUI's event-receiving containers (buttons, toggles, grids).</summary>
public abstract class UIWidgetContainer : MonoBehaviour { }

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	/// <summary>
	/// The setter only stores the colour. NGUI's UIWidget also marks the widget changed so that its
	/// panel redraws it. The alpha and depth setters below likewise only store, where NGUI also
	/// re-sorts the draw order on a depth change.
	/// </summary>
	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			// NGUI keeps the widget's corners where they are: the transform moves with the pivot.
			Vector3 before = localCorners[0];
			mPivot = value;
			Vector3 after = localCorners[0];
			transform.localPosition += Vector3.Scale(before - after, transform.localScale);
		}
	}

	/// <summary>Where the pivot sits inside the rectangle: (0,0) bottom-left, (1,1) top-right.</summary>
	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	public int width
	{
		get { return mWidth; }
		set { mWidth = Mathf.Max(value, 2); }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = Mathf.Max(value, 2); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	/// <summary>
	/// The getter always gives null and a set is ignored, whereas NGUI's UIWidget reads the texture
	/// from its material and throws on a set; material here keeps whatever is assigned.
	/// </summary>
	public virtual Texture mainTexture { get { return null; } set { } }
	public Material material { get; set; }

	/// <summary>Corners bottom-left, top-left, top-right, bottom-right in local space.</summary>
	public override Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public override Vector3[] worldCorners { get { return ToWorld(localCorners); } }

	public Vector3 localCenter
	{
		get { Vector3[] c = localCorners; return Vector3.Lerp(c[0], c[2], 0.5f); }
	}

	public Vector3 worldCenter { get { return transform.TransformPoint(localCenter); } }

	/// <summary>
	/// For x 10, width 100 and a Center pivot, fx = 10 + 50 = 60. A centred size is not made even
	/// as in NGUI, so width 101 stays 101 here where NGUI gives 100.
	/// </summary>
	public override void SetRect(float x, float y, float width, float height)
	{
		Vector2 po = pivotOffset;
		float fx = Mathf.Floor(x + 0.5f), fy = Mathf.Floor(y + 0.5f);
		int w = Mathf.FloorToInt(width + 0.5f), h = Mathf.FloorToInt(height + 0.5f);
		fx += po.x * w;
		fy += po.y * h;
		transform.localPosition = new Vector3(fx, fy, transform.localPosition.z);
		this.width = w;
		this.height = h;
	}

	/// <summary>Rounds the position to whole pixels; sprites and textures also take their art's size.</summary>
	public virtual void MakePixelPerfect()
	{
		// Only the position is rounded; NGUI's UIWidget also resets localScale to 1 on each axis,
		// keeping the signs of x and y.
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
	}

	/// <summary>Fits a BoxCollider on this object to the widget's rectangle.</summary>
	public void ResizeCollider()
	{
		NGUITools.UpdateWidgetCollider(gameObject);
	}

}

public class UIPanel : UIRect
{
	public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }

	public static List<UIPanel> list = new List<UIPanel>();

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] int mSortingOrder = 0;
	[SerializeField] Clipping mClipping = Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	public Vector2 clipSoftness = new Vector2(4f, 4f);

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; list.Sort((a, b) => a.mDepth.CompareTo(b.mDepth)); }
	}

	public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }

	public Clipping clipping { get { return mClipping; } set { mClipping = value; } }

	/// <summary>Clip rectangle (centre x, centre y, width, height) before the clip offset.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	/// <summary>Clip rectangle with the clip offset added (what a scroll moves).</summary>
	public Vector4 finalClipRegion
	{
		get
		{
			if (mClipping != Clipping.None)
				return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
			Vector2 size = GetViewSize();
			return new Vector4(mClipOffset.x, mClipOffset.y, size.x, size.y);
		}
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public float width { get { return GetViewSize().x; } }
	public float height { get { return GetViewSize().y; } }

	public override Vector3[] localCorners
	{
		get
		{
			Vector4 r = finalClipRegion;
			float x0 = r.x - r.z * 0.5f, y0 = r.y - r.w * 0.5f, x1 = x0 + r.z, y1 = y0 + r.w;
			return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public override Vector3[] worldCorners { get { return ToWorld(localCorners); } }

	/// <summary>Size seen through the panel: the clip size when clipped, else the root's screen.</summary>
	public Vector2 GetViewSize()
	{
		if (mClipping != Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
		return NGUITools.screenSize;
	}

	public override void SetRect(float x, float y, float width, float height)
	{
		int w = Mathf.FloorToInt(width + 0.5f), h = Mathf.FloorToInt(height + 0.5f);
		mClipRange = new Vector4(Mathf.Floor(x + 0.5f) + w * 0.5f, Mathf.Floor(y + 0.5f) + h * 0.5f, w, h);
		if (mClipping == Clipping.None) mClipping = Clipping.ConstrainButDontClip;
	}

	/// <summary>
	/// Does nothing in this stub; in NGUI it makes the panels rebuild their draw calls at once.
	/// </summary>
	public void Refresh() { }

	protected virtual void OnEnable() { if (!list.Contains(this)) { list.Add(this); list.Sort((a, b) => a.mDepth.CompareTo(b.mDepth)); } }
	protected virtual void OnDisable() { list.Remove(this); }
}

public class UIRoot : MonoBehaviour
{
	public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }

	public static List<UIRoot> list = new List<UIRoot>();

	public Scaling scalingStyle = Scaling.Constrained;
	// The game's screens are laid out on a 640 x 1136 canvas.
	public int manualWidth = 640;
	public int manualHeight = 1136;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;
	public bool fitWidth = false;
	public bool fitHeight = true;

	/// <summary>Virtual height of the screen in UI units.</summary>
	public int activeHeight
	{
		get
		{
			if (scalingStyle == Scaling.Flexible) return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight);
			float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : (float)manualWidth / manualHeight;
			float design = (float)manualWidth / manualHeight;
			if (fitWidth && !fitHeight) return Mathf.RoundToInt(manualWidth / aspect);
			if (fitWidth && fitHeight && aspect < design) return Mathf.RoundToInt(manualWidth / aspect);
			return manualHeight;
		}
	}

	public float pixelSizeAdjustment { get { return GetPixelSizeAdjustment(Screen.height); } }

	public float GetPixelSizeAdjustment(int height)
	{
		height = Mathf.Max(2, height);
		return (float)activeHeight / height;
	}

	protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	protected virtual void OnDisable() { list.Remove(this); }
}
