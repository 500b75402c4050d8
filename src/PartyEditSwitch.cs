/*
 * Two-position switch: each press flips a bool and toggles a position tween. onChange fires from
 * OnFinished once the tween settles, not at the moment of the press.
 */
using UnityEngine;

// パーティ編集でのスイッチ
// トグルの位置を管理しているだけ
// UIToggle使うと無駄にAlphaTweenも動いて見栄え悪いので、専用で作った
public class PartyEditSwitch : MonoBehaviour
{
	public EventDelegate onChange;
	public TweenPosition tween;
	bool toggle;

	public bool value {
		get {
			return toggle;
		}

		set {
			// A press is simulated only when the new value differs, so assigning the current value
			// starts no tween and fires no onChange.
			if(toggle != value) {
				OnPress(true);
			}
		}
	}

	public void OnPress(bool isDown)
	{
		if(isDown) {
			toggle = !toggle;
			tween.Toggle();
		}
	}

	public void OnFinished()
	{
		if(onChange != null) {
			onChange.Execute();
		}
	}
}
