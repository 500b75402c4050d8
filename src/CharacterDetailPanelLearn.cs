/*
 * Runs a three-page guide that walks through evolving the character's recommended skills with
 * skill books. It uses recommends[2], then [1], then [0], so at least three entries are needed.
 * The page indicator toggles and page list are rebuilt on each activation. Centering on a page
 * fires OnCenter, which alone updates the current index, the selected toggle and the arrows.
 */
using Commons;
using System;
using System.Collections.Generic;
using System.Linq;

public class CharacterDetailPanelLearn : CharacterDetailPanel
{
	[Serializable]
	public class PageInfo
	{
		public CharacterIconBase book;

		public CharacterIconBase chara;

		public CharacterDetailPlate skill1;

		public CharacterDetailPlate skill2;

		public CharacterDetailPlate target;

		public LongTap button;

		public UILabel msgLabel;
	}

	[UnityEngine.SerializeField]
	private UIScrollView scrollView;

	[UnityEngine.SerializeField]
	private UICenterOnChild centerOnChild;

	[UnityEngine.SerializeField]
	private UIGrid pageGrid;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject togglePrefab;

	[UnityEngine.SerializeField]
	private ArrowButton prevArrow;

	[UnityEngine.SerializeField]
	private ArrowButton nextArrow;

	[UnityEngine.SerializeField]
	private CharacterDetailPlate targetSkill;

	[UnityEngine.SerializeField]
	private List<PageInfo> pageInfos = new List<PageInfo>();

	private List<UnityEngine.GameObject> pages = new List<UnityEngine.GameObject>();

	private List<UIToggle> pageToggles = new List<UIToggle>();

	private int currentIndex;

	private void Awake()
	{
		centerOnChild.onCenter = OnCenter;
	}

	public override void OnActive()
	{
		// The target plate shows recommends[0], the final skill of the chain.
		targetSkill.skill = detailData.recommends[0].master;
		List<CharacterDetailData.RecommendSkill> recommends = detailData.recommends;
		PageInfo pageInfo = pageInfos[0];
		pageInfo.chara.Init(detailData, charAsset);
		pageInfo.book.Init(recommends[2], charAsset);
		pageInfo.skill1.skill = recommends[2].master;
		pageInfo.button.gameObject.SetActive(recommends[2].info != null);
		pageInfo.msgLabel.text = $"スキルブックをキャラクターに合成させることでスキルを習得！まずは\n「{recommends[2].master.name}」を習得させてみよう！";
		// The second page has no button: it only shows two copies of recommends[2] combining into
		// recommends[1].
		pageInfo = pageInfos[1];
		pageInfo.chara.Init(detailData, charAsset);
		pageInfo.book.Init(recommends[2], charAsset);
		pageInfo.skill1.skill = recommends[2].master;
		pageInfo.skill2.skill = recommends[2].master;
		pageInfo.target.skill = recommends[1].master;
		pageInfo.msgLabel.text = $"「{recommends[2].master.name}」を習得したキャラクターにもう一度同じスキルブックを合成しよう！\n「{recommends[1].master.name}」に進化！";
		pageInfo = pageInfos[2];
		pageInfo.chara.Init(detailData, charAsset);
		pageInfo.book.Init(recommends[1], charAsset);
		pageInfo.skill1.skill = recommends[1].master;
		pageInfo.skill2.skill = recommends[1].master;
		pageInfo.button.gameObject.SetActive(recommends[1].info != null);
		pageInfo.target.skill = recommends[0].master;
		pageInfo.msgLabel.text = $"「{recommends[1].master.name}」を習得したキャラクターに同じスキルのスキルブックを合成させよう！\n「{recommends[0].master.name}」完成！より強力なスキルの作り方は図鑑を確認しよう！";
		// Old toggles are destroyed and the lists cleared, so repeated activations do not stack
		// duplicates.
		NGUITools.DestroyChildren(pageGrid.transform);
		pages.Clear();
		pageToggles.Clear();
		int childCount = centerOnChild.transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			pages.Add(centerOnChild.transform.GetChild(i).gameObject);
			UnityEngine.GameObject gameObject = NGUITools.AddChild(pageGrid.gameObject, togglePrefab);
			// Each toggle is named by its page index, which OnTapPageToggle parses back to pick a
			// page.
			gameObject.name = i.ToString();
			UIToggle component = gameObject.GetComponent<UIToggle>();
			pageToggles.Add(component);
		}
		pageGrid.Reposition();
		scrollView.UpdatePosition();
		currentIndex = 0;
		centerOnChild.CenterOn(pages[currentIndex].transform);
	}

	/// <summary>
	/// Only the objects named "1" and "3" lead to the quest panel. They select recommends[2] and
	/// recommends[1]; any other name does nothing.
	/// </summary>
	public void OnPressQuest(UnityEngine.GameObject go)
	{
		if (go.name == "1")
		{
			recommendInfo = detailData.recommends[2];
			parent.ChangePanel("quest");
		}
		else if (go.name == "3")
		{
			recommendInfo = detailData.recommends[1];
			parent.ChangePanel("quest");
		}
	}

	public void OnTapPrev()
	{
		// currentIndex is not changed here; it updates when centering finishes and OnCenter runs.
		int num = currentIndex - 1;
		if (0 <= num)
		{
			centerOnChild.CenterOn(pages[num].transform);
		}
	}

	public void OnTapNext()
	{
		int num = currentIndex + 1;
		if (num < pages.Count)
		{
			centerOnChild.CenterOn(pages[num].transform);
		}
	}

	public void OnTapPageToggle(UnityEngine.GameObject obj)
	{
		centerOnChild.CenterOn(pages[int.Parse(obj.name)].transform);
	}

	private void OnCenter(UnityEngine.GameObject obj)
	{
		// Objects that are not pages leave the index unchanged, but the arrows are still
		// refreshed.
		int num = pages.IndexOf(obj);
		if (0 <= num)
		{
			currentIndex = num;
			pageToggles[currentIndex].value = true;
		}
		UpdateArrow();
	}

	/// <summary>
	/// On three pages, index 0 hides the previous arrow and index 2 hides the next arrow.
	/// </summary>
	private void UpdateArrow()
	{
		prevArrow.SetActive(currentIndex > 0);
		nextArrow.SetActive(currentIndex < pages.Count - 1);
	}
}
