/*
 * Shows or hides the object, and restarts its tween from the beginning each time it is shown.
 */
using UnityEngine;


public class ArrowButton : MonoBehaviour
{
    public UITweener tween;

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
        if (active)
        {
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }
}
