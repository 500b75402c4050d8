/// <summary>Fixed code tables the client compares server answers with.</summary>
public static class MasterDataTable
{
	/// <summary>A multi battle room request's result codes (the rcode of MultiBattle.RoomInfo).</summary>
	public static class BattleMutiRoomCode
	{
		public const MultiBattle.RCODE SUCCESS = MultiBattle.RCODE.OK;
	}
}
