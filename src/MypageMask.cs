/*
 * Any press on the mask, down or up, deselects the parent MyPage's character.
 */
using UnityEngine;

public class MypageMask : MonoBehaviour
{
	public MyPage _parent;

	public void OnPress(bool isDown)
	{
		this._parent.DeselectCharacter();
	}
}
