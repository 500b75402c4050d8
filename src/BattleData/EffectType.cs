namespace BattleData
{
	/// <summary>Kinds of opening-ability effect as the ability show tells them apart: Buff raises or lowers stats (the server's ability type 11).</summary>
	public static class EffectType
	{
		public const ABILITYTYPE Buff = (ABILITYTYPE)11;
	}
}
