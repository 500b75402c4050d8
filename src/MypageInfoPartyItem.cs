/*
 * Shows a party's bpt on a label, with "-" in place of zero.
 */
using UnityEngine;

public class MypageInfoPartyItem : MonoBehaviour
{
    [SerializeField]
    public UILabel _bpt;

    public void Set(MypageData.Party data)
    {
        if (data.bpt == 0)
        {
            _bpt.text = "-";
        }
        else
        {
            _bpt.text = data.bpt.ToString();
        }
    }
}
