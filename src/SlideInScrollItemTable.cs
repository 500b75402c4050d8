/*
 * Staggers slide-ins over the table's items: initSlidein stops each tween and hides each item,
 * then beginSlidein shows them and starts each slide 0.05 s after the previous one.
 */
using UnityEngine;

public class SlideInScrollItemTable : MonoBehaviour
{
    [SerializeField]
    UITable table;


    public void initSlidein()
    {
        SlideInScrollItem[] items = table.GetComponentsInChildren<SlideInScrollItem>();
        foreach( SlideInScrollItem item in items)
        {
            item.gameObject.GetComponent<TweenPosition>().enabled = false;
            item.graphicRoot.alpha = 0.0f;
        }
    }

    public void beginSlidein()
    {
        SlideInScrollItem[] items = table.GetComponentsInChildren<SlideInScrollItem>();
        int count = 0;
        foreach (SlideInScrollItem item in items)
        {
            item.graphicRoot.alpha = 1.0f;
            // Delay grows by 0.05 s per item in child order, so the third item starts after 0.1 s.
            item.slideIn(0.05f * count);
            count++;
        }
    }
}
