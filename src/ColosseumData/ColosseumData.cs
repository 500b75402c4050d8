/*
 * Four small enums; ENTRYTYPE alone starts at 1, and the rest start at 0.
 */
namespace ColosseumData
{
	public enum RANKTYPE
	{
		NONE,
		WINS,
		DAMAGE
	}

	public enum MODE
	{
		NORMAL,
		SHINOU
	}

	public enum ENTRYTYPE
	{
		SELECT = 1,
		RANDOM
	}

	public enum EVTYPE
	{
		NONE,
		COLOSSEUM
	}
}
