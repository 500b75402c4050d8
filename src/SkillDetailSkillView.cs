/*
 * Fills the skill tab of a skill detail screen. It shows the two base skills, character icons
 * padded to five slots, one row per evolution recipe, the attribute mark and the multi-line skill
 * description. Taps on the base skills and on the evolution rows all reach the public onSelect
 * callback through OnSelect, which ignores them while onSelect is null.
 */
using UnityEngine;

public class SkillDetailSkillView : MonoBehaviour
{
	public SkillInfo.OnClickCallback onSelect;
	[SerializeField] private GameObject basePanel;
	[SerializeField] private SkillInfo baseSkill1;
	[SerializeField] private SkillInfo baseSkill2;
	[SerializeField] private UIScrollView charScrollView;
	[SerializeField] private UIGrid charGrid;
	[SerializeField] private GameObject charPrefab;
	[SerializeField] private Commons.LongTap baseButton;
	[SerializeField] private UIScrollView evoScrollView;
	[SerializeField] private UITable evoTable;
	[SerializeField] private GameObject evoPrefab;
   
    [SerializeField] private UIScrollView skillDescScrollView;
    [SerializeField] private UIScrollBar skillDescScrollBar;
    [SerializeField] private UILabel skillDescLabel;
	[SerializeField] private UISprite attrSprite;

	public void Init(SkillDetailData.Detail data, CharacterIconAsset iconAsset, CharacterIconBase.OnClickCallback callback)
	{
		// The base skill button is enabled only when at least two base skills exist. Any skills
		// past the second are not shown.
		if (2 <= data.baseSkills.Count)
		{
			baseButton.isEnabled = true;
			baseSkill1.Init(data.baseSkills[0]);
            baseSkill1.onClick = OnSelect;
			baseSkill2.Init(data.baseSkills[1]);
            baseSkill2.onClick = OnSelect;
		}
		else
		{
			baseButton.isEnabled = false;
		}

		for (int i = 0; i < data.chars.Count; i++)
		{
			GameObject obj = NGUITools.AddChild(charGrid.gameObject, charPrefab);
			CharacterIconBase icon = obj.GetComponent<CharacterIconBase>();
			icon.Init(data.chars[i], iconAsset, null);
			icon.onClickCallback = icon.onLongClickCallback = callback;
		}

		System.Collections.Generic.List<GameObject> blanks = new System.Collections.Generic.List<GameObject>();

		// Pads the grid to five slots. Example: 2 characters add 3 blank copies of the prefab. The
		// blanks take part in charGrid.Reposition and are deactivated only afterwards.
		for (int i = data.chars.Count; i < 5; i++)
		{
			blanks.Add(NGUITools.AddChild(charGrid.gameObject, charPrefab));
		}

		charGrid.Reposition();
		charScrollView.ResetPosition();

		for (int i = 0; i < data.evos.Count; i++)
		{
			GameObject obj = NGUITools.AddChild(evoTable.gameObject, evoPrefab);
			SkillEvoInfo info = obj.GetComponent<SkillEvoInfo>();
            info.onSelect = OnSelect;
			info.Init(data.evos[i], data.id);
		}

		evoTable.Reposition();
		evoScrollView.ResetPosition();

		blanks.ForEach(
			g => 
			{ 
				g.SetActive(false); 
			});
		
		attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName(data.master.attr);
		attrSprite.MakePixelPerfect();

        string descText = string.Empty;
        for (int i = 0; i < data.master.info.Count; i++)
        {
            //一つのLvのスキルに複数の効果がある場合は別々の行に記載する。
            descText += data.master.GetSkillInfo(i + 1) + System.Environment.NewLine;
        }

		// Removes trailing line-feed characters, so the last effect line is not followed by an
		// empty line.
		descText = descText.TrimEnd('\n');
		skillDescLabel.text = descText;
        StandbyShowingSkillDescriptions();
    }

	private void OnSelect(SkillInfo skill)
	{
		if (onSelect != null)
		{
			onSelect(skill);
		}
	}

	public void OnOpenBasePanel()
	{
		basePanel.SetActive(true);
	}

	public void OnCloseBasePanel()
	{
		basePanel.SetActive(false);
	}

    /// <summary>
    /// スキル説明にスクロールバーを表示させるかを判定
    /// </summary>
    private void StandbyShowingSkillDescriptions()
    {
        skillDescLabel.ResizeCollider();
        skillDescScrollView.contentPivot = UIWidget.Pivot.Center;
        skillDescScrollView.ResetPosition();
        // The bar is reset to the top only when the text is at least as tall as the panel, that
        // is, when it can scroll at all.
        if (skillDescLabel.height >= skillDescScrollView.GetComponent<UIPanel>().height)
        {
            skillDescScrollBar.value = 0.0f;
        }
    }
}
