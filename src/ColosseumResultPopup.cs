/*
 * Fades a popup in on Show and out on click. OnFinished reads the tween's target alpha to tell
 * which fade ended: after the fade-in it allows clicks, and after the fade-out it hides the object
 * and runs the onFinished delegates.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColosseumResultPopup : MonoBehaviour
{
  public TweenAlpha alpha;
  protected bool isShow = false;
  public List<EventDelegate> onFinished = new List<EventDelegate>();

  public virtual void Show(object param = null) {
    gameObject.SetActive(true);
    alpha.from = 0;
    alpha.to = 1;
    alpha.ResetToBeginning();
    alpha.PlayForward();
  }
  
  void OnClick() {
    if (isShow) {
      isShow     = false;
      alpha.from = 1;
      alpha.to = 0;
      alpha.ResetToBeginning();
      alpha.PlayForward();
    }
  }

  public virtual void OnFinished() {
    if (alpha.to == 1)
      isShow = true;
    else if (alpha.to == 0) {
      gameObject.SetActive(false);
      EventDelegate.Execute(onFinished);
    }
  }
}
