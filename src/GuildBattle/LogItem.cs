using UnityEngine;

namespace GuildBattle
{
	/// <summary>One line of the guild battle's log: its time and text labels; CalcHeight gives the height the text takes.</summary>
	public class LogItem : MonoBehaviour
	{
		[SerializeField] UILabel timeLabel;
		[SerializeField] UILabel textLabel;

		public string time
		{
			get { return timeLabel.text; }
			set { timeLabel.text = value; }
		}

		public string text
		{
			get { return textLabel.text; }
			set { textLabel.text = value; }
		}

		/// <summary>Height in pixels of the text in the text label: lines (explicit breaks, and wraps at the label's width,
		/// one character taking fontSize) times fontSize plus spacingY.</summary>
		public int CalcHeight(string s)
		{
			int size = Mathf.Max(1, textLabel.fontSize);
			int perLine = textLabel.width > 0 ? Mathf.Max(1, textLabel.width / size) : int.MaxValue;
			int lines = 0;
			foreach (string line in (s ?? string.Empty).Split('\n'))
			{
				lines += Mathf.Max(1, (line.Length + perLine - 1) / perLine);
			}
			return lines * (size + textLabel.spacingY);
		}
	}
}
