/*
 * Click marker that plays a legacy Animation clip, picked by the btn flag, and deactivates itself
 * when that clip finishes.
 */
using UnityEngine;

public class ClickMarkAnim : ClickMark
{
    public Animation anim;

    public override void Show(bool btn = false)
    {
        this.transform.localScale = Vector3.one;
        gameObject.SetActive(true);
        var anim = ActiveAnimation.Play(this.anim, !btn ? "touch1" : "touch2", AnimationOrTween.Direction.Forward);
        EventDelegate.Set(anim.onFinished, OnHide);
    }


    public override void OnHide()
    {
        gameObject.SetActive(false);
    }
}
