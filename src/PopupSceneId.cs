/// <summary>The popup scenes, each the number of the SceneId member that opens it.</summary>
public enum PopupSceneId
{
	FavoriteBattle = SceneId.PopupFavoriteBattle,
	MessageRoom = SceneId.MessageRoom,
}
