/*
 * Maps each error id to sprite names and shows them in a popup window. Show asks Text for an
 * optional title sprite, hiding that sprite's object when the name is empty. It then sets the
 * error sprite from ErrText and opens the base window.
 */
using UnityEngine;

public enum ErrorPopupId
{
	NO_MONEY, // お金が足りない
	NO_OWNERP, // 所持金が足りない
	LIMIT_TRAINING, // トレーニングの制限時間がきれた
	NO_TICKET, // チケットが足りない
	NO_TICKET_FREE, // 無料ガチャチケットが足りない
	NO_TICKET_DAILY, // デイリーガチャチケットが足りない
};

public static class ErrorPopupIdExt
{
	public static string Text(this ErrorPopupId id)
	{
		var ret = string.Empty;
		// Only NO_MONEY and NO_OWNERP have a title sprite; other ids return the empty string,
		// which Show treats as no title.
		switch(id)
		{
		case ErrorPopupId.NO_MONEY:
			ret = "text1";
			break;
		case ErrorPopupId.NO_OWNERP:
			ret = "text2";
			break;
		}
		
		return ret;
	}
	
	public static string ErrText(this ErrorPopupId id)
	{
		var ret = string.Empty;
		switch(id)
		{
		case ErrorPopupId.NO_MONEY:
			ret = "errtext1";
			break;
		case ErrorPopupId.NO_OWNERP:
			ret = "errtext2";
			break;
		case ErrorPopupId.LIMIT_TRAINING:
			ret = "errtext3";
			break;
		case ErrorPopupId.NO_TICKET:
			ret = "errtext4";
			break;
		case ErrorPopupId.NO_TICKET_FREE:
			ret = "errtext5";
			break;
		case ErrorPopupId.NO_TICKET_DAILY:
			ret = "errtext6";
			break;				
		}
		
		return ret;
	}
}

public class ErrorPopupWindow : PopupWindow
{
	public UISprite text;
	/// <summary>
	/// エラーテキスト.
	/// </summary>
	public UISprite errtext;

	public void Show(ErrorPopupId id)
	{
		if(!string.IsNullOrEmpty(id.Text()))
		{
			NGUITools.SetActive(text.gameObject, true);
			this.text.spriteName = id.Text();
			this.text.MakePixelPerfect();
		}
		else
		{
			NGUITools.SetActive(text.gameObject, false);
		}

		// Set for every id whether or not the title is shown, then resized to the sprite's native
		// size.
		this.errtext.spriteName = id.ErrText();
		this.errtext.MakePixelPerfect();

		base.Show(null);
	}
}
