/*
 * Turns drags on a panel, or on its IconDragObject children, into page and pull-out callbacks, and
 * gives feedback by shifting and squeezing the panel. DragStart records the touch point in
 * panel-local space. Drag measures the offset from that point, scales x by scrollThreshold and y
 * by dragThreshold, and fires onPrev, onNext or onDrag when an axis reaches the limit. Right and
 * Left slide the panel in or out with a 0.1 s TweenPosition. Until OnAnimationFinished runs,
 * isEnable blocks further slides and drag feedback, and the panel is hidden if it slid out.
 */
using System.Collections.Generic;
using UnityEngine;

public class IconDragPanel : MonoBehaviour {
	public delegate void OnTouchEvent(IconDragPanel panel, IconInterface icon);

	[SerializeField]
	float dragThreshold = 110f;
	[SerializeField]
	float scrollThreshold = 110f;
	[SerializeField]
	public List<GameObject> icons = new List<GameObject>();
	[SerializeField]
	public bool scaleAnim;
	[SerializeField]
	public bool positionAnim;
	[Range(0f, 1.5f)]
	public float animRate = 0.05f;

	public OnTouchEvent onDrag = null;
	public OnTouchEvent onPrev = null;
	public OnTouchEvent onNext = null;

	/// <summary>
	/// False while a slide tween runs. Only OnAnimationFinished sets it back to true, so Right,
	/// Left, Drag and DragEnd do nothing in the meantime.
	/// </summary>
	bool isEnable = true;

	/// <summary>
	/// Touch point at press time in this panel's local space; Drag subtracts it to get the drag
	/// offset.
	/// </summary>
	Vector3 dragStartPos = Vector3.zero;

	public UIWidget widget {
		get;
		private set;
	}
	public TweenPosition tween {
		get;
		private set;
	}

	void Awake() {
		widget = gameObject.GetComponent<UIWidget>();
		tween = gameObject.GetComponent<TweenPosition>();
		// Clearing onFinished before adding means that, after Awake, OnAnimationFinished is the
		// only finish callback on the tween.
		if (tween == null) {
			tween = gameObject.AddComponent<TweenPosition>();
		}
		tween.enabled = false;
		tween.onFinished.Clear();
		EventDelegate.Add(tween.onFinished, OnAnimationFinished);
	}

	public void Right(bool forward = true) {
		if(!isEnable) {
			return;
		}

		gameObject.SetActive(true);
		isEnable = false;
		// Forward slides in from one widget width to the left and ends at the origin. Otherwise
		// the panel slides out from where it is to one width to the right, so OnAnimationFinished
		// then hides it.
		if (forward) {
			tween.@from = new Vector3(-widget.width, 0, 0);
			tween.to = Vector3.zero;
		} else {
			tween.@from = transform.localPosition;
			tween.to = new Vector3(widget.width, 0, 0);
		}
		tween.duration = 0.1f;
		tween.ResetToBeginning();
		tween.PlayForward();
	}

	public void Left(bool forward = true) {
		if(!isEnable) {
			return;
		}

		gameObject.SetActive(true);
		isEnable = false;
		if (forward) {
			tween.@from = new Vector3(widget.width, 0, 0);
			tween.to = Vector3.zero;
		} else {
			tween.@from = transform.localPosition;
			tween.to = new Vector3(-widget.width, 0, 0);
		}
		tween.duration = 0.1f;
		tween.ResetToBeginning();
		tween.PlayForward();
	}

	public void OnAnimationFinished() {
		isEnable = true;
		transform.localScale = Vector3.one;
		// Any non-zero end point means the panel slid out, so it is hidden; a slide-in ends at
		// zero and stays visible.
		if (tween.to != Vector3.zero) {
			gameObject.SetActive(false);
		}
	}

	void OnDrag(Vector2 delta) {
		if (gameObject.activeSelf) {
			// Drags on the panel itself pass no icon, so they can page but never trigger onDrag.
			Drag(null);
		}
	}
	
	void OnPress(bool isDown) {
		if (gameObject.activeSelf) {
			if (isDown) {
				DragStart(null);
			} else {
				DragEnd(null);
			}
		}
	}

	public void DragStart(IconDragObject obj) {
		transform.localScale = Vector3.one;
		// Not gated by isEnable, so the start point is recorded even during a slide.
		Vector3 worldPos = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition);
		dragStartPos = transform.InverseTransformPoint(worldPos);
	}

	public void Drag(IconDragObject obj) {
		if (!isEnable) {
			return;
		}

		IconInterface icon = (obj != null) ? obj.GetComponent<IconInterface>() : null;

		Vector3 worldPos = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition);
		worldPos = transform.InverseTransformPoint(worldPos) - dragStartPos;

		// Example: with scrollThreshold 110, a move of 55 units to the right gives wp 0.5, and a
		// move of 220 units clamps to 1 and triggers onPrev.
		float wp = Mathf.Clamp(worldPos.x / scrollThreshold, -1.0f, 1.0f);
		float hp = Mathf.Clamp(worldPos.y / dragThreshold, -1.0f, 1.0f);

		// With animRate 0.05 and wp 0.5, ap is 0.025; on a widget 400 wide, size is 5.
		float ap = Mathf.Lerp(0, animRate, Mathf.Abs(wp));
		float size = (widget.width * ap) / 2f;

		Vector3 targetPos = Vector3.zero;
		if (positionAnim) {
			targetPos.x += (wp > 0 ? size : -size);
		}

		if (scaleAnim) {
			// When both flags are set, the offset is added twice, and the panel is also squeezed
			// horizontally by ap.
			targetPos.x += (wp > 0 ? size : -size);
			transform.localScale = new Vector3(1f - ap, 1f, 1f);
		}

		transform.localPosition = targetPos;

		// Horizontal limits win over vertical. A callback fires again on every later drag event
		// while the offset stays at the limit, unless it starts a slide, which clears isEnable.
		if (wp >= 1f) {
			if(onPrev != null) {
				onPrev(this, icon);	
			}
		} else if (wp <= -1f) {
			if(onNext != null){
				onNext(this, icon);
			}
		} else if (hp >= 1f && icon != null) {
			transform.localPosition = Vector3.zero;
			transform.localScale = Vector3.one;
			if(onDrag != null){
				onDrag(this, icon);
			}
		}
	}

	public void DragEnd(IconDragObject obj) {
		if (!isEnable) {
			return;
		}

		// Releasing snaps the panel back to its rest position and scale.
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
	}
}
