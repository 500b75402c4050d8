/*
 * Shows a popup by setting its label text and activating it; Hide deactivates it again.
 */
using UnityEngine;

public class ShopPurchaseResultPopup : MonoBehaviour
{
    [SerializeField]
    private UILabel msgLabel;

    public void Show(string text)
    {
        msgLabel.text = text;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
