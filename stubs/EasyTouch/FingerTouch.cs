// Stand-in for EasyTouch's example script FingerTouch (Hedgehog Team touch plug-in): the marker that follows one finger.
using UnityEngine;

/// <summary>A touch marker: InitTouch gives it the finger it stands for (its object is named after the finger).</summary>
public class FingerTouch : MonoBehaviour
{
	public int fingerId;

	public void InitTouch(int ind)
	{
		fingerId = ind;
		gameObject.name = "Finger" + ind;
	}
}
