/*
 * Write-only property that sets the rate label's text.
 */
using UnityEngine;

public class CompositionArrowPrefab : MonoBehaviour
{
    [SerializeField] private UILabel rateLabel;

    public string rateText
    {
        set
        {
            rateLabel.text = value;
        }
    }
}
