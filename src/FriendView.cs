/*
 * Base tab view whose Show and Hide toggle its object. OnValueChange follows a toggle, so
 * switching the toggle on shows the view and switching it off hides it.
 */
using UnityEngine;

public class FriendView : MonoBehaviour {

	public Friend parent;

	public virtual void Show(){
		NGUITools.SetActive (gameObject, true);
	}

	public virtual void Hide(){
		NGUITools.SetActive (gameObject, false);
	}

	public void OnClick(){
		Show ();
	}

	public void OnValueChange(UIToggle toggle){
		if (toggle.value) {
			Show ();
		} else {
			Hide ();
		}
	}
}
