using System;

/// <summary>
/// A text attribute whose text is a localization key: text (and ToString) give the localized
/// string, so EnumExtention.ToText() of a member marked [LocalizeText("KEY")] is the text in the
/// player's language.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class LocalizeText : TextAttribute
{
	public LocalizeText(string key, int id = 0) : base(key, id)
	{
	}

	public override string text
	{
		get { return Localization.Get(_text); }
	}

	public override string ToString()
	{
		return text;
	}
}
