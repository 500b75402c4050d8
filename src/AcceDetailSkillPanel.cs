/*
 * Fills a skill panel for one accessory from its skill masters, sorted by id and capped at
 * MAX_SKILL_INFOS entries, each paired with a tab toggle. Init caches each skill's rarity and name
 * together with a joined description, hides the toggles that have no skill, then shows entry 0. A
 * tab click takes its index from the clicked object's name, swaps the texts, and resets the scroll
 * so the new text starts at the top.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AcceDetailSkillPanel : MonoBehaviour {

	[SerializeField]
	private UISprite skillRarity;

	[SerializeField]
	private UILabel skillName;

	[SerializeField]
	private UILabel skillDesc;

	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UIScrollBar scrollBar;

	[SerializeField]
	private List<UIToggle> awakeToggleButtons = new List<UIToggle>();

	private const string KEY_SKILL_RARITY = "rare";

	private const string KEY_SKILL_NAME = "name";

	/// <summary>
	/// awakeToggleButtons must hold at least this many toggles, since the hiding loop indexes up to
	/// MAX_SKILL_INFOS - 1.
	/// </summary>
	private int MAX_SKILL_INFOS = 5;

	private List<Dictionary<string, object>> skillRareAndNameList = new List<Dictionary<string, object>>();

	private List<string> skillDescList = new List<string>();

	private const int RARITY_S_GOD = 65;

	public void Init(long acceMid)
	{
		var accessorySkill2List = MonoSingleton<DataManager>.instance.GetAccessorySkill2List(acceMid);
		var num = 0;
		foreach (var item in accessorySkill2List.OrderBy((MasterData.Skill2 s) => s.id))
		{
			if (num >= this.MAX_SKILL_INFOS)
			{
				break;
			}
			this.skillRareAndNameList.Add(new Dictionary<string, object>
			{
				{
					"rare",
					item.rare
				},
				{
					"name",
					item.name
				}
			});
			var text = string.Empty;
			// Info lines are numbered from 1 for GetSkillInfo, and each line is followed by a
			// newline.
			for (var i = 0; i < item.info.Count; i++)
			{
				text = text + item.GetSkillInfo(i + 1) + Environment.NewLine;
			}
			this.skillDescList.Add(text);
			num++;
		}
		// Hides the toggles past the last filled entry; for example, three skills hide toggles 3
		// and 4.
		for (var j = this.skillDescList.Count; j < this.MAX_SKILL_INFOS; j++)
		{
			this.awakeToggleButtons[j].gameObject.SetActive(false);
		}
		var equipment = MonoSingleton<DataManager>.instance.GetEquipment(acceMid);
		// For rarity 65 every toggle is hidden, but the text for entry 0 is still shown below.
		if (equipment != null && equipment.rare == RARITY_S_GOD)
		{
			for (var k = 0; k < this.awakeToggleButtons.Count; k++)
			{
				this.awakeToggleButtons[k].gameObject.SetActive(false);
			}
		}
		this.changeSkillDesc(0);
	}

	public void OnClickTabButton(GameObject obj)
	{
		// The tab GameObject's name must be integer text equal to its index; any other name makes
		// int.Parse throw.
		this.changeSkillDesc(int.Parse(obj.name));
		this.standbyShowingSkillDescriptions();
	}

	private void changeSkillDesc(int awake_num)
	{
		// An index past the cached lists hides the rarity sprite and clears the texts instead of
		// throwing.
		if (awake_num < this.skillRareAndNameList.Count)
		{
			this.skillRarity.gameObject.SetActive(true);
		    // The rarity was stored boxed as object, so it is unboxed back to int here.
		    skillRarity.spriteName = CommonAtlasSprite.SkillRareSpriteName((int)skillRareAndNameList[awake_num]["rare"], false);
			this.skillName.text = (this.skillRareAndNameList[awake_num]["name"] as string);
		}
		else
		{
			this.skillRarity.gameObject.SetActive(false);
			this.skillName.text = string.Empty;
		}
		if (awake_num < this.skillDescList.Count)
		{
			this.skillDesc.text = this.skillDescList[awake_num];
		}
		else
		{
			this.skillDesc.text = string.Empty;
		}
	}

	/// <summary>
	/// Call this after the description text changes, so the collider and scroll position match the
	/// new text.
	/// </summary>
	public void standbyShowingSkillDescriptions()
	{
		this.skillDesc.ResizeCollider();
		this.scrollView.ResetPosition();
		this.scrollBar.value = 0f;
	}

}
