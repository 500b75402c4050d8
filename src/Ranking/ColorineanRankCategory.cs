namespace Ranking
{
	/// <summary>The Colorinean ranking's categories, as the term data's number (0: the total).</summary>
	public static class COLORINEANRANK_CATEGORY_ID
	{
		public const int COLORINEANRANK_TOTAL = 0;
	}
}
