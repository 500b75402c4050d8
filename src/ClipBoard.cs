/// <summary>
/// The device's clipboard as the game sees it: text copied (a user id, a handover code) is kept
/// until the next copy and read back as it was.
/// </summary>
public static class ClipBoard
{
	public static string value { get; set; }
}
