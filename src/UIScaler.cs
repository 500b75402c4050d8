using UnityEngine;

/// <summary>
/// Fits the UI's design size (the root's manual width and height) to the screen: a screen wider
/// than the design keeps the design scale and shows side bars; a narrower one shrinks the width.
/// </summary>
public static class UIScaler
{
	public static bool enableScaler = true;

	/// <summary>The screen's width-to-height ratio over the design's.</summary>
	public static float GetRawScale(UIRoot root)
	{
		float design = (float)root.manualWidth / root.manualHeight;
		float screen = Screen.height > 0 ? (float)Screen.width / Screen.height : design;
		return screen / design;
	}

	/// <summary>The scale used: the raw scale, at most the design's.</summary>
	public static float GetScale(UIRoot root)
	{
		return Mathf.Min(GetRawScale(root), 1f);
	}

	public static int GetWidth(UIRoot root)
	{
		return Mathf.RoundToInt(root.manualWidth * GetScale(root));
	}

	public static int GetHeight(UIRoot root)
	{
		return root.activeHeight;
	}
}
