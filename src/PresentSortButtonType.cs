/*
 * Represents one sort-type button: Set checks its toggle only when the given type matches its own,
 * and DisableButton shows a cover sprite and turns off its collider to block taps.
 */
using UnityEngine;

public class PresentSortButtonType : MonoBehaviour
{
    public PresentSortMenu.TYPE type;
    public UIToggle toggle;
    public UISprite disableSprite;
    public BoxCollider collider;

    public void Set(PresentSortMenu.TYPE type)
    {
        if (toggle)
        {
            toggle.Set((type == this.type));
        }
    }

    public void DisableButton(bool disable)
    {
        this.disableSprite.gameObject.SetActive(disable);
        this.collider.enabled = !disable;
    }
}
