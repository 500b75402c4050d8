/*
 * Click marker that replays one fixed animation clip on every Show and deactivates itself when the
 * clip ends.
 */
using UnityEngine;

public class ClickMarkButton : ClickMark
{
    public Animation anim;
    static string animName = "TapEffect2";

    public override void Show(bool btn = false)
    {
        this.transform.localScale = Vector3.one;
        gameObject.SetActive(true);
        // Stops the clip before replaying it, so a Show during playback starts it over.
        this.anim.Stop(animName);
        var anim = ActiveAnimation.Play(this.anim, animName, AnimationOrTween.Direction.Forward);
        EventDelegate.Set(anim.onFinished, OnHide);
    }


    public override void OnHide()
    {
        gameObject.SetActive(false);
    }
}
