/*
 * Shows a banner texture loaded from a bundle named after its id, and passes clicks on to one
 * listener.
 */
using UnityEngine;


public class Banner : MonoBehaviour
{
    public delegate void OnClickCallback(Banner banner);
    public OnClickCallback onClick;

    public void Init(AssetBundleLoader loader, string id)
    {
        UITexture tex = GetComponent<UITexture>();
        tex.mainTexture = loader.LoadObject(AssetName(id), "banner.png") as Texture2D;
    }

    void OnClick()
    {
        if (onClick != null)
        {
            onClick(this);
        }
    }


    /// <summary>
    /// Example: id "12" gives the bundle name "banner_12", and the texture inside it is read as
    /// "banner.png".
    /// </summary>
    public static string AssetName(string id)
    {
        return "banner_" + id;
    }
}
