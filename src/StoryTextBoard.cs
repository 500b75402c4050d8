/*
 * Shows one speech line in a balloon with a typewriter effect, shows past lines in full for the
 * log, and moves the balloon with short position tweens. Typewrite arms waitTextFinished, and
 * OnFinishedTypewrite then shows the next cursor and fires onFinishedTypewrite once.
 * SetMoveAnimation records the mode so OnFinishedMove can deactivate the board after a hide.
 */
using UnityEngine;

public class StoryTextBoard : MonoBehaviour {

	[SerializeField] private UIWidget			uiWidget;
	[SerializeField] private UISprite			boxSprite;
	[SerializeField] private UISprite			maskSprite;
	[SerializeField] private UILabel			charName;
	[SerializeField] private UILabel			charText;
	[SerializeField] private TypewriterEffectEx	twText;
	[SerializeField] private UISprite			nextCursor;
	[SerializeField] private UISprite			voiceMark;
	[SerializeField] private BoxCollider		collider;
	[SerializeField] private TweenPosition		tweenPosition;
	
	public enum MOVE
	{
		NEW		= 1,
		NEXT	= 2,
		HIDE	= 3
	}

	// コールバックメソッドのデリゲート
	public delegate void OnFinishedCallback ();
	public OnFinishedCallback				onFinishedTypewrite;

	bool					waitTextFinished = false;
	MOVE					currentMoveMode;
	int						defaultCharsParSecond = 20;
	int						defaultFontSize = 26;
	
	public void Typewrite(string name, string text, StoryData.Command cmd, StoryData.BOXTYPE type)
	{
		SetTextBox(type);
		nextCursor.gameObject.SetActive(false);
		gameObject.SetActive(true);
		charName.text = name;
		voiceMark.gameObject.SetActive(!string.IsNullOrEmpty(cmd.voice));
		charText.gameObject.SetActive(false);
		charText.text = text;
		charText.gameObject.SetActive(true);
		// Optional "cps" and "size" override the defaults of 20 characters per second and font
		// size 26; int.Parse throws on a non-integer value.
		twText.charsPerSecond   = (!cmd.args.ContainsKey("cps"))   ? defaultCharsParSecond : int.Parse(cmd.args["cps"]);
		charText.fontSize       = (!cmd.args.ContainsKey("size"))  ? defaultFontSize       : int.Parse(cmd.args["size"]);
		// Restarts typing from the first character. waitTextFinished lets the next
		// OnFinishedTypewrite call end this line.
		twText.ResetToBeginning();
		waitTextFinished = true;
	}

    public void Log(string name, string text, string voice, StoryData.BOXTYPE type)
    {
    	collider.enabled = true;
		SetTextBox(type);
		charName.text = name;
		voiceMark.gameObject.SetActive(!string.IsNullOrEmpty(voice));
		// Disabling the typewriter leaves the log text shown whole instead of typed out.
		twText.enabled = false;
		charText.text = text;
    }
	
	void SetTextBox(StoryData.BOXTYPE type)
	{
		switch(type)
		{
		case StoryData.BOXTYPE.LEFT:    boxSprite.spriteName = "adv_fkidasi_l";  break;
		case StoryData.BOXTYPE.RIGHT:   boxSprite.spriteName = "adv_fkidasi_r";  break;
		case StoryData.BOXTYPE.SQUARE:  boxSprite.spriteName = "adv_fkidasi_square";  break;
		// Any other box type falls back to the left balloon. The mask copies the sprite name so
		// both shapes match.
		default:                        boxSprite.spriteName = "adv_fkidasi_l";  break;
		}
		maskSprite.spriteName = boxSprite.spriteName;
	}

	// テキストボックスの移動
	public void SetMoveAnimation(MOVE moveMode)
	{
		currentMoveMode = moveMode;
		nextCursor.gameObject.SetActive(false);
		switch(currentMoveMode)
		{
		case MOVE.NEW:
			gameObject.transform.localScale = Vector3.one;
			maskSprite.gameObject.SetActive(false);
			// Drops the balloon in from 20 above its place, restoring full scale with the mask
			// hidden.
			tweenPosition.from = new Vector3(0, 20f, 0);
			tweenPosition.to = Vector3.zero;
			tweenPosition.duration = 0.1f;
			break;
		case MOVE.NEXT:
			maskSprite.gameObject.SetActive(true);
			tweenPosition.from = Vector3.zero;
			// The current balloon slides down 230 and is masked as it gives way to the next one.
			tweenPosition.to = new Vector3(0, -230f, 0);
			tweenPosition.duration = 0.1f;
			// Also plays the TweenScale on the tween's object; that component must exist or this
			// line throws.
			TweenScale tweenScale = tweenPosition.gameObject.GetComponent<TweenScale>();
			tweenScale.ResetToBeginning();
			tweenScale.PlayForward();
			break;
		case MOVE.HIDE:
			// Slides off from -215 to -500, after which OnFinishedMove deactivates the board.
			tweenPosition.from = new Vector3(0, -215f, 0);
			tweenPosition.to = new Vector3(0, -500f, 0);
			tweenPosition.duration = 0.1f;
			break;
		}
		tweenPosition.ResetToBeginning();
		tweenPosition.PlayForward();
	}

	// 即時終わり
	public void Finish()
	{
		// Completes the current line immediately.
		twText.Finish();
	}
	
	#region イベント通知
	/// テキストタイプ終了時の処理
	public void OnFinishedTypewrite()
	{
		if (waitTextFinished)
		{
			nextCursor.gameObject.SetActive(true);
			waitTextFinished = false;
			if (onFinishedTypewrite != null)
			{
				onFinishedTypewrite();
				// The callback is cleared after the call, so it must be set again for each line. A
				// handler that sets itself again from inside this call is removed.
				onFinishedTypewrite = null;
			}
		}
	}

	// テキストボックス移動終了時の処理
	public void OnFinishedMove()
	{
		if (currentMoveMode == MOVE.HIDE)
		{
			gameObject.SetActive(false);
		}
	}
	#endregion
}
