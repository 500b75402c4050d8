namespace BonusData
{
	/// <summary>A card item's type (BonusData.Item.type, the master character's type): SKILL is a skill card.</summary>
	public static class CardType
	{
		public const int SKILL = 1;
	}
}
