/*
 * Fills the chapter side panel with the number, caption and title, the completion rate as text and
 * slider, and a description chosen by the chapter's clear state.
 */
using UnityEngine;

public class QuestAreaDetailInfo : MonoBehaviour {
	[System.Serializable]
	public class ChapterDetailUI {
		public UILabel chapterNoName;
		public UILabel title;
		public UILabel compRate;
		public UISlider compSlider;
	}

	#region アタッチインスペクタ
	[SerializeField]
	ChapterDetailUI summary;

	[SerializeField]
	UILabel detailDesc;
	#endregion

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init( QuestData.Chapter data ) {
		SetDetail( summary, data );

		switch( data.clear ){
		// An unknown clear type falls through to the default text, the same as NONE.
		default:
		case QuestData.CLEARTYPE.NONE:
			detailDesc.text = data.masterData.textDefault;
			break;
		case QuestData.CLEARTYPE.NORMAL:
			detailDesc.text = data.masterData.textBad;
			break;
		case QuestData.CLEARTYPE.TRUE:
			detailDesc.text = data.masterData.textGood;
			break;
		}
	}

	private void SetDetail( ChapterDetailUI ui, QuestData.Chapter data ) {
		ui.chapterNoName.text = string.Format( "{0} {1}", data.cname, data.caption );
		ui.title.text = data.title;
		float rate = 0f;
		// A compmax of 0 keeps the rate at 0 and avoids a division by zero. For example, comp 3 of
		// 8 gives 0.375, shown as 37 after truncation.
		if( 0 < data.compmax ){
			rate = (float)data.comp / (float)data.compmax;
		}
		ui.compRate.text  = Localization.Format( "QST_ACHIEVEMENT_RATE_FORMAT", (int)( rate * 100f ), data.comp, data.compmax );
		ui.compSlider.value = rate;
	}
}
