// Written for area 9 (composition): UpgradeSkillItemData, the kinds a learnt skill row (Skill_and_New.type) can have.
public class UpgradeSkillItemData
{
	public static class TYPE
	{
		public const int NORMAL = 0;
	}
}
