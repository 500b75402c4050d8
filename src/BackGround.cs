/// <summary>
/// Background texture ids (AssetBundleNameUtility.GetBackGroundTexture) that scripts name directly.
/// </summary>
public enum BackGround
{
	kagandou2 = 2,
}
