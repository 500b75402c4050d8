using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The world map's chapter plate: shows the chapter the map stopped at (number, title, completion);
/// a tap on it hands that chapter to onClick. Hidden while the map moves.
/// </summary>
public class QuestChapterSelector : MonoBehaviour
{
	[SerializeField] UILabel chapterName;
	[SerializeField] UILabel chapterTitle;
	[SerializeField] UILabel completeRate;
	[SerializeField] GameObject clearMark;

	public Action<QuestData.ChapterSummary> onClick;

	List<QuestData.ChapterSummary> chapters = new List<QuestData.ChapterSummary>();
	QuestData.ChapterSummary selected;

	/// <summary>Takes the chapters and selects the one of initChapterId (else the first), shown.</summary>
	public void Init(List<QuestData.ChapterSummary> chapters, int initChapterId)
	{
		this.chapters = chapters;
		var first = chapters.Find(c => c.id == initChapterId);
		if (first == null && chapters.Count > 0) first = chapters[0];
		if (first != null) Show(first); else Hide();
	}

	public void Show(QuestData.ChapterSummary chapter)
	{
		selected = chapter;
		gameObject.SetActive(true);
		if (chapterName != null) chapterName.text = chapter.cname;
		if (chapterTitle != null) chapterTitle.text = chapter.title;
		if (completeRate != null) completeRate.text = string.Format("{0}%", (int)(chapter.complete * 100));
		if (clearMark != null) clearMark.SetActive(chapter.clear != QuestData.CLEARTYPE.NONE);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>True when the plate is up and shows that chapter.</summary>
	public bool IsShow(QuestData.ChapterSummary chapter)
	{
		return gameObject.activeSelf && selected == chapter;
	}

	public QuestData.ChapterSummary GetSelected()
	{
		return selected;
	}

	/// <summary>Shows the selected chapter's clear mark appearing, then calls onFinished (after a second).</summary>
	public void StartClearMarkAnimation(Action onFinished)
	{
		gameObject.SetActive(true);
		if (clearMark != null) clearMark.SetActive(true);
		StartCoroutine(CoFinish(onFinished));
	}

	IEnumerator CoFinish(Action onFinished)
	{
		yield return new WaitForSeconds(1f);
		if (onFinished != null) onFinished();
	}

	/// <summary>Tap on the plate.</summary>
	public void OnClick()
	{
		if (selected != null && onClick != null) onClick(selected);
	}
}
