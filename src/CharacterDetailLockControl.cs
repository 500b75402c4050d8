/*
 * Toggles a lock flag and its icon: SetLock stores the state and picks the on or off sprite
 * without notifying anyone, while OnTapButton flips the state and passes the new value to
 * onStatusChange if one is set.
 */
using UnityEngine;

public class CharacterDetailLockControl : MonoBehaviour
{
	public delegate void LockControlCallback(bool on);

	[HideInInspector]
	public CharacterDetailLockControl.LockControlCallback onStatusChange;

	public UISprite icon;

	private bool lockStatus;

	public void SetLock(bool status)
	{
		this.lockStatus = status;
		if (this.lockStatus)
		{
			this.icon.spriteName = "common_icon_type01_rock_on";
		}
		else
		{
			this.icon.spriteName = "common_icon_type01_rock_off";
		}
	}

	public bool GetLock()
	{
		return this.lockStatus;
	}

	public void OnTapButton()
	{
		// The flag is flipped first, and SetLock then redraws the icon from the new value.
		this.lockStatus = !this.lockStatus;
		SetLock(this.lockStatus);
		if (this.onStatusChange != null)
		{
			this.onStatusChange(this.lockStatus);
		}
	}
}
