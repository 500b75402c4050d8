using UnityEngine;

/// <summary>
/// 合成終了通知.
/// </summary>
public class CompositionNotice : MonoBehaviour {
	/** 経験値. */
	[SerializeField] private UILabel valueLabel;

	/// <summary>
	/// 表示.
	/// </summary>
	public void Show( int value ) {
		// The value is shown as given with a leading plus, so zero shows "+0" and a negative value
		// shows "+-5".
		valueLabel.text = "+" + value;
		gameObject.SetActive( true );
	}
}
