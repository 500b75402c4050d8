using System;
using UnityEngine;

namespace Commons
{
	/// <summary>
	/// The chat's list of set phrases: Init takes what to do with the phrase chosen, and each phrase
	/// button hands its text to OnClickPhrase.
	/// </summary>
	internal class FixedPhraseView : MonoBehaviour
	{
		private Action<string> onSelect;

		internal void Init(Action<string> onSelect)
		{
			this.onSelect = onSelect;
		}

		internal void Show()
		{
			gameObject.SetActive(true);
		}

		internal void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnClickPhrase(string text)
		{
			if (onSelect != null && !string.IsNullOrEmpty(text))
			{
				onSelect(text);
			}
		}
	}
}
