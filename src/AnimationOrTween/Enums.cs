namespace AnimationOrTween
{
	/// <summary>
	/// Animation progress direction.
	/// </summary>

	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	/// <summary>
	/// Animation 'enable' conditions.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay,
		IgnoreDisabledState,
	}

	/// <summary>
	/// Animation 'disable' conditions.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Values match Direction (-1 reverse, 1 forward), so an int cast lines them up.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
