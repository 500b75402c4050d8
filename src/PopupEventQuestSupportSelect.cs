/*
 * Shows the support users of an event quest in a scroll list and records the one the player picks.
 * The list is built only on the first Ready; later calls just report readiness through
 * onFinishedInit. Selecting a row stores the user on the parent's area data and moves to the next
 * popup, while the detail button opens that user's profile.
 */
using UnityEngine;

using System.Collections.Generic;

using Quest = QuestData;

using System;
using System.Linq;

public class PopupEventQuestSupportSelect : QuestPopup {

	public EventQuestArea parent;

	public GameObject userPrefab;

	public List<QuestData.SupportUser> contents = new List<QuestData.SupportUser>();

	public UIScrollView scrollView;

	bool isFinishedSetting;

	public override void Ready()
	{
		if (!isFinishedSetting) {
			QuestData.EventQuestData evarea = parent.GetQuestData();
			CreateUserList(evarea);
			InsertIntoScrollView(evarea);

			isFinishedSetting = true;
		}
		
		if (null != onFinishedInit) {
			onFinishedInit(!nextFlag?next:prev, this, nextFlag);
		}
	}

	void CreateUserList(QuestData.EventQuestData evarea)
	{
		contents.Clear();
		foreach (QuestData.SupportUser suser in evarea.users) {
			contents.Add(suser);
		}
	}


	void InsertIntoScrollView(QuestData.EventQuestData evarea)
	{
		UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
		content.ResetAll();
		
		scrollView.restrictWithinPanel = true;
		content.onInitializeItem = OnInitializeItem;
		content.minIndex = 0;
		// The index range covers every user, while at most seven row objects are created; with 20
		// users, maxIndex is 19 and rows 0 to 6 are filled now.
		content.maxIndex = evarea.users.Count - 1;
		
		int end = System.Math.Min(contents.Count, 7);
		for (int i=0; i<end; ++i) {
			GameObject obj = NGUITools.AddChild(scrollView.gameObject, userPrefab);
			OnInitializeItem(obj, 0, i);
		}
		
		content.SortBasedOnScrollMovement();
		scrollView.ResetPosition();
	}


	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		QuestSupportUser usre = obj.GetComponent<QuestSupportUser>();
		
		usre.Init (parent.GetLoaders().iconAsset, contents[realIdx]);
		
		// The handlers are bound by method name, so OnSelect and OnDetail must keep these names;
		// the row itself is passed as their argument.
		EventDelegate del = new EventDelegate ();
		del.target = this;
		del.methodName = "OnSelect";
		del.parameters [0].obj = usre;
		EventDelegate.Add (usre.onSelect, del);
		
		del = new EventDelegate ();
		del.target = this;
		del.methodName = "OnDetail";
		del.parameters [0].obj = usre;
		EventDelegate.Add (usre.onDetail, del);
	}
	
	void OnSelect(QuestSupportUser user)
	{
		QuestData.EventArea evarea = parent.GetAreaData();
		evarea.selectedUser = user.data;
		parent.NextPopup(this);
	}
	
	void OnDetail(QuestSupportUser user)
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, user.data.uid);
	}

	void OnSelected()
	{
		parent.NextPopup(this);
	}
}
