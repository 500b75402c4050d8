/*
 * Common base type for the Dranonex popups, adding nothing to UIPopup.
 */
namespace Dranonex
{
	public class DranonexPopup : UIPopup
	{
	}
}
