/// <summary>
/// The scene ShopCharge adds when a purchase is refused before the store (SceneId.Confirm, with a service carrying the
/// error code): the alert shows that code; its close button removes this scene.
/// </summary>
public class Confirm : Alert
{
	public new void OnPressClose()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Confirm);
	}
}
