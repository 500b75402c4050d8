/*
 * Plays a critical-hit animation after an optional delay, and destroys its object on hide.
 */
using UnityEngine;


public class BattleCritical : MonoBehaviour
{
    public UIAnimation anim;
    public GameObject words;
    public float delay = 0.0f;

    /// <summary>
    /// Here true keeps the words at normal scale and false mirrors them horizontally.
    /// </summary>
    public bool flip { set { words.transform.localScale = value ? Vector3.one : new Vector3(-1.0f, 1.0f, 1.0f); } }

    void Start()
    {
        anim.gameObject.SetActive(false);
        if (delay > 0.0f)
        {
            // Invoke calls Execute by its name string; a zero or negative delay plays at once.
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
        Destroy(gameObject);
    }
}
