using UnityEngine;

/// <summary>
/// One buff/debuff mark of CharaStatus: its base sprite (which status, up or down) and the number
/// sprite beside it.
/// </summary>
public class StatusIcon : MonoBehaviour
{
	public UISprite baseIcon;
	public UISprite numIcon;
}
