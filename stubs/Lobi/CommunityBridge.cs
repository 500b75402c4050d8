// Stand-in for the Lobi chat plug-in (CommunityBridge): opening the official community has no chat service here, so it is logged.
public static class CommunityBridge
{
	public static void officialCommunityHandler()
	{
		UnityEngine.Debug.Log("Lobi: official community opened");
	}
}
