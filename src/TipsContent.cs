/*
 * Fills one tips page: its picture from the loaded asset bundle and an optional action button.
 * Tips calls Init for each page, and a button tap passes the page data back through onTap.
 */
using System;
using UnityEngine;

public class TipsContent : MonoBehaviour
{
	public void Init(AssetBundleLoader loader, string asset, Tips.PageData data)
	{
		this.data = data;
		// The picture is named after the page index, so index 3 loads "3.png" from the given
		// bundle.
		this.texture.mainTexture = (loader.LoadObject(asset, string.Format("{0}.png", data.index)) as Texture2D);
		Vector3 localPosition = this.button.gameObject.transform.localPosition;
		// Only the small button is moved to the server position; the big button keeps its prefab
		// placement.
		localPosition.x = data.btnX;
		localPosition.y = data.btnY;
		this.button.gameObject.transform.localPosition = localPosition;
		UILabel uilabel = this.buttonLabel;
		string text = data.btnName;
		this.bigButtonLabel.text = text;
		uilabel.text = text;
		if (data.btnType != Tips.BTNTYPE.NONE)
		{
			// NOAWAKE_ALERT pages use the big button and every other type uses the small one; NONE
			// hides both.
			bool flag = Array.IndexOf<Tips.BTNTYPE>(new Tips.BTNTYPE[]
			{
				Tips.BTNTYPE.NOAWAKE_ALERT
			}, data.btnType) != -1;
			this.button.gameObject.SetActive(!flag);
			this.bigButton.gameObject.SetActive(flag);
		}
		else
		{
			this.button.gameObject.SetActive(false);
			this.bigButton.gameObject.SetActive(false);
		}
	}

	public void OnTapButton()
	{
		if (this.onTap != null)
		{
			this.onTap(this.data);
		}
	}

	public TipsContent.OnTapCallback onTap;

	[SerializeField]
	private UITexture texture;

	[SerializeField]
	private Commons.LongTap button;

	[SerializeField]
	private UILabel buttonLabel;

	[SerializeField]
	private Commons.LongTap bigButton;

	[SerializeField]
	private UILabel bigButtonLabel;

	private Tips.PageData data;

	public delegate void OnTapCallback(Tips.PageData data);
}
