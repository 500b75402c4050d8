/*
 * Shows a character's stat numbers and experience progress. There are two UIParams groups: current
 * stats and maximum stats. A master entry shows only its master stats in the maximum group, and
 * hides the current group and the experience bar. Any other entry fills both groups from the
 * detail data and shows experience toward the next level.
 */
using System;
using UnityEngine;

public class CharacterDetailViewParam : MonoBehaviour
{
	[Serializable]
	private class UIParams
	{
		[SerializeField]
		private UITable baseTable;

		[SerializeField]
		private UILabel hpLabel;

		[SerializeField]
		private UILabel atkLabel;

		[SerializeField]
		private UILabel defLabel;

		[SerializeField]
		private UILabel agiLabel;

		/// <summary>
		/// Writes the four labels, then activates and repositions the group's table, so calling
		/// Init always makes the group visible.
		/// </summary>
		internal void Init(int hp, int atk, int def, int agi)
		{
			hpLabel.text = hp.ToString();
			atkLabel.text = atk.ToString();
			defLabel.text = def.ToString();
			agiLabel.text = agi.ToString();
			Show();
		}

		internal void Show()
		{
			// The table is activated before Reposition so the layout runs on a visible object.
			baseTable.gameObject.SetActive(true);
			baseTable.Reposition();
		}

		internal void Hide()
		{
			baseTable.gameObject.SetActive(false);
		}
	}

	[SerializeField]
	private GameObject expGroup;

	[SerializeField]
	private UILabel nextExp;

	[SerializeField]
	private UISlider expSlider;

	[SerializeField]
	private UIParams uiParams;

	[SerializeField]
	private UIParams uiMaxParams;

	[SerializeField]
	private UITable parameterTable;

	public void Init(AssetBundleLoader loader, CharacterDetailData.Detail data)
	{
		MasterData.Character character = MonoSingleton<DataManager>.instance.GetCharacter(data.mid);
		if (data.isMaster)
		{
			uiParams.Hide();
			uiMaxParams.Init(character.hp, character.atk, character.def, character.agi);
			expGroup.SetActive(false);
		}
		else
		{
			uiParams.Init(data.b_hp, data.b_offense, data.b_defense, data.b_agility);
			uiMaxParams.Init(data.max_hp, data.max_offense, data.max_defense, data.max_agility);
			expGroup.gameObject.SetActive(true);
			// Below maxlevel, nextexprate is read as a percentage, so 45 sets the slider to 0.45.
			// At max level the label shows "-" and the bar is full.
			if (data.level < data.maxlevel)
			{
				nextExp.text = data.nextexp.ToString();
				expSlider.value = data.nextexprate / 100f;
			}
			else
			{
				nextExp.text = "-";
				expSlider.value = 1f;
			}
		}
		// The outer table is repositioned last, after either branch has toggled its groups.
		parameterTable.Reposition();
	}
}
