// Written for area 9 (composition): CompositionContinueConfirm, the popup of the result screen asking whether the kept skill set goes on.
using System;
using UnityEngine;

public class CompositionContinueConfirm : MonoBehaviour
{
	[SerializeField] UILabel nameLabel;
	Action onClose;

	public CompositionData.Char chara { get; private set; }

	public void Show(CompositionData.Char chara, CharacterIconAsset asset, Action callback)
	{
		this.chara = chara;
		onClose = callback;
		if (nameLabel != null && chara != null) nameLabel.text = chara.name;
		gameObject.SetActive(true);
	}

	// OK and Restart both close the popup and hand back to the result screen.
	public void OnClickOK()
	{
		gameObject.SetActive(false);
		Action cb = onClose;
		onClose = null;
		if (cb != null) cb();
	}
}
