namespace MypageData
{
	/// <summary>
	/// The player's relation to another user, as the server's "relation" number gives it: none,
	/// following them, or following each other (friends).
	/// </summary>
	public static class Relation
	{
		public const int None = 0;
		public const int Follow = 1;
		public const int MutualFollow = 2;
	}
}
