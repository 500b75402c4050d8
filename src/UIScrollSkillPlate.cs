using System.Collections.Generic;
using MasterData;
using UnityEngine;

/// <summary>
/// A scrolling list of skill plates: skills are added, then Setup makes up to numCache reused
/// plate rows (SkillInfo) under scrollContent, each filled with the skill at its list position.
/// Skills the checker marks disabled (not yet discovered) show no name and take no tap; a tap
/// on another plate goes to onSelect.
/// </summary>
public class UIScrollSkillPlate : MonoBehaviour
{
	public UIScrollContent scrollContent;
	[SerializeField] private GameObject platePrefab;

	public SkillInfo.OnClickCallback onSelect;

	private readonly List<Skill2> skills = new List<Skill2>();
	private SkillInfoContainer.SkillChecker checker;

	public int Count { get { return skills.Count; } }

	public void ClearAll()
	{
		skills.Clear();
		if (scrollContent != null) scrollContent.ClearAll();
	}

	public void Add(Skill2 skill)
	{
		skills.Add(skill);
	}

	public void Setup(int numCache, SkillInfoContainer.SkillChecker checker)
	{
		this.checker = checker;
		if (scrollContent == null) return;
		scrollContent.ClearAll();
		scrollContent.minIndex = -(skills.Count - 1);
		scrollContent.maxIndex = 0;
		scrollContent.onInitializeItem = OnInitializeItem;
		int rows = Mathf.Min(numCache, skills.Count);
		for (int i = 0; i < rows; i++)
		{
			var obj = platePrefab != null ? NGUITools.AddChild(scrollContent.gameObject, platePrefab) : NGUITools.AddChild(scrollContent.gameObject);
			obj.name = "plate" + i.ToString("D2");
			if (obj.GetComponent<SkillInfo>() == null) obj.AddComponent<SkillInfo>();
		}
		scrollContent.SortBasedOnScrollMovement();
	}

	void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
	{
		int index = Mathf.Abs(realIndex);
		var plate = go.GetComponent<SkillInfo>();
		if (plate == null) return;
		if (index >= skills.Count)
		{
			plate.Init(null);
			return;
		}
		var skill = skills[index];
		plate.Init(skill);
		bool disable = checker != null && checker.isDisable(skill);
		plate.onClick = disable ? null : OnClickPlate;
		var label = go.GetComponentInChildren<UILabel>();
		if (disable && label != null) label.text = "???";
	}

	void OnClickPlate(SkillInfo plate)
	{
		if (onSelect != null) onSelect(plate);
	}

	// Places the rows again from the top and scrolls back, keeping them (the content's ResetAll empties it for a refill).
	public void ResetPosition()
	{
		if (scrollContent == null) return;
		scrollContent.SortBasedOnScrollMovement();
		var scroll = NGUITools.FindInParents<UIScrollView>(scrollContent.gameObject);
		if (scroll != null) scroll.ResetPosition();
	}
}
