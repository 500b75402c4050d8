/// <summary>The application manager's part that shows new player data in the header.</summary>
public partial class ApplicationManager
{
	partial void ShowPlayerInHeader()
	{
		var header = MonoSingleton<SceneManager>.instance.GetHeader();
		if (header != null && header.gameObject.activeSelf) header.player = MonoSingleton<DataManager>.instance.playerData;
	}
}
