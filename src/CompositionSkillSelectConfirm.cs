// Written for area 9 (composition): CompositionSkillSelectConfirm, the popup of the result screen that sums up the chosen skills and asks OK or redo.
using UnityEngine;

public class CompositionSkillSelectConfirm : MonoBehaviour
{
	public delegate void OnConfirm(bool ok);
	public OnConfirm onConfirm;

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnClickOK()
	{
		if (onConfirm != null) onConfirm(true);
	}

	public void OnClickCancel()
	{
		if (onConfirm != null) onConfirm(false);
	}
}
