/*
 * Popup that shows a not-enough-currency message for a payment type, or any given text, and hides
 * itself when OK is clicked. Both show methods set the label before activating the object.
 */
using UnityEngine;
using CompositionData;


public class CompositionExeError : MonoBehaviour
{
    [SerializeField] private UILabel checkLabel;

	public void Show(PAYTYPE paytype)
    {
        // Pay types without a case leave the label showing its previous text, yet the popup still
        // opens.
        switch (paytype)
        {
            case PAYTYPE.GRAN:
                checkLabel.text = Localization.Get("CMPS_NOT_ENOUGH_GRAN");
                break;
            case PAYTYPE.COIN:
                checkLabel.text = Localization.Get("CMPS_NOT_ENOUGH_COIN");
                break;
            case PAYTYPE.JEWEL:
                checkLabel.text = Localization.Get("CMPS_NOT_ENOUGH_JEWEL");
                break;
            default:
                break;
        }
        this.gameObject.SetActive(true);
    }

    public void ShowMessage(string messasge)
    {
        checkLabel.text = messasge;
        this.gameObject.SetActive(true);
    }

    public void OnClickOK()
    {
        this.gameObject.SetActive(false);
    }
}
