/*
 * Fills one log entry's name and text labels and shows the voice mark only when a voice is set.
 */
using UnityEngine;

public class StoryLogItem : MonoBehaviour
{
    public UILabel name;
    public UILabel text;
    public GameObject voiceMark;

    public void Init(string name, string text, string voice)
    {
        this.name.text = name;
        this.text.text = text;
        this.voiceMark.SetActive(!string.IsNullOrEmpty(voice));
    }
}
