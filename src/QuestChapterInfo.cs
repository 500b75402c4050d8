/*
 * Displays one chapter's summary in a list row, with name, caption, completion bar, percentage and
 * clear mark, and hands the row's data to onClick when clicked.
 */
using UnityEngine;
using QuestData;

public class QuestChapterInfo : MonoBehaviour {

	//インスペクタ参照
	[SerializeField]
	private UILabel chapterNoName;
	[SerializeField]
	private UILabel caption;
	[SerializeField]
	private UILabel title;
	[SerializeField]
	private UISlider complete;
	[SerializeField]
	private UILabel compRate;
	[SerializeField]
	private UISprite typeMark;

	public delegate void OnClickCallback(ChapterSummary data);
	public OnClickCallback onClick = null;

	[HideInInspector]
	public int index = 0;

	private ChapterSummary _data;
	public ChapterSummary data {
		get { return _data; }
		// Setting data refreshes every label, the bar and the clear mark before storing the value;
		// value must not be null.
		set {
			chapterNoName.text = value.cname;
			caption.text = value.caption;
			title.text = value.title;
			complete.value = value.complete;
			// complete is a fraction: 0.756 fills the bar to 0.756 and shows 75%, since the int
			// cast truncates.
			compRate.text = string.Format("{0}%", (int)(value.complete * 100.0f));
			// A secret clear takes priority over the clear type, and CLEARTYPE.NONE hides the
			// mark.
			if(value.isSecretClear) {
				typeMark.spriteName = "quest_clearbar_secret";
				typeMark.gameObject.SetActive(true);
			}
			else {
				switch(value.clear) {
				case CLEARTYPE.NONE:
					typeMark.gameObject.SetActive(false);
					break;
				case CLEARTYPE.NORMAL:
					typeMark.spriteName = "quest_clearbar_normal";
					typeMark.gameObject.SetActive(true);
					break;
				case CLEARTYPE.TRUE:
					typeMark.spriteName = "quest_clearbar_true";
					typeMark.gameObject.SetActive(true);
					break;
				}
			}
			_data = value;
		}
	}

	private void OnClick() {
		if(onClick != null) {
			onClick(_data);
		}
	}

	public UISprite clearMark {
		get { return typeMark; }
	}

}
