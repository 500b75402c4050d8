/*
 * Floats a text label upward while fading it out, as a replayable one-shot effect. Awake caches
 * the label and its position and alpha tweens from the serialized object. Play resets both tweens
 * before starting them, and OnFadeOut deactivates the object.
 */
using UnityEngine;

public class FadeOutLabel : MonoBehaviour
{
	/// <summary>
	/// The label.
	/// </summary>
	[SerializeField]
	private GameObject labelObject;

	private UILabel label;
	/// <summary>
	/// The alpha.
	/// </summary>
	private TweenAlpha alpha;
	/// <summary>
	/// The position.
	/// </summary>
	private TweenPosition position;

	private Color defaultColor;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		// 参照取得..
		label = this.labelObject.GetComponent<UILabel>();
		alpha = this.labelObject.GetComponent<TweenAlpha>();
		position = this.labelObject.GetComponent<TweenPosition>();

		// Kept so Play can restore the colour after an earlier fade left the label transparent.
		defaultColor = this.label.color;
	}

	/// <summary>
	/// Play the specified text.
	/// </summary>
	/// <param name="text">Text.</param>
	public void Play(string text, float offset = 0.0f)
	{
		this.gameObject.SetActive(true);

		this.label.color = defaultColor;
		this.label.text = text;

		// Integer jitter in [-10, 10); the label then rises 200 units above offset over one
		// second.
		var posX = Random.Range(-10, 10);
		this.position.from = new Vector3(posX, offset, 0.0f);
		this.position.to = new Vector3(posX, 200f + offset, 0.0f);
		this.position.duration = 1.0f;
		this.position.delay = 0.0f;
		this.position.ResetToBeginning();

		this.alpha.from = 1.0f;
		this.alpha.to = 0.0f;
		this.alpha.duration = 1.0f;
		// The fade waits half a second, so the label stays fully visible for the first half of the
		// rise.
		this.alpha.delay = 0.5f;
		this.alpha.ResetToBeginning();

		this.position.PlayForward();
		this.alpha.PlayForward();
	}

	public void OnFadeOut()
	{
		this.gameObject.SetActive(false);
	}
}
