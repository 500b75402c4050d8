/// <summary>The scene ids under their older names, each the number of the SceneId member it names.</summary>
public static class SceneIdDefinition
{
	public enum SceneId
	{
		SCENE_ID_ANNOUNCE_WEB_VIEW = global::SceneId.AnnounceWebView,
	}
}
