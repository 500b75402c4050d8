/*
 * One record row that writes a title string and a value string into its two labels.
 */
using UnityEngine;

public class ColosseumShinouRecordItem : MonoBehaviour
{
	[SerializeField] UILabel titleLabel = null;
	[SerializeField] UILabel textLabel = null;

	public void SetItem(string title, string text)
	{
		titleLabel.text = title;
		textLabel.text = text;
	}
}
