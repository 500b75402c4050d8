/*
 * Shows a chapter title banner with its intro animation, which a tap skips to its end;
 * OnEndAnimation reports completion through onFinished.
 */
using UnityEngine;
using QuestData;

public class QuestChapterTitle : MonoBehaviour {

	public delegate void OnFinishedCallback();
	public OnFinishedCallback onFinished = null;

	[SerializeField]
	private UILabel chapterNoName;
	[SerializeField]
	private UILabel chapterName;
	[SerializeField]
	private UILabel caption;
	[SerializeField]
	private Animation anim;

	public void Show(ChapterSummary data) {
		chapterNoName.text = data.cname;
		chapterName.text = data.title;
		caption.text = data.caption;
		gameObject.SetActive(true);
		anim.Play(anim.clip.name);
	}

	public void OnTap() {
		if(anim.isPlaying) {
			// Setting the clip's time to its length jumps to the final frame.
			anim[anim.clip.name].time = anim.GetClip(anim.clip.name).length;
		}
	}

	public void OnEndAnimation() {
		if(onFinished != null) {
			onFinished();
		}
	}

}
