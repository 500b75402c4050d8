namespace MasterData
{
	/// <summary>What an item does when used (the item master's ef_type number); ef_value says how much.</summary>
	public static class ITEM_EFFECT
	{
		public const int NONE = 0;
		/// <summary>Restores quest points (ef_value: percent of the maximum).</summary>
		public const int QP_RECOVER = 1;
		/// <summary>Heals the party during a quest (ef_value: percent of max HP).</summary>
		public const int HEAL = 2;
		/// <summary>Multiplies quest drops (ef_value in hundredths, 150 = x1.5).</summary>
		public const int DROP_UP = 3;
		public const int EXPERIENCE_UP = 4;
		public const int BUFF_ATK = 5;
		public const int BUFF_DEF = 6;
		public const int BUFF_AGI = 7;
	}
}
