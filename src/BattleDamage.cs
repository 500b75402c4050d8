/*
 * Shows a damage label after an optional delay, replays every tweener on the label from its start,
 * and destroys the object on hide.
 */
using UnityEngine;


public class BattleDamage : MonoBehaviour
{
    public UILabel label;
    public float delay = 0.0f;

    void Start()
    {
        label.gameObject.SetActive(false);
        // A zero or negative delay runs Execute at once in Start; otherwise Execute is invoked by
        // name later.
        if (delay > 0.0f)
        {
            Invoke("Execute", delay);
        }
        else
        {
            Execute();
        }
    }

    void Execute()
    {
        label.gameObject.SetActive(true);
        foreach (UITweener tw in label.GetComponents<UITweener>())
        {
            tw.ResetToBeginning();
            tw.PlayForward();
        }
    }

    public void OnHide()
    {
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
