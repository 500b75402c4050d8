/*
 * Tracks a press and drag on an NGUI widget and reports whether the pointer is still inside it.
 * OnPress records the world-space press position and then calls OnDrag. OnDrag samples the current
 * pointer, tests it against the corners cached in Awake, and fires the onDrag delegates. OnEnable
 * and OnDisable reset this state and switch any sibling UIButton and UIButtonScale on or off.
 */
using UnityEngine;
using System.Collections.Generic;

/**
	 * 指定したパーツをドラッグ判定を実装するクラス
	 */
public class DragButton : MonoBehaviour {

	// OnPress()メソッドで判定に使うパーツ
	[HideInInspector]
	public bool pressed;
	[HideInInspector]
	public bool hittest = false;
	/// <summary>
	/// Cached once in Awake, so the hit test keeps using these bounds even if the widget later
	/// moves or resizes. Index 0 and index 2 serve as the opposite min and max corners.
	/// </summary>
	Vector3[] corners;
	#region inspector

	/// <summary>
	/// This event will be called every time the item is dragged.
	/// </summary>
	[SerializeField] public List<EventDelegate> onDrag = new List<EventDelegate>();
	#endregion

	[HideInInspector]
	public Vector2 worldLastTouch = Vector2.zero;
	[HideInInspector]
	public Vector2 worldCurrent = Vector2.zero;
	[HideInInspector]
	public Vector3 worldCenter = Vector3.zero;
	[HideInInspector]
	public Vector3 localCenter = Vector3.zero;

	/**
		 * ローカル座標のドラッグ開始位置、ドラッグ時位置を取得
		 */
	[HideInInspector]
	public Vector2 localLastTouch { get { return transform.InverseTransformPoint(worldLastTouch); } }
	[HideInInspector]
	public Vector2 localCurrent { get { return transform.InverseTransformPoint(worldCurrent); } }

	/**
		 * インスタンスの初期化時にウィジェットの範囲を取得する。
		 */
	void Awake() {
		// UIWidget の 四隅と中心を取得
		UIWidget wg = GetComponent<UIWidget>();
		corners = wg.worldCorners;
		worldCenter = wg.worldCenter;
		localCenter = wg.localCenter;
		Clear();
	}
	
	void Clear() {
		pressed = false;
		hittest = false;
		worldLastTouch = Vector2.zero;
		worldCurrent = Vector2.zero;
	}
	void OnEnable()
	{
		Clear();
		UIButton button = GetComponent<UIButton>();
		if(button != null) {
			button.enabled = true;
			button.isEnabled = true;
		}
		
		UIButtonScale buttonScale = GetComponent<UIButtonScale>();
		if(buttonScale != null) {
			buttonScale.enabled = true;
		}
	}
	
	void OnDisable()
	{
		Clear();
		UIButton button = GetComponent<UIButton>();
		if(button != null) {
			button.isEnabled = false;
			button.enabled = false;
		}
		UIButtonScale buttonScale = GetComponent<UIButtonScale>();
		if(buttonScale != null) {
			buttonScale.enabled = false;
		}
	}
	/**
		 * タッチイベント検知
		 */
	void OnPress(bool isDown) {
		// Guards against events that arrive while this component is disabled, so no state changes
		// or callbacks happen then.
		if(enabled == false) { return; }
		pressed = isDown;

		if( pressed )
		{
			worldLastTouch = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition);
		}

		// A zero delta makes press and release also refresh worldCurrent and hittest and notify
		// listeners. On release, worldLastTouch keeps the position of the original press.
		OnDrag(Vector2.zero);
	}

	/**
		 * ドラッグ検知
		 */
	void OnDrag(Vector2 delta)
	{
		if(enabled == false) { return; }
		worldCurrent = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition);
		// The comparisons are strict, so an edge point misses. With corners (0,0) and (2,1), the
		// point (1,0.5) hits and (2,0.5) misses.
		hittest = (worldCurrent.x > corners[0].x && worldCurrent.x < corners[2].x && worldCurrent.y > corners[0].y && worldCurrent.y < corners[2].y);
		EventDelegate.Execute(onDrag);
	}
}
