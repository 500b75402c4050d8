namespace BattleData
{
	// Rarity ranks and attributes by name, as ColosseumResultMainView's dummy result (no boot
	// parameter) fills its enemy leader icon with them; the values are the icon data's ints.
	public static class CharacterRarity
	{
		public static class RRANKS
		{
			public enum ID
			{
				Ros4 = 4
			}
		}
	}

	public static class CharacterAttribute
	{
		// Same order as SortMenu.ATTR / CommonAtlasSprite.ATTR (NONE = 0).
		public enum ATTRIBUTE
		{
			None,
			Fire
		}
	}
}
