/// <summary>The scene that GotoShopButton and the gacha's after-action open for a basic shop (SceneId.ShopBasic) holds the shop base.</summary>
public class ShopBasic : ShopBase
{
}
