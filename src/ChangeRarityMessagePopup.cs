/*
 * Shows a message popup, overwriting the title and body labels only with non-empty values so older
 * text stays otherwise, and hides it on close.
 */
using UnityEngine;

public class ChangeRarityMessagePopup : MonoBehaviour
{ 
    [SerializeField]
    UILabel titleLabel;

    [SerializeField]
    UILabel textLabel;

    public void Show(ChangeRarityData.Message data)
    {
        if (!string.IsNullOrEmpty(data.title)) {
            titleLabel.text = data.title;
        }
        if (!string.IsNullOrEmpty(data.text)) {
            textLabel.text = data.text;
        }
        this.gameObject.SetActive(true);
    }

    public void OnClose()
    {
        this.gameObject.SetActive(false);
    }
}
