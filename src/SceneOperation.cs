/// <summary>
/// What a scene does with a shared part of the screen (background, header, footer, navi) when it
/// becomes the current scene: leave it as it is, show it, or hide it.
/// </summary>
public enum SceneOperation
{
	None,
	Show,
	Hide,
}
