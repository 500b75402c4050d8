using UnityEngine;

/// <summary>
/// The map's drag surface: NGUI's drag events on it are handed up to the map (OnDrag, then OnDragEnd
/// on release) with this object, which holds the last move (delta), the whole move since the press
/// (endDelta, which the map flings by) and the number of touches.
/// </summary>
public class QuestDragArea : MonoBehaviour
{
	public Vector2 delta;
	public Vector2 endDelta;
	public int touchCount;

	void OnDrag(Vector2 move)
	{
		delta = move;
		endDelta += move;
		touchCount = Mathf.Max(1, Input.touchCount);
		if (transform.parent != null) transform.parent.SendMessageUpwards("OnDrag", this);
	}

	void OnPress(bool pressed)
	{
		if (pressed)
		{
			delta = endDelta = Vector2.zero;
			return;
		}
		touchCount = Input.touchCount;
		if (transform.parent != null) transform.parent.SendMessageUpwards("OnDragEnd", this);
	}
}
