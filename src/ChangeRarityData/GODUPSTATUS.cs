/*
 * Three-state status whose default value 0 is NONE, distinct from ACTIVE and INACTIVE.
 */
namespace ChangeRarityData
{
	public enum GODUPSTATUS
	{
		NONE,
		ACTIVE,
		INACTIVE
	}
}
