/*
 * State codes where NO_DATA sits far apart from the 0 to 3 run, at 9999.
 */
namespace BattleShip
{
	internal enum BattleShipState
	{
		ENTRY,
		IN_SESSION,
		FINISH,
		WAITING,
		NO_DATA = 9999
	}
}
