/*
 * Top page of the story book: the button objects named "MainBtn" and "EventBtn" open the caption
 * view in main-story or event-story mode, and taps on objects with any other name do nothing.
 */
using UnityEngine;

/// <summary>
/// ブックのトップビュー.
/// </summary>
public class StoryBookTopView : StoryBookView
{
	// Awake.
	private void Awake()
	{
		this.viewTitle = Localization.Get("BOOK_STORY");
	}

	// 選択時.
	public void OnSelect(GameObject obj)
	{
		switch (obj.name)
		{
			case "MainBtn":
				this.storyBook.ShowCaptionView(StoryBook.MODE.MAINSTORY);
				break;
			case "EventBtn":
				this.storyBook.ShowCaptionView(StoryBook.MODE.EVENTSTORY);
				break;
		}
	}

	private void OnEnable()
	{
		//ビューが開かれたとき、すべてのロングタップのスケールを元に戻す。
		Commons.LongTap[] longtaps = this.GetComponentsInChildren<Commons.LongTap>();
		foreach (Commons.LongTap longtap in longtaps)
		{
			// Resets every LongTap in the view to full scale each time it opens.
			longtap.transform.localScale = Vector3.one;
		}
	}
}
