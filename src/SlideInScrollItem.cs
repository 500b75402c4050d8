/*
 * Slides an item in from x 640 to x 0 after a given delay using the required TweenPosition;
 * finishSlide disables that tween again.
 */
using UnityEngine;

[RequireComponent(typeof(TweenPosition))]
public class SlideInScrollItem : MonoBehaviour
{
    [SerializeField]
    TweenPosition slideinTweenPos;

    public UISprite  graphicRoot;


    public void slideIn(float startdelay)
    {
        slideinTweenPos.enabled = true;
        slideinTweenPos.delay = startdelay;
        // Only x changes: y is read at call time so the item keeps its table row, and z becomes 0.
        slideinTweenPos.from = new Vector3(640, this.gameObject.transform.localPosition.y);
        slideinTweenPos.to = new Vector3(0, this.gameObject.transform.localPosition.y);

        slideinTweenPos.ResetToBeginning();
        slideinTweenPos.PlayForward();
    }

    public void finishSlide()
    {
        slideinTweenPos.enabled = false;
    }
}
