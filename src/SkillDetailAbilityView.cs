/*
 * Fills the ability panel of a skill detail screen and adds the rows of material and character
 * icons below it. Init first builds two lists that share one index: one holds a rarity and level
 * entry and the other holds a description text. Entry i belongs to the level toggle numbered i +
 * 1. Init then picks a starting level, sizes the description area for one or two rows of toggles,
 * and stacks the icon rows in iconScrollGrid. OnClickToggleButton reads those same lists, so it
 * only gives results after Init has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillDetailAbilityView : MonoBehaviour
{
	[SerializeField] private UIScrollView iconScrollView;
	[SerializeField] private UIGrid iconScrollGrid;
	[SerializeField] private GameObject iconScrollPrefab;
	[SerializeField] private List<UIToggle> toggleBtnList = new List<UIToggle>();
	[SerializeField] private UIScrollView abiDescScrollView;
	[SerializeField] private UIScrollBar abiDescScrollBar;
	[SerializeField] private UILabel abiDescLabel;
	[SerializeField] private GameObject abiDescBg_s;
	[SerializeField] private GameObject abiDescBg_l;
	[SerializeField] private UISprite abilityRarity;
	[SerializeField] private UILabel abilityLevelLabel;
	[SerializeField] private GameObject toggleBtnLine1to5;
	[SerializeField] private GameObject toggleBtnLine6to10;
	[SerializeField] private GameObject releaseMaterialPrefab;

	private SkillDetailData.Detail data;
	private CharacterIconAsset iconAsset;

    /// <summary>
    /// Parallel to abilityRareAndLevelList. Index i holds the description text of the entry at the
    /// same index there.
    /// </summary>
    private List<string> abilityDescList = new List<string>();
    private List<Dictionary<string, object>> abilityRareAndLevelList = new List<Dictionary<string, object>>();

    private const string KEY_ABILITY_RARITY = "rare";
    private const string KEY_ABILITY_LEVEL = "level";
    private const int TOGGLE_LINE_BUTTON_NUM = 5;
    private const float ABI_DESC_SCROLL_PANEL_HEIGHT_S = 280.0f;
    private const float ABI_DESC_SCROLL_PANEL_HEIGHT_L = 340.0f;

    public void Init(SkillDetailData.Detail data, CharacterIconAsset asset, ItemIconAsset itemAsset, CharacterIconBase.OnClickCallback charaCallback, CharacterIconBase.OnClickCallback bookCallback)
	{
		this.data = data;
		iconAsset = asset;

        // Clearing both lists stops a repeated Init from adding to the entries of an earlier call.
        if(this.abilityDescList.Count > 0)
        {
            abilityDescList.Clear();
        }
        if (this.abilityRareAndLevelList.Count > 0)
        {
            abilityRareAndLevelList.Clear();
        }
        
        for(int j = 0; j < data.abilities.Count; j++)
        {
            AddLists(data.abilities[j]);
        }
        //要素の配置をできる限りDBの登録順に揃えたいからReverseする
        if (this.abilityDescList.Count > 0)
        {
            abilityDescList.Reverse();
        }
        if (this.abilityRareAndLevelList.Count > 0)
        {
            abilityRareAndLevelList.Reverse();
        }
        // If the skill has no ability levels but its master has effect info, the master becomes
        // the only entry (index 0). It therefore shows under level 1. It is added after the
        // reversal, which does not matter for a single entry.
        if (data.abilities.Count == 0 && data.master.info.Count > 0)
        {
            AddLists(data.master);
        }
        // The layout depends only on the ability count. For example, 7 abilities is more than 5,
        // so the two-row toggle layout is used.
        ResizeAbilityDescArea(data.abilities.Count);

		//素材消費系スキルの場合、レベル切替ボタンを非表示にする
		if (data.rel_materials.Count > 0	)
		{
			HideRestOfAllToggles();
		}

        // With no ability levels there is nothing to switch between, so the toggle row and the
        // level label are hidden.
        if (data.abilities.Count == 0)
        {
            HideRestOfAllToggles();
        }

        // Clamps the starting level to the range 1 to 10 (two rows of five). Out-of-range values
        // fall back to 1. Example: master.level 4 gives 4, while 0 or 12 gives 1.
        int plus_level = 1 > data.master.level || data.master.level > TOGGLE_LINE_BUTTON_NUM*2 ? 1 : data.master.level;
        changeAbilityDesc(plus_level);

        for (int i = 0; i < toggleBtnList.Count; i++)
        {
            toggleBtnList[i].startsActive = false;
        }
        // toggleBtnList must hold at least plus_level toggles, or this indexing throws.
        toggleBtnList[plus_level - 1].startsActive = true;

        StandbyShowingAbilityDescriptions();

		// Release materials take precedence. The evolution and limit material rows are built only
		// when there are no release materials.
		if (data.rel_materials.Count > 0)
		{
			GameObject obj = NGUITools.AddChild(iconScrollGrid.gameObject, releaseMaterialPrefab);
			ReleaseMaterials sample = obj.GetComponent<ReleaseMaterials>();
			sample.Init(itemAsset, data.rel_materials);
		}
		else
		{
			if (data.evo_materials.Count > 0)
			{
				GameObject scrollView = NGUITools.AddChild(iconScrollGrid.gameObject, iconScrollPrefab);
				SkillDetailHorizontalScrollViewPrefab script = scrollView.GetComponent<SkillDetailHorizontalScrollViewPrefab>();
				script.Init(Localization.Get("BOOK_SKILL_PROSSESSION_MAT1"), data.evo_materials, iconAsset, bookCallback);
			}

			if (data.limit_materials.Count > 0)
			{
				GameObject scrollView = NGUITools.AddChild(iconScrollGrid.gameObject, iconScrollPrefab);
				SkillDetailHorizontalScrollViewPrefab script = scrollView.GetComponent<SkillDetailHorizontalScrollViewPrefab>();
				script.Init(Localization.Get("BOOK_SKILL_PROSSESSION_MAT2"), data.limit_materials, iconAsset, bookCallback);
			}
		}

		// The character row is always added last. Only its heading changes when the skill consumes
		// release materials.
		string textOnTopOfEquipments = Localization.Get("BOOK_ABILITY_FIRST_CHARA");

		if (data.rel_materials.Count > 0)
		{
			textOnTopOfEquipments = Localization.Get("BOOK_SKILL_PROSSESSION_CHARA");
		}

		GameObject charaListv = NGUITools.AddChild(iconScrollGrid.gameObject, iconScrollPrefab);
		SkillDetailHorizontalScrollViewPrefab scriptt = charaListv.GetComponent<SkillDetailHorizontalScrollViewPrefab>();
		scriptt.Init(textOnTopOfEquipments, data.chars, iconAsset, charaCallback);

		// The grid is laid out before the scroll view resets, so the reset measures the stacked
		// rows in their final positions.
		iconScrollGrid.Reposition();
		iconScrollView.ResetPosition();
    }

    /// <summary>
    /// Abilitiesがある場合とMasterに直接効果が入力されている場合とをDictionary&Listに格納する
    /// </summary>
    private void AddLists(MasterData.Skill2 skill2data)
    {
        // The rarity and level are stored as boxed values under fixed keys. changeAbilityDesc
        // unboxes them with (int) casts.
        Dictionary<string, object> listOfAbilityAttribute = new Dictionary<string, object>()
        {
            { KEY_ABILITY_RARITY, skill2data.rare },
            { KEY_ABILITY_LEVEL, skill2data.level },
        };
        abilityRareAndLevelList.Add(listOfAbilityAttribute);

        //一つのLvのアビリティに複数の効果がある場合は別々の行に記載する。
        string eachLvDescText = string.Empty;
        // GetSkillInfo is called with 1-based indexes. Example: two info entries produce two
        // lines, each ending in a newline, trailing one included.
        for (int j = 0; j < skill2data.info.Count; j++)
        {
            eachLvDescText += skill2data.GetSkillInfo(j + 1) + System.Environment.NewLine;
        }
        abilityDescList.Add(eachLvDescText);
    }

	/// <summary>
	/// Hides only the first toggle row and the level label. The second row keeps whatever state
	/// ResizeAbilityDescArea gave it.
	/// </summary>
	private void HideRestOfAllToggles()
	{
		toggleBtnLine1to5.SetActive(false);
		abilityLevelLabel.gameObject.SetActive(false);
	}

    private void changeAbilityDesc(int abi_level)
    {
        // Toggle numbers are 1-based. An index past the list clears the level label and the
        // description, but it leaves the rarity sprite unchanged.
        int index = abi_level - 1;
        if (index < abilityRareAndLevelList.Count)
        {
            // The "_l" suffix is appended to the sprite name that CommonAtlasSprite returns for
            // this rarity.
            abilityRarity.spriteName = CommonAtlasSprite.SkillRareSpriteName((int)abilityRareAndLevelList[index][KEY_ABILITY_RARITY]) + "_l";
            abilityLevelLabel.text = string.Format("Lv.{0}", (int)abilityRareAndLevelList[index][KEY_ABILITY_LEVEL]);
        }
        else
        {
            abilityLevelLabel.text = string.Empty;
        }
        if (index < abilityDescList.Count)
        {
            abiDescLabel.text = abilityDescList[index];
        }
        else
        {
            abiDescLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// With more than five levels, the small background is shown and the first row moves up to y 30
    /// to make room for the second row. The panel also shrinks to 280 high. With five or fewer, the
    /// large background, a first row at y -30, and a 340-high panel clipped 30 lower are used.
    /// </summary>
    private void ResizeAbilityDescArea(int num_of_levels)
    {
        if (num_of_levels > TOGGLE_LINE_BUTTON_NUM)
        {
            abiDescBg_s.SetActive(true);
            abiDescBg_l.SetActive(false);
            toggleBtnLine1to5.transform.localPosition = new Vector3(toggleBtnLine1to5.transform.localPosition.x, 30.0f, toggleBtnLine1to5.transform.localPosition.z);
            toggleBtnLine6to10.SetActive(true);
            UIPanel panel = this.abiDescScrollView.GetComponent<UIPanel>();

            panel.SetRect(abiDescScrollView.transform.localPosition.x, -70.0f, this.abiDescScrollView.panel.width, ABI_DESC_SCROLL_PANEL_HEIGHT_S);
            panel.baseClipRegion = new Vector4(0.0f, 0.0f, panel.width, ABI_DESC_SCROLL_PANEL_HEIGHT_S);
        }
        else
        {
            abiDescBg_s.SetActive(false);
            abiDescBg_l.SetActive(true);
            toggleBtnLine1to5.transform.localPosition = new Vector3(toggleBtnLine1to5.transform.localPosition.x, -30.0f, toggleBtnLine1to5.transform.localPosition.z);
            toggleBtnLine6to10.SetActive(false);
            UIPanel panel = this.abiDescScrollView.GetComponent<UIPanel>();

            panel.SetRect(abiDescScrollView.transform.localPosition.x, -98.0f, this.abiDescScrollView.panel.width, ABI_DESC_SCROLL_PANEL_HEIGHT_L);
            panel.baseClipRegion = new Vector4(0.0f, -30.0f, panel.width, ABI_DESC_SCROLL_PANEL_HEIGHT_L);
        }
    }

    /// <summary>
    /// Refits the label collider to the new text and scrolls the description back to its top with
    /// the bar at 0.
    /// </summary>
    private void StandbyShowingAbilityDescriptions()
    {
        abiDescLabel.ResizeCollider();
        abiDescScrollView.ResetPosition();
        abiDescScrollBar.value = 0.0f;
    }

    /// <summary>
    /// The toggle's GameObject name must be an integer string. For example, "3" shows the entry at
    /// index 2, and a non-numeric name makes int.Parse throw.
    /// </summary>
    public void OnClickToggleButton(GameObject obj)
    {
        changeAbilityDesc(int.Parse(obj.name));
        StandbyShowingAbilityDescriptions();
    }
}
