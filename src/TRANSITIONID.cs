/// <summary>Where a banner leads when tapped, as the server numbers it (0: nowhere).</summary>
public enum TRANSITIONID
{
	NONE = 0,
}
