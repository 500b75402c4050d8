/// <summary>
/// The game's drop-down list whose open list scrolls: NGUI's UIPopupList (items, value, onChange,
/// isOpen, CloseSelf) is all its callers use.
/// </summary>
public class UIScrollablePopupList : UIPopupList
{
}
