/*
 * Confirmation dialog shown before replay recording. OnRec hides it and runs onRecStart with the
 * no-name toggle's value; OnReturn only hides it.
 */
using UnityEngine;

/// <summary>
/// クエストリプレイ録画確認画面モジュール
/// </summary>
public class LobiRecConfirm : MonoBehaviour
{
	public EventDelegate onRecStart;	//!< 確認画面を消した時のコールバック
	public UIToggle tglNoName;

	public void OnRec()
	{
		NGUITools.SetActive(gameObject, false);
		if (onRecStart != null)
		{
			// onRecStart must carry at least one parameter to receive the toggle value.
			onRecStart.parameters[0].value = tglNoName.value;
			onRecStart.Execute();
		}
	}

	public void OnReturn()
	{
		NGUITools.SetActive(gameObject, false);
	}

	public void OnValueChange(UIToggle tgl)
	{
		// The toggle's own button is disabled while the toggle is on.
		tgl.GetComponent<UIButton>().isEnabled = !tgl.value;
	}
}
