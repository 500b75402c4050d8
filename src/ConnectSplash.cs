using UnityEngine;

/// <summary>The splash shown while the client talks to the server: Play starts its animation again.</summary>
public class ConnectSplash : MonoBehaviour
{
	[SerializeField] private UISpriteAnimation anim;

	public void Play()
	{
		gameObject.SetActive(true);
		if (anim != null) anim.ResetToBeginning();
	}
}
