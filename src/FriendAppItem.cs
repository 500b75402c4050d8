/*
 * Friend row that passes its user to onCancel when a cancel is tapped.
 */
using UnityEngine;

public class FriendAppItem : FriendItem
{
	public OnFriendOperation onCancel;
	public OnFriendOperationError onCancelError;

	public void OnCancel()
	{
		if (onCancel != null)
			onCancel(user);
	}
}
