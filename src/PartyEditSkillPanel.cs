/*
 * Slide-in panel listing a character's abilities and skills. Show fills every item slot, padding
 * missing entries with null, and plays the tween forward. Hide plays it back, and only when that
 * reverse finishes does OnFinishedTween deactivate the object and call onClose; isEnable tells the
 * two tween directions apart.
 */
using System.Collections.Generic;
using UnityEngine;

// スキルタップで、開きスキル詳細を表示するための専用パネル
public class PartyEditSkillPanel : MonoBehaviour
{
	public delegate void OnCloseCallback();
	public OnCloseCallback onClose;
	[SerializeField] TweenPosition tweenPos;
	bool isEnable;
	[SerializeField] List<PartyEditSkillPanelItem> abiliItems = new List<PartyEditSkillPanelItem>();
	[SerializeField] List<PartyEditSkillPanelItem> skillItems = new List<PartyEditSkillPanelItem>();

	// セットアップして開く.
	public void Show(List<MasterData.Skill2> abilis, List<MasterData.Skill2> skills)
	{
		isEnable = true;
		for(int i = 0; i < abiliItems.Count; ++i) {
			// Slots beyond the list length get null, which the item draws as an empty ability or
			// skill.
			abiliItems[i].Setup(i >= abilis.Count ? null : abilis[i]);
		}
		for(int i = 0; i < skillItems.Count; ++i) {
			skillItems[i].Setup(i >= skills.Count ? null : skills[i]);
		}
		gameObject.SetActive(true);
		tweenPos.PlayForward();
	}

	// 閉じる.
	public void Hide()
	{
		// Repeated Hide calls do not restart the reverse tween once it is already closing.
		if(isEnable) {
			isEnable = false;
			tweenPos.PlayReverse();
		}
	}

	void OnClick()
	{
		Hide();
	}

	public void OnFinishedTween()
	{
		if(!isEnable) {
			gameObject.SetActive(false);
			if(onClose != null) {
				onClose();
			}
		}
	}
}
