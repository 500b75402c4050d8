using UnityEngine;

namespace Dranonex
{
/// <summary>
/// No members of its own; all behaviour comes from DranonexPopup.
/// </summary>
public class DranonexMenu : DranonexPopup
{

}

}
