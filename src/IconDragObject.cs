/*
 * Forwards press and drag events from a child icon to the IconDragPanel on its direct parent,
 * passing itself so the panel knows which icon moved.
 */
using UnityEngine;

public class IconDragObject : MonoBehaviour {
	IconDragPanel dragPanel;

	void Awake() {
		dragPanel = transform.parent.GetComponent<IconDragPanel>();
	}

	void OnDrag(Vector2 delta) {
		if (dragPanel != null && gameObject.activeSelf) {
			dragPanel.Drag(this);
		}
	}

	void OnPress(bool isDown) {
		if(dragPanel != null && gameObject.activeSelf) {
			if(isDown) {
				dragPanel.DragStart(this);
			} else {
				dragPanel.DragEnd(this);
			}
		}
	}
}
