using System.Collections.Generic;
using MasterData;
using UnityEngine;

/// <summary>
/// One row of a character list in list view: the character's icon, its name and level, and a
/// button per skill it has (a tap on a skill opens it through onClickSkillCallback). The row grows
/// with the number of skills (GetHeight).
/// </summary>
public class CompositionCharItemFrame : MonoBehaviour, IconInterface
{
	public delegate void OnClickCallback(CompositionCharItemFrame frame);
	public delegate void OnClickSkillCallback(CompositionCharItemFrame frame, Skill2 skill);

	/// <summary>Height of a row without skills, and of each skill line.</summary>
	const float BASE_HEIGHT = 160f;
	const float SKILL_HEIGHT = 40f;

	[SerializeField] private CharacterIcon icon;
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UILabel levelLabel;
	[SerializeField] private UILabel secondLabel;
	[SerializeField] private UIGrid skillGrid;
	[SerializeField] private GameObject skillPrefab;

	public OnClickCallback onClickCallback;
	public OnClickCallback onClickLongCallback;
	public OnClickSkillCallback onClickSkillCallback;

	private CharacterListData.Char _data;
	private readonly List<UILabel> skillLabels = new List<UILabel>();
	private readonly List<Skill2> shownSkills = new List<Skill2>();

	/// <summary>Setting data redraws the row with the asset it was last drawn with.</summary>
	public CharacterListData.Char data
	{
		get { return _data; }
		set { Init(value, icon != null ? icon.GetIconAsset() : null); }
	}

	/// <summary>The row's height for data: the base height plus a line per skill and ability.</summary>
	public static float GetHeight(CharacterListData.Char data)
	{
		if (data == null) return BASE_HEIGHT;
		return BASE_HEIGHT + SKILL_HEIGHT * (data.skills.Count + data.pskills.Count);
	}

	public void Init(CharacterListData.Char data, CharacterIconAsset asset)
	{
		_data = data;
		if (icon != null) icon.Init(data, asset);
		if (nameLabel != null) nameLabel.text = data != null ? data.name : string.Empty;
		if (levelLabel != null) levelLabel.text = data != null ? "Lv" + data.level + "/" + data.maxlevel : string.Empty;
		shownSkills.Clear();
		if (data != null)
		{
			shownSkills.AddRange(data.skills);
			shownSkills.AddRange(data.pskills);
		}
		// One label per skill, made from the prefab as needed; spare ones are hidden.
		for (int i = 0; i < shownSkills.Count; i++)
		{
			if (i >= skillLabels.Count)
			{
				var parent = skillGrid != null ? skillGrid.gameObject : gameObject;
				var obj = skillPrefab != null ? NGUITools.AddChild(parent, skillPrefab) : NGUITools.AddChild(parent);
				obj.name = "skill" + i;
				var label = obj.GetComponent<UILabel>() ?? obj.AddComponent<UILabel>();
				skillLabels.Add(label);
			}
			skillLabels[i].gameObject.SetActive(true);
			skillLabels[i].text = shownSkills[i].name;
		}
		for (int i = shownSkills.Count; i < skillLabels.Count; i++) skillLabels[i].gameObject.SetActive(false);
		if (skillGrid != null) skillGrid.Reposition();
	}

	public void SetSecondName(string name)
	{
		if (icon != null) icon.SetSecondName(name);
		if (secondLabel != null) secondLabel.text = name;
	}

	/// <summary>The row's tap, long press and the tap of its skill number index.</summary>
	public void OnClick()
	{
		if (onClickCallback != null) onClickCallback(this);
	}

	public void OnLongTap()
	{
		if (onClickLongCallback != null) onClickLongCallback(this);
	}

	public void OnClickSkill(int index)
	{
		if (onClickSkillCallback != null && index >= 0 && index < shownSkills.Count) onClickSkillCallback(this, shownSkills[index]);
	}

	public void SelectMark(int number, bool flash = false, float time = 1f) { if (icon != null) icon.SelectMark(number, flash, time); }
	public void DeselectMark() { if (icon != null) icon.DeselectMark(); }
	public void Renumber(int number) { if (icon != null) icon.Renumber(number); }
	public bool IsSelected() { return icon != null && icon.IsSelected(); }
	public void SetDisable(bool disable) { if (icon != null) icon.SetDisable(disable); }
	public bool IsDisable() { return icon != null && icon.IsDisable(); }
	public void LockMark(bool on) { if (icon != null) icon.LockMark(on); }
	public void ReSelect() { if (icon != null) icon.ReSelect(); }
	public void Redraw() { Init(_data, icon != null ? icon.GetIconAsset() : null); }
}
