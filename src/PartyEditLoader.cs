/*
 * Popup that shows a party selector for up to five parties read from a raw dictionary, and loads
 * character icons before it becomes visible. Show resets the loader, rebuilds the selector,
 * converts each non-empty party and queues its member icons, then starts the load. OnLoadAsset
 * then opens the popup and hands the loaded assets to the selector. Select closes the popup with
 * the selector's current index as a string and back closes it with an empty string, while taps on
 * skills, accessories or characters open the skill panel or detail scenes.
 */
using System.Collections.Generic;
using UnityEngine;

//
// パーティ編集シーン
//
public class PartyEditLoader : UIPopup
{
	[SerializeField] AssetBundleLoader loader;
	[SerializeField] GameObject selectorContainer;
	[SerializeField] GameObject selectorPrefab;
	[SerializeField] UILabel partyNo;
	[SerializeField] PartyEditSkillPanel skillPanel;

	CharacterIconAsset iconAsset;
	Commons.PartySelector.Data psData;
	Commons.PartySelector.Data.Party psPartyData;
	Commons.PartySelector partySelector;
	PartyData.Parties dataparties = new PartyData.Parties();
	public Commons.PartySelector.Data.Party partyData = null;
	UIPopup.Callback onClose;

	/// <summary>
	/// The error-level Obsolete attribute blocks the base Show at compile time, so callers must use
	/// the overload that takes the party dictionary.
	/// </summary>
	[System.Obsolete("cannot use this function.", true)]
	public override void Show(UIPopup.Callback callback) {}
	
	void Awake()
	{
		// Hooked here so that the selector's skill highlight is cleared when the skill panel
		// finishes closing.
		skillPanel.onClose = OnCloseSkillPanel;
	}

	public virtual void Show(IDictionary<string, object> data, UIPopup.Callback callback, int index = 0)
	{
		onClose = callback;
		partyData = null;
		// The icon asset is created once and reused across Show calls; only the loader is cleared.
		if(iconAsset == null) {
			iconAsset = new CharacterIconAsset(loader);
		}
		loader.Clear();
		// A selector left from an earlier Show is destroyed so that only one exists under the
		// container.
		if(partySelector != null) {
			Object.DestroyImmediate(partySelector.gameObject);
		}
		partySelector = NGUITools.AddChild(selectorContainer, selectorPrefab).GetComponent<Commons.PartySelector>();
		partySelector.activeOnly = true;
		partySelector.onChange = OnChangePartyCallback;
		partySelector.onTapCharSkills = OnTapCharSkills;
		partySelector.onTapAccessary = OnTapAccessory;
		partySelector.onTapCharacter = OnTapCharacter;
		// Up to 5 parties are read; null is passed as the icon asset because icons are queued
		// separately below.
		dataparties.Init(loader, data, 5, null);
		psData = new Commons.PartySelector.Data();
		foreach(PartyData.Party party in dataparties.parties) {
			// Empty parties are skipped, so the selector's indexes count only non-empty parties,
			// not the original party numbers.
			if(party.is_empty) {
				continue;
			}
			Commons.PartySelector.Data.Party psparty = new Commons.PartySelector.Data.Party();
			PartyEdit.SetPartySelectorPartyData(psparty, party);
			psData.parties.Add(psparty);
			foreach(PartyData.Char c in party.chars) {
				// A mid of 0 marks an empty slot and is not queued for loading.
				if(c.mid != 0) {
					iconAsset.AddLoadMasterId(c.mid);
				}
			}
		}
		partySelector.AddAssets(loader, psData, 0);
		loader.Load(true);
	}

	public void OnLoadAsset()
	{
		base.Show(onClose);
		partySelector.OnLoadAssets(loader, psData);
	}


	//-- callback -------------------------------------

	public void OnChangePartyCallback(int index, Commons.PartySelector.Data.Party party)
	{
		if (string.IsNullOrEmpty(party.name)) {
			// An unnamed party falls back to a localized party-number format filled in with its
			// pid.
			partyNo.text = Localization.Format("BTL_PARTY_NO_FORMAT", party.pid);
		}
		else {
			partyNo.text = party.name;
		}
	}

	public void OnPressChange()
	{
		partySelector.OnTapSwitch();
	}

	public void OnPressSelect()
	{
		// パーティセレクタ終了.
		partyData = partySelector.GetCurrentPartyData();
		string sended = partySelector.CurrentIndex.ToString();

		// partyData is read before the selector is destroyed and can still be read after Close.
		// The field is cleared so a later Show does not try to destroy the selector again.
		Object.DestroyImmediate(partySelector.gameObject);
		partySelector = null;
		Close(sended);
	}

	public void OnPressBackKey()
	{
		Close(string.Empty);
	}

	// スキルタップ
	void OnTapCharSkills(bool isDown, Commons.PartySelector.Data.Char data)
	{
		// 開く
		if(isDown) {
			skillPanel.Show(data.abilis, data.skills);
		}
		else {
			skillPanel.Hide();
		}
	}
	void OnCloseSkillPanel()
	{
		partySelector.ResetSkillsSelected();
	}

	// アクセサリータップ
	void OnTapAccessory(int mid, string eid, int pid, int pos)
	{
		// エクイップIDが取れてる場合のみ有効.
		if(string.IsNullOrEmpty(eid) || eid == "0") {
			return;
		}


		// This is reached only with a real equip id; an empty or "0" eid means no accessory, and
		// nothing opens.
		AcceDetail.BootParam param = new AcceDetail.BootParam();
		param.eid = eid;
		
		SceneManager sceneManager = MonoSingleton<SceneManager>.instance;
		sceneManager.AddScene(SceneId.AcceDetail, param);
	}

	void OnTapCharacter(int mid, string cid)
	{
		// An empty or "0" cid is an empty slot, so no detail scene opens.
		if(string.IsNullOrEmpty(cid) || cid == "0") {
			return;
		}

		CharacterDetailData.BootParam param = new CharacterDetailData.BootParam();
		param.mid = mid;
		param.cid = cid;
		
		SceneManager sceneManager = MonoSingleton<SceneManager>.instance;
		sceneManager.AddScene(SceneId.CharacterDetail, param);
	}

	//パッシブスキル変更時はパネルの更新をする
	public void OnChangeCharacterAbility(object obj)
	{
		// Anything other than a CharacterDetailData.Detail is ignored.
		CharacterDetailData.Detail detail_obj = obj as CharacterDetailData.Detail;
		
		if (detail_obj != null)
		{
			partySelector.ChangeCharacterAbility(detail_obj);
		}
	}
}
