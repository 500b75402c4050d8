// Stand-in for NGUI (Tasharen's UI kit): NGUITools, NGUIMath, Localization, UICamera. Children made and destroyed under parents, keys looked up, touch state kept.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	/// <summary>The UI canvas size: the first UIRoot's (width from the screen's aspect), else the screen's.</summary>
	public static Vector2 screenSize
	{
		get
		{
			UIRoot root = UIRoot.list.Count > 0 ? UIRoot.list[0] : null;
			if (root == null) return new Vector2(Screen.width, Screen.height);
			float h = root.activeHeight;
			float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : (float)root.manualWidth / root.manualHeight;
			return new Vector2(Mathf.Round(h * aspect), h);
		}
	}

	/// <summary>A new empty child of the parent, reset to its origin, on the parent's layer.</summary>
	public static GameObject AddChild(this GameObject parent)
	{
		var go = new GameObject();
		if (parent != null) Attach(parent, go);
		return go;
	}

	/// <summary>A copy of the prefab, named as it, put under the parent at its origin.</summary>
	public static GameObject AddChild(this GameObject parent, GameObject prefab)
	{
		if (prefab == null) return null;
		var go = UnityEngine.Object.Instantiate(prefab);
		go.name = prefab.name;
		if (parent != null) Attach(parent, go);
		return go;
	}

	public static T AddChild<T>(this GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	static void Attach(GameObject parent, GameObject go)
	{
		Transform t = go.transform;
		t.SetParent(parent.transform, false);
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	public static T AddWidget<T>(this GameObject go) where T : UIWidget
	{
		int depth = CalculateNextDepth(go);
		T w = AddChild<T>(go);
		w.width = 100;
		w.height = 100;
		w.depth = depth;
		return w;
	}

	public static UISprite AddSprite(this GameObject go, UIAtlas atlas, string spriteName)
	{
		UISprite sprite = AddWidget<UISprite>(go);
		sprite.name = "Sprite";
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	/// <summary>One above the deepest widget under the object.</summary>
	public static int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) depth = Mathf.Max(depth, w.depth);
		return depth + 1;
	}

	/// <summary>The component if the object has one; unlike GetComponent it never adds one to a prefab stand-in.</summary>
	internal static T Existing<T>(GameObject go) where T : Component
	{
		T[] all = go.GetComponents<T>();
		return all.Length > 0 ? all[0] : null;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return go != null ? go.GetComponentInParent<T>() : null;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }

	/// <summary>Sets the layer of the object and of everything under it.</summary>
	public static void SetChildLayer(Transform t, int layer)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			child.gameObject.layer = layer;
			SetChildLayer(child, layer);
		}
	}

	/// <summary>Takes the children off at once (so a grid no longer counts them) and destroys them.</summary>
	public static void DestroyChildren(this Transform t)
	{
		while (t.childCount != 0)
		{
			Transform child = t.GetChild(0);
			child.SetParent(null);
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}

	/// <summary>Fits the object's BoxCollider to its widget's rectangle.</summary>
	public static void UpdateWidgetCollider(GameObject go)
	{
		if (go == null) return;
		BoxCollider box = go.GetComponent<BoxCollider>();
		UIWidget w = Existing<UIWidget>(go);
		if (box == null || w == null) return;
		Vector3[] c = w.localCorners;
		box.center = Vector3.Lerp(c[0], c[2], 0.5f);
		box.size = new Vector3(c[2].x - c[0].x, c[2].y - c[0].y, 0f);
	}
}

public static class NGUIMath
{
	/// <summary>Where a pivot sits inside a rectangle: (0,0) bottom-left, (1,1) top-right.</summary>
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		var v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		return v;
	}

	/// <summary>Bounds of the active widgets under content (itself included), in relativeTo's space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		bool any = false;
		var b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			foreach (Vector3 wc in w.worldCorners)
			{
				Vector3 p = relativeTo.InverseTransformPoint(wc);
				if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
				else b.Encapsulate(p);
			}
		}
		return b;
	}
}

/// <summary>Localized strings by key for the current language. A key that is not loaded comes back as itself.</summary>
public static class Localization
{
	static readonly Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();
	static string mLanguage = "Japanese";

	public static string language
	{
		get { return mLanguage; }
		set { mLanguage = value ?? ""; }
	}

	/// <summary>Loads (replaces) the strings of one language.</summary>
	public static void Set(string languageName, Dictionary<string, string> dictionary)
	{
		languages[languageName] = new Dictionary<string, string>(dictionary);
	}

	public static bool Exists(string key)
	{
		return key != null && languages.TryGetValue(mLanguage, out var d) && d.ContainsKey(key);
	}

	public static string Get(string key)
	{
		if (string.IsNullOrEmpty(key)) return null;
		return languages.TryGetValue(mLanguage, out var d) && d.TryGetValue(key, out var val) ? val : key;
	}

	/// <summary>string.Format of the key's text. For a key that is not loaded the key is shown with the values after it,
	/// so what the screen shows still carries them.</summary>
	public static string Format(string key, params object[] parameters)
	{
		if (Exists(key)) return string.Format(Get(key), parameters);
		if (parameters == null || parameters.Length == 0) return key;
		var parts = new string[parameters.Length];
		for (int i = 0; i < parameters.Length; i++) parts[i] = Convert.ToString(parameters[i]);
		return key + " " + string.Join(" ", parts);
	}
}

/// <summary>NGUI's event camera. Input comes from the Player (typed commands), which sets the touch state reported here.</summary>
public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
	}

	public static List<UICamera> list = new List<UICamera>();
	public static Vector2 lastEventPosition;
	public static Vector2 lastTouchPosition;
	public static MouseOrTouch currentTouch;
	public static GameObject fallThrough;
	public static GameObject hoveredObject;
	static Camera mCurrentCamera;

	/// <summary>The camera that saw the current event; the first UI camera's (or the main camera) outside events.</summary>
	public static Camera currentCamera
	{
		get
		{
			if (mCurrentCamera != null) return mCurrentCamera;
			foreach (UICamera c in list) if (c != null && c.GetComponent<Camera>() != null) return c.GetComponent<Camera>();
			Camera cam = Camera.main;
			if (cam != null) return cam;
			// Scenes are built without their UI camera: make the one NGUI's root would hold, kept across loads.
			var go = new GameObject("UICamera");
			go.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(go);
			cam = go.AddComponent<Camera>();
			go.AddComponent<UICamera>();
			return cam;
		}
		set { mCurrentCamera = value; }
	}

	protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	protected virtual void OnDisable() { list.Remove(this); }
}
