using UnityEngine;

/// <summary>
/// A blinking mark drawn as a frame animation: while active it steps its sprite through
/// namePrefix + "01", "02", ... up to frameCount, one frame every interval seconds, then again.
/// </summary>
public class FlashIcon : MonoBehaviour
{
	public string namePrefix = "110_";
	public int frameCount = 8;
	public float interval = 0.1f;
	[SerializeField] private UISprite sprite;

	private int frame;
	private float elapsed;

	void OnEnable()
	{
		frame = 0;
		elapsed = 0f;
		Draw();
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		while (interval > 0f && elapsed >= interval)
		{
			elapsed -= interval;
			frame = frameCount > 0 ? (frame + 1) % frameCount : 0;
			Draw();
		}
	}

	private void Draw()
	{
		if (sprite != null) sprite.spriteName = string.Format("{0}{1:00}", namePrefix, frame + 1);
	}
}
