/*
 * Click marker driven by a Spine skeleton. Show resets the skeleton and plays touch1 or touch2
 * once, depending on btn, and the object hides when that track completes.
 */
using Spine;
using UnityEngine;

public class ClickMarkTouch : ClickMark
{
    public override void Show(bool btn=false)
    {
        this.transform.localScale = Vector3.one;
        gameObject.SetActive(true);
        var script = GetComponent<SpineUtility>();
        script.skeletonAnimation.Reset();
        var animname = !btn ? "touch1" : "touch2";
        var track = script.SetAnimation(animname, false);
        track.Complete += this.OnComplete;
    }

    public override void OnHide()
    {
        gameObject.SetActive(false);
    }

    private void OnComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        TrackEntry entry = state.GetCurrent(trackIndex);
        // Unsubscribing here stops the handler from firing again for this track entry.
        entry.Complete -= this.OnComplete;
        OnHide();
    }
}
