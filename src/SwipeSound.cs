using UnityEngine;

/// <summary>
/// Sits on a paged scroll view (with UICenterOnChild): StartIndex is the page shown; when the
/// centred page changes to another one it becomes the new index and the page-turn sound plays.
/// </summary>
public class SwipeSound : MonoBehaviour
{
	public int StartIndex;

	private void LateUpdate()
	{
		var center = GetComponentInChildren<UICenterOnChild>();
		var go = center != null ? center.centeredObject : null;
		if (go == null)
		{
			return;
		}
		int index = go.transform.GetSiblingIndex();
		if (index != StartIndex)
		{
			StartIndex = index;
			SoundManager.instance.PlaySE("91");
		}
	}
}
