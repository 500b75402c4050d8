// Stand-in for EasyTouch (Hedgehog Team touch plug-in): EasyTouch's static gesture events and settings, Gesture.
using UnityEngine;

/// <summary>One touch gesture as EasyTouch reports it.</summary>
public class Gesture
{
	public int fingerIndex;
	public Vector2 position;
	public float deltaPinch;
	public GameObject pickedObject;

	/// <summary>The touch position at depth z (screen and world units are the same here: no camera projection).</summary>
	public Vector3 GetTouchToWorldPoint(float z)
	{
		return new Vector3(position.x, position.y, z);
	}
}

/// <summary>EasyTouch's gesture events (raised by whoever feeds touches; the console host has none) and its picking settings.</summary>
public static class EasyTouch
{
	public delegate void TouchStartHandler(Gesture gesture);
	public delegate void SimpleTapHandler(Gesture gesture);
	public delegate void PinchHandler(Gesture gesture);
	public delegate void TouchDown2FingersHandler(Gesture gesture);
	public delegate void TouchUp2FingersHandler(Gesture gesture);

	public static event TouchStartHandler On_TouchStart;
	public static event SimpleTapHandler On_SimpleTap;
	public static event PinchHandler On_Pinch;
	public static event TouchDown2FingersHandler On_TouchDown2Fingers;
	public static event TouchUp2FingersHandler On_TouchUp2Fingers;

	static bool autoSelect = true;
	static bool autoUpdatePickedObject = true;
	static LayerMask pickableLayer = -1;

	public static void SetEnableAutoSelect(bool enable) { autoSelect = enable; }
	public static void SetAutoUpdatePickedObject(bool value) { autoUpdatePickedObject = value; }
	public static LayerMask Get3DPickableLayer() { return pickableLayer; }
	public static void Set3DPickableLayer(LayerMask mask) { pickableLayer = mask; }
}
