/*
 * One slot of saved pattern text. Init reads the string stored in PlayerPrefs under
 * UserPatternText_ plus the slot index, and shows a click mask when that string is empty. A press
 * passes the text to the assigned OnClickBtn delegate, if there is one.
 */
using UnityEngine;

public class GuildHomePatternStrBtn : MonoBehaviour
{
    public delegate void OnClick(string text);

    [SerializeField] private UILabel patternStr;
    [SerializeField] private GameObject clickMask;

    private int _index;

    public int index { get { return _index; } }

    public string pattern { get { return patternStr.text; } }

    public bool isLocked { get { return clickMask.activeSelf; } }

    public OnClick OnClickBtn;

    public void Init(int index)
    {
        _index = index;

        patternStr.text = PlayerPrefs.GetString(string.Format("UserPatternText_{0}", index), string.Empty);
        clickMask.SetActive(string.IsNullOrEmpty(patternStr.text));
    }

    public void OnClickSelectPatternStr()
    {
        if (OnClickBtn != null)
        {
            OnClickBtn(patternStr.text);
        }
    }

    void OnEnable()
    {
        transform.localScale = Vector3.one;
    }
}
