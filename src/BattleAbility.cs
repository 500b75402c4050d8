/*
 * Plays a one-shot ability animation, optionally after a delay; OnHide notifies the listener and
 * then destroys the object.
 */
using UnityEngine;


public class BattleAbility : MonoBehaviour
{
    public UIAnimation anim;
    public GameObject typeContainer;
    public UISprite typeSprite;
    public float delay = 0.0f;
    public delegate void OnFinished();
    public OnFinished onFinish;

    /// <summary>
    /// True mirrors the type badge horizontally. The sprite name is "bdg_" plus the type's number,
    /// e.g. 3 gives "bdg_3".
    /// </summary>
    public bool flip { set { typeContainer.transform.localScale = value ? new Vector3(-1.0f, 1.0f, 1.0f) : Vector3.one; } }
    public BattleData.ABILITYTYPE type { set { typeSprite.spriteName = "bdg_" + ((int)value).ToString(); } }

    void Start()
    {
        anim.gameObject.SetActive(false);
        if (delay > 0.0f)
        {
            // Execute is found by name through Invoke, so renaming it breaks the delayed path; the
            // animation stays hidden until it runs.
            Invoke("Execute", delay);
        }
        else
        {
            Execute();
        }
    }

    void Execute()
    {
        anim.gameObject.SetActive(true);
        anim.Play();
    }

    public void OnHide()
    {
        gameObject.SetActive(false);
        if (onFinish != null)
        {
            onFinish();
        }
        Destroy(gameObject);
    }
}
