/// <summary>What the skill lists share: the checker that tells which skills show disabled.</summary>
public class SkillInfoContainer
{
	/// <summary>Decides whether a skill's plate shows disabled; by default none does.</summary>
	public class SkillChecker
	{
		public virtual bool isDisable(MasterData.Skill2 data)
		{
			return false;
		}
	}
}
