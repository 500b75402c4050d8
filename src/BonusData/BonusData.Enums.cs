/*
 * Both enums start at 1, leaving the default value 0 unnamed.
 */
namespace BonusData
{
	public enum ITEMCATEGORY
	{
		ITEM = 1,
		CARD,
		GRAN,
		COIN,
		TITLE,
		EQUIPMENT,
		SKILL,
		CHATSTAMP,
		MULTISKILL
	}

	public enum ITEMOPEN
	{
		NORMAL = 1,
		RARE
	}
}
