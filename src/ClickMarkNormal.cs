/*
 * Click marker that plays a fixed clip and deactivates when it finishes. It also steps its
 * particle systems by hand with unscaled time, so they keep moving even when Time.timeScale is
 * zero.
 */
using UnityEngine;

public class ClickMarkNormal : ClickMark
{
    static string animName = "TapEffect";
    public Animation anim;

    public System.Collections.Generic.List<ParticleSystem> particles = new System.Collections.Generic.List<ParticleSystem>();

    public override void Show(bool btn=false)
    {
        this.transform.localScale = Vector3.one;
        gameObject.SetActive(true);
        var anim = ActiveAnimation.Play(this.anim, animName, AnimationOrTween.Direction.Forward);
        EventDelegate.Set(anim.onFinished, OnHide);
        foreach (var particle in particles)
        {
            // Passing restart=true resets each system before stepping one frame, so every Show
            // starts the effect anew.
            particle.Simulate(Time.unscaledDeltaTime, true, true);
        }
    }

    void Update()
    {
        foreach (var particle in particles)
        {
            // Passing restart=false advances the running simulation by one unscaled frame.
            particle.Simulate(Time.unscaledDeltaTime, true, false);
        }
    }

    public override void OnHide()
    {
        gameObject.SetActive(false);
    }
}
