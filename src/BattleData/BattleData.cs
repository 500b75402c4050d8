/*
 * Battle-related enums; most start at NONE = 0, so a default-initialized field of those types
 * reads as NONE.
 */
namespace BattleData
{
	public enum ABILITYTYPE
	{
		NONE,
		EVADE,
		PREEMPT,
		COUNTER,
		DEAD,
		RESETW,
		RESETB,
		MITDMG,
		CUTDMG,
		CHAIN,
		AIL_COUNTER
	}

	public enum ATTACKSTATE
	{
		NONE,
		CRITICAL,
		EVADE,
		MISS,
		NODMG
	}

	public enum ATTACKTYPE
	{
		NONE,
		DAMAGE,
		HEAL,
		BUFF,
		DEBUFF,
		CTRL,
		DOT,
		TRANS
	}

	public enum CHARTYPE
	{
		/// <summary>
		/// Starts at 1, so default(CHARTYPE) is 0, which has no name.
		/// </summary>
		NORMAL = 1,
		MONSTER
	}

	public enum MOTIONTYPE
	{
		MELEE,
		MAGIC,
		SKIP
	}

	public enum RANKINGTYPE
	{
		NONE,
		MAXDAMAGE
	}

	public enum STATEUSTYPE
	{
		NONE,
		HP,
		OFFENCE,
		DEFFENCE,
		SPEED
	}
}
