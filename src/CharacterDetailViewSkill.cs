/*
 * Builds the skill tab. Ability and skill plates are filled by index, and a latent ability group
 * carries enable and release controls plus a booklize button. Toggling the latent ability sends a
 * "card/uskillset/" request with the character's cid, and the response's isselect value updates
 * use_flg and redraws the controls. Abilities change through the AbilityStock scene, whose
 * callback replaces the list, redraws it, and broadcasts the change. The booklize and enable
 * controls count as the player's own only for a non-master entry whose uid matches the player's
 * uid.
 */
using System.Collections.Generic;
using Commons;
using UnityEngine;

public class CharacterDetailViewSkill : MonoBehaviour
{
	[SerializeField]
	private CharacterDetailSkillInfo skillDetailInfo;

	[SerializeField]
	private UITable uiTable;

	[SerializeField]
	private GameObject latentAbilityGroup;

	[SerializeField]
	private CharacterDetailBaseSkillPlate latentAbility;

	[SerializeField]
	private GameObject abilityChangeButton;

	/// <summary>
	/// Plate i shows GetAbility(i) or GetSkill(i), so the number of plates caps how many entries
	/// appear.
	/// </summary>
	[SerializeField]
	private List<CharacterDetailSkillPlate> abilis = new List<CharacterDetailSkillPlate>();

	[SerializeField]
	private List<CharacterDetailSkillPlate> skills = new List<CharacterDetailSkillPlate>();

	[SerializeField]
	private CharacterDetailMultiBooklize multiBooklizePopup;

	[SerializeField]
	private LongTap enableButton;

	[SerializeField]
	private GameObject enableMark;

	[SerializeField]
	private GameObject releasebleMark;

	[SerializeField]
	private GameObject booklizeButton;

	[SerializeField]
	private GameObject latentAbilityLockMask;

	[Header("----- Related to Blank Disposal Operation ----")]
	[SerializeField]
	private UILabel booklizeBtnLabel;

	private CharacterDetailData.Detail detailData;

	private CharacterDetailData.BooklizeData booklizeData;

	private CharacterDetail parent;

	/// <summary>
	/// Collects the master records of used abilities and of each present skill as the plates are
	/// filled.
	/// </summary>
	private List<MasterData.Skill2> masterAbilis = new List<MasterData.Skill2>();

	private List<MasterData.Skill2> masterSkills = new List<MasterData.Skill2>();

	public void Init(AssetBundleLoader loader, CharacterDetailData.Detail data, CharacterDetail p)
	{
		parent = p;
		detailData = data;
		UpdateAbilities(data);
		// A missing skill leaves its plate initialised with null data and index -1.
		for (int i = 0; i < skills.Count; i++)
		{
			CharacterDetailData.Skill skill = data.GetSkill(i);
			if (skill != null)
			{
				skills[i].Init(skill.master, data, i);
				skills[i].onClickSkillDetail = skillDetailInfo.Show;
				masterSkills.Add(skill.master);
			}
			else
			{
				skills[i].Init(null, null, -1);
			}
		}
		// The ability change button appears only when isSelf is set.
		abilityChangeButton.SetActive(data.isSelf);
		UpdateEnableButton();
		latentAbilityGroup.SetActive(detailData.latentSkill != null && detailData.latentSkill.master != null);
		uiTable.Reposition();
		// The booklize label text is picked by isBlankDisposal.
		if (detailData.isBlankDisposal)
		{
			booklizeBtnLabel.text = Localization.Get("CMN_BOOKLIZE_SKILL_FROM_CHARA");
		}
		else
		{
			booklizeBtnLabel.text = Localization.Get("CMN_BOOKLIZE_ITEM_GENERAL_TERM");
		}
	}

	private void UpdateEnableButton()
	{
		// True only for a non-master entry owned by the current player; for example, isMaster
		// false and a matching uid give true.
		bool flag = !detailData.isMaster && detailData.uid == MonoSingleton<DataManager>.instance.playerData.uid;
		booklizeButton.SetActive(flag);
		if (detailData.latentSkill != null && detailData.latentSkill.master != null)
		{
			latentAbility.Init(detailData.latentSkill.master);
			if (flag)
			{
				enableButton.isEnabled = true;
				// Locked shows the releasable mark. The enable mark needs the skill to be unlocked
				// and use_flg set.
				releasebleMark.SetActive(detailData.latentSkill.is_lock);
				enableMark.SetActive(!detailData.latentSkill.is_lock && detailData.latentSkill.use_flg);
			}
			else
			{
				enableButton.isEnabled = false;
				releasebleMark.SetActive(false);
				enableMark.SetActive(false);
			}
		}
		else
		{
			latentAbility.Init(null);
			enableButton.isEnabled = false;
			enableMark.SetActive(false);
		}
		// The lock mask mirrors the releasable mark's own active state, including when the
		// no-latent branch above leaves that mark untouched.
		latentAbilityLockMask.SetActive(releasebleMark.activeSelf);
	}

	public void OnTapBooklizeButton()
	{
		multiBooklizePopup.Show(detailData, parent.bootParam.enableCreateSkillbook);
	}

	public void OnEnableLatentSkill()
	{
		// A locked skill is handed to the parent as a RELEASE event with its skid, and no request
		// is sent.
		if (detailData.latentSkill.is_lock)
		{
			parent.OnSkillDetailEvent(CharacterDetailSkillInfo.EVENT.RELEASE, detailData.latentSkill.skid, null);
			return;
		}
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "card/uskillset/";
		defaultService.onRecieveResponse += OnReceiveSaveResponse;
		defaultService.request.param.Add("cid", detailData.cid);
		// Built-in loading is turned off and a connect overlay is shown instead, which
		// OnReceiveSaveResponse hides.
		defaultService.isLoading = false;
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		ProtocolManager.Request(defaultService);
	}

	public void OnReceiveSaveResponse(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		// Needs status "0" and an isselect value. Then "1" sets use_flg true and any other value
		// sets it false. Otherwise only the overlay is hidden.
		if (service.responseObject.param.TryGetValue("status", out var value) && value.ToString() == "0" && service.responseObject.param.TryGetValue("isselect", out value))
		{
			detailData.latentSkill.use_flg = value.ToString() == "1";
			UpdateEnableButton();
		}
	}

	public void OnTapPotentialAbilityPlate()
	{
		// Does nothing when there is no latent skill; the ownership flag decides what the popup
		// allows.
		if (detailData.latentSkill != null && detailData.latentSkill.master != null)
		{
			bool flag = !detailData.isMaster && detailData.uid == MonoSingleton<DataManager>.instance.playerData.uid;
			skillDetailInfo.ShowLatentSkill(detailData.latentSkill, flag);
		}
	}

	/// <summary>
	/// Closes the popup, then redraws so the marks re-read the current is_lock and use_flg.
	/// </summary>
	public void ReleaseLatentSkill()
	{
		skillDetailInfo.OnClickClose();
		UpdateEnableButton();
	}

	public void OnTapAbilitySelect()
	{
		// AbilityStock receives the cid and OnUpdateAbilities as its callback.
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.AbilityStock, new AbilityStock.Param(detailData.cid, OnUpdateAbilities));
	}

	private void OnUpdateAbilities(List<CharacterDetailData.Skill> abilities)
	{
		// The new list replaces the old one before redrawing, and the updated detail is then sent
		// to all scenes.
		detailData.abilities = abilities;
		UpdateAbilities(detailData);
		MonoSingleton<SceneManager>.instance.SendMessageAll("OnChangeCharacterAbility", detailData);
	}

	private void UpdateAbilities(CharacterDetailData.Detail data)
	{
		for (int i = 0; i < abilis.Count; i++)
		{
			CharacterDetailData.Skill ability = data.GetAbility(i);
			if (ability != null)
			{
				abilis[i].Init(ability.master, data, i);
				abilis[i].onClickSkillDetail = skillDetailInfo.Show;
				// Each plate's select mark follows the ability's used flag.
				abilis[i].SelectMark(ability.used);
				if (ability.used)
				{
					masterAbilis.Add(ability.master);
				}
			}
			else
			{
				abilis[i].Init(null, null, -1);
			}
		}
	}
}
