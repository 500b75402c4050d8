/*
 * Fills the base detail panel's skill plates from the character master record found by data.mid,
 * and sends every plate tap to the shared skillInfo popup. Skills one and two and the default
 * ability are always filled. The third skill and the latent ability are filled only when hideType
 * does not hide them. Taps on the latent ability plate open the book-style latent view, not the
 * normal skill view.
 */
using System;
using UnityEngine;

public class CharacterDetailViewBase : MonoBehaviour
{
	[SerializeField]
	private CharacterDetailBaseSkillPlate skill1;

	[SerializeField]
	private CharacterDetailBaseSkillPlate skill2;

	[SerializeField]
	private CharacterDetailBaseSkillPlate skill3;

	[SerializeField]
	private CharacterDetailBaseSkillPlate defaultAbility;

	[SerializeField]
	private CharacterDetailBaseSkillPlate potentialAbility;

	public CharacterDetailSkillInfo skillInfo;

	private CharacterDetailData.Detail detailData;

	public void Init(AssetBundleLoader loader, CharacterDetailData.Detail data)
	{
		detailData = data;
		MasterData.Character character = MonoSingleton<DataManager>.instance.GetCharacter(data.mid);
		skill1.Init(MonoSingleton<DataManager>.instance.GetSkill2(character.sk1));
		skill1.onClickSkillDetail = OnClickSkillDetail;
		skill2.Init(MonoSingleton<DataManager>.instance.GetSkill2(character.sk2));
		skill2.onClickSkillDetail = OnClickSkillDetail;
		// Array.IndexOf returns -1 only when hideType is neither ALL nor SKILL_3. For example,
		// LATENT_ABILITY still shows skill 3.
		if (Array.IndexOf(new CharacterDetailData.Detail.HideType[2]
		{
			CharacterDetailData.Detail.HideType.ALL,
			CharacterDetailData.Detail.HideType.SKILL_3
		}, data.hideType) == -1)
		{
			skill3.Init(MonoSingleton<DataManager>.instance.GetSkill2(character.sk3));
		}
		else
		{
			skill3.Init(null);
		}
		// The tap handler is assigned in both branches, so an emptied plate keeps the same
		// callback.
		skill3.onClickSkillDetail = OnClickSkillDetail;
		defaultAbility.Init(MonoSingleton<DataManager>.instance.GetSkill2(character.psk1));
		defaultAbility.onClickSkillDetail = OnClickSkillDetail;
		if (Array.IndexOf(new CharacterDetailData.Detail.HideType[2]
		{
			CharacterDetailData.Detail.HideType.ALL,
			CharacterDetailData.Detail.HideType.LATENT_ABILITY
		}, data.hideType) == -1)
		{
			MasterData.Skill2 skill = MonoSingleton<DataManager>.instance.GetSkill2(character.usk1);
			// The plate is hidden whenever the usk1 lookup yields null, even when hiding is not
			// requested.
			potentialAbility.gameObject.SetActive(skill != null);
			potentialAbility.Init(skill);
		}
		else
		{
			potentialAbility.gameObject.SetActive(false);
			potentialAbility.Init(null);
		}
		potentialAbility.onClickSkillDetail = OnClickLatentSkill;
	}

	public void OnClickSkillDetail(MasterData.Skill2 data)
	{
		// Normal skill detail is shown with null and -1 as the extra arguments.
		skillInfo.Show(data, null, -1);
	}

	public void OnClickLatentSkill(MasterData.Skill2 data)
	{
		skillInfo.ShowBookLatentSkill(data);
	}

	/// <summary>
	/// Closes the shared popup that both tap handlers open.
	/// </summary>
	public void ReleaseLatentSkill()
	{
		skillInfo.OnClickClose();
	}
}
