using UnityEngine;

/// <summary>A speech balloon: its label, and its text shown only when not empty.</summary>
public class UIBalloon : MonoBehaviour
{
	public UILabel label;

	public string text
	{
		get { return label != null ? label.text : string.Empty; }
		set
		{
			if (label != null) label.text = value;
			gameObject.SetActive(!string.IsNullOrEmpty(value));
		}
	}
}
