/*
 * Sets the text of one value row in the record popup.
 */
using UnityEngine;

public class ColosseumPopupRecordInfo : MonoBehaviour
{
    [SerializeField]
    private UILabel valueText;

    public void Init(string value)
    {
        valueText.text = value;
    }
}
