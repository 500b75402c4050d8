/*
 * A button for one story caption. It keeps the caption id and name, shows the name, and can load
 * an image from a URL through ImageLoader or from an asset bundle. SetMode switches the background
 * sprite and the label outline colour between the main story look and the event look. OnTap passes
 * the button itself to onClick, which is ignored while null.
 */
using UnityEngine;

public class StoryBookButton : MonoBehaviour
{
	public delegate void OnClickCallback(StoryBookButton btn);
	public OnClickCallback onClick;
	[SerializeField] private UISprite backSprite;
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UITexture imgTexture;

	// フィールド
	private string selfName;
	private string selfId;

	private static Color storyOutlineColor = (Color32)new Color32(28, 40, 117, 255);
	private static Color eventOutlineColor = (Color32)new Color32(106, 6, 17, 255);


	// プロパティ
	public string name { get { return selfName; } }
	public string id { get { return selfId; } }

	// 関数
	internal void Init(string id, string name, AssetBundleLoader loader = null, BookData.StoryCaption captData = null, ImageLoader imgloader = null)
	{
		selfId = id;
		selfName = name;
		
		if (nameLabel != null)
		{
			nameLabel.text = name;
		}
		
		if (imgTexture != null && captData != null)
		{
			// A URL takes precedence over an asset name. The asset branch runs only when there is
			// no URL or no image loader.
			if (imgloader != null && !string.IsNullOrEmpty(captData.imgUrl))
			{
				imgloader.LoadTexture(imgTexture, captData.imgUrl, false);
			}
			else if (loader != null && !string.IsNullOrEmpty(captData.assetName))
			{
				// The object key joins qcid and qaid with an underscore, for example "3_12".
				imgTexture.mainTexture = loader.LoadObject(captData.assetName, captData.qcid + "_" + captData.qaid) as Texture2D;
				imgTexture.MakePixelPerfect();
			}
		}
	}

	public void SetMode(StoryBook.MODE mode)
	{
		if (backSprite != null && nameLabel != null)
		{
			// Every mode other than MAINSTORY, including NONE, gets the event look.
			if (mode == StoryBook.MODE.MAINSTORY)
			{
				backSprite.spriteName = "dictionary_btn_menu_story";
				nameLabel.effectColor = storyOutlineColor;
			}
			else
			{
				backSprite.spriteName = "dictionary_btn_menu_event";
				nameLabel.effectColor = eventOutlineColor;
			}
		}
	}

    /// <summary>
    /// ボタンが押された際の処理
    /// </summary>
	public void OnTap()
	{
        if (onClick != null)
        {
            onClick(this);
        }
    }
}
