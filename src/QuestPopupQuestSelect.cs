using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The quest area's first popup: the chosen area's quests as a list; tapping an open quest selects
/// it and moves on to the next popup (support select).
/// </summary>
public class QuestPopupQuestSelect : QuestPopup
{
	[SerializeField] UIScrollView scrollView;
	[SerializeField] GameObject listPrefab;
	[SerializeField] UILabel areaName;

	List<QuestSelectItem> items = new List<QuestSelectItem>();

	QuestArea parent { get { return GetComponentInParent<QuestArea>(); } }

	public override void Ready()
	{
		var area = parent.GetAreaData();
		if (areaName != null) areaName.text = area.name;
		NGUITools.DestroyChildren(scrollView.transform);
		items.Clear();
		foreach (var quest in area.quests)
		{
			var item = NGUITools.AddChild(scrollView.gameObject, listPrefab).GetComponent<QuestSelectItem>();
			item.Init(quest);
			// Locked quests take no tap.
			if (quest.status != QuestData.Quest.STATUS.LOCK)
				item.onClick = OnSelectQuest;
			items.Add(item);
		}
		scrollView.ResetPosition();
		base.Ready();
	}

	/// <summary>The list item at index (in the area's quest order), or null.</summary>
	public QuestSelectItem GetQuestItem(int index)
	{
		return index >= 0 && index < items.Count ? items[index] : null;
	}

	/// <summary>Selects the quest and moves on, as a tap on it would.</summary>
	public void SelectQuest(QuestData.Quest quest)
	{
		parent.GetAreaData().selectedQuest = quest;
		parent.NextPopup(this);
	}

	public void OnSelectQuest(QuestSelectItem item)
	{
		SelectQuest(item.Data);
	}
}
