/*
 * Turns the selected attribute toggles into a list of attribute ids and a string of those ids run
 * together, then tells one listener.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttrFilterSwitch : MonoBehaviour
{
    public delegate void OnChangeCallback();
    public OnChangeCallback onChange;

    [SerializeField]
    List<AttrFilterSwitchItem> items = new List<AttrFilterSwitchItem>();

    List<int> selectedList = new List<int>();
    string stringStatus = string.Empty;

    public List<int> Current { get { return selectedList; } }
    public string StringStatus { get { return stringStatus; } }

    public void Clear()
    {
        stringStatus = string.Empty;
        selectedList.Clear();
        // While onChange is null, OnChangeToggle returns at once, so any toggle events raised by
        // unselecting items cause no rebuilds until the single call at the end.
        OnChangeCallback keep = onChange;
        onChange = null;
        foreach (AttrFilterSwitchItem item in items)
        {
            item.Selected = false;
        }
        
        onChange = keep;
        OnChangeToggle();
    }

    public void OnChangeToggle()
    {
        // With no listener, nothing is rebuilt and Current and StringStatus keep their old values.
        // Example: if attributes 1 and 3 are selected, the list becomes [1,3] and the string
        // becomes "13".
        if (onChange != null)
        {
            stringStatus = string.Empty;
            selectedList.Clear();
            foreach (AttrFilterSwitchItem item in items)
            {
                if (item.Selected)
                {
                    selectedList.Add((int)item.Attr);
                    stringStatus += ((int)item.Attr).ToString();
                }
            }
            onChange();
        }
    }
}
