/// <summary>The scene ShopDarkness adds over itself for its welcome bonus (SceneId.DarknessLoginBonus, with a LoginBonus.BootParam) holds the login bonus.</summary>
public class DarknessLoginBonus : LoginBonus
{
}
