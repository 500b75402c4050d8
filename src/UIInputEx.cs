/// <summary>
/// The game's text input field: NGUI's UIInput (value, characterLimit, onChange, onSubmit) is all
/// its callers use.
/// </summary>
public class UIInputEx : UIInput
{
}
