/// <summary>
/// What the guild button of another player's profile does (the profile's "ctrlType"): 0 shows no
/// button.
/// </summary>
public enum GuildProfileCtrlStatus
{
	NONE = 0,
	CTRL_INVITE = 1,
	CTRL_APPROVAL = 2,
	CTRL_DROP = 3,
	CTRL_CANCEL = 4,
}
