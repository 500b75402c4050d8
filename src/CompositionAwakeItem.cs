/*
 * Row of the awakening text list: text reads and writes the label, and enableLine shows or hides
 * the separator.
 */
using UnityEngine;

public class CompositionAwakeItem : MonoBehaviour {

    [SerializeField] private UILabel label;
    [SerializeField] private UISprite separator;

    public string text {
        get{return label.text;}
        set{label.text = value;}}

    public bool enableLine {
        get { return separator.gameObject.activeSelf; }
        set { separator.gameObject.SetActive(value); }
    }
}
