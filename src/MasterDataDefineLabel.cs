// Names for master-data values that CharacterDetail compares by label.
public static class MasterDataDefineLabel
{
	public static class ClassType
	{
		// A fighting character (not a skill, awake or composition material card).
		public const MasterData.Character.TYPE WARRIOR = MasterData.Character.TYPE.NORMAL;
	}
}
