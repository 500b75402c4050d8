/*
 * Shows a skill detail popup. Three entry points set latent_type and then call _Show, which draws
 * sprites and attribute text, builds tag buttons, highlights tag names in the description and
 * picks one of four button panels. Taps on the panels report TOBOOK, RELEASE or CLOSE through
 * onEvent with the last shown skill id; OPEN is reported when the popup is shown.
 */
using System;
using System.Linq;
using UnityEngine;
using Commons;

public class CharacterDetailSkillInfo : MonoBehaviour {
	public enum LATENTSKILLTYPE{
		NONE,
		RELEASE,
		REFERENCE
	}
	public enum EVENT {
		NONE,
		OPEN,
		CLOSE,
		TOBOOK,
		RELEASE
	}
	public delegate void EventCallback(EVENT ev, int skid, object param);

	[SerializeField] UISprite bgSprite;
	[SerializeField] UISprite typeSprite;
	[SerializeField] UISprite attrSprite;
	[SerializeField] UISprite rareSprite;
	[SerializeField] UILabel nameLabel;
	[SerializeField] UILabel attrLabel;
	[SerializeField] UIScrollView scrollView;
	[SerializeField] UILabel descLabel;
	[SerializeField] UIScrollView tagScrollView;
	[SerializeField] UITable tagTable;
	[SerializeField] GameObject tagButtonPrefab;
	[SerializeField] GameObject userOwnUI;
	[SerializeField] GameObject bookDetailUI;
	[SerializeField] GameObject releaseUI;
	[SerializeField] GameObject nobuttonUI;
	[SerializeField] AssetBundleLoader loader;

	MasterData.Skill2 data;
	CharacterDetailData.BooklizeData booklizeData;
	int slot_index;
	public EventCallback onEvent;

	/// <summary>
	/// Set by the entry point and read by _Show, both for the type sprite and for the panel choice.
	/// </summary>
	LATENTSKILLTYPE latent_type;

	/// <summary>
	/// Release mode is used only when the character is owned and the skill is locked; otherwise the
	/// popup is read-only. A null skill returns without changing anything.
	/// </summary>
	public void ShowLatentSkill(CharacterDetailData.LatentSkill skill, bool isThisCharacterMine) {
		if(skill == null) {
			return;
		}

		if(isThisCharacterMine && skill.is_lock) {
			this.latent_type = LATENTSKILLTYPE.RELEASE;
		}
		else {
			this.latent_type = LATENTSKILLTYPE.REFERENCE;
		}

		_Show(skill.master);
	}

	public void ShowBookLatentSkill(MasterData.Skill2 data) {
		this.latent_type = LATENTSKILLTYPE.REFERENCE;
		_Show(data);
	}

	/// <summary>
	/// With the NONE type, a null detail selects the book-detail panel and a non-null one selects
	/// the owner panel.
	/// </summary>
	public void Show(MasterData.Skill2 data, CharacterDetailData.Detail detail = null, int slot_index = -1) {
		this.latent_type = LATENTSKILLTYPE.NONE;
		_Show(data, detail, slot_index);
	}

	/// <summary>
	/// Show the specified data, detail and slot_index.
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="detail">CharacterDetailData.Detail.</param>
	/// <param name="slot_index">Slot_index.</param>
	private void _Show(MasterData.Skill2 data, CharacterDetailData.Detail detail = null, int slot_index = -1) {
		if( data == null) {
			return;
		}

		this.data = data;

		Color color;
		// The tint depends on whether type is 2, and it is only applied when the color string
		// parses.
		if (ColorUtility.TryParseHtmlString(data.type == 2 ? "#FF00D8C4" : "#00C81AC4" ,out color)) {
			this.bgSprite.color = color;
		}
		if (latent_type == LATENTSKILLTYPE.NONE) {
			this.typeSprite.spriteName = data.type == 2 ? "text_ability_l" : "text_skill_l";
		}
		else {
			this.typeSprite.spriteName = "img_txt_potential_2";
		}
		this.typeSprite.MakePixelPerfect();

		attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName (data.attr);
		attrSprite.MakePixelPerfect ();
		rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName (data.rare, false);
		this.nameLabel.text = data.name;
		NGUITools.DestroyChildren(this.tagTable.transform);
		string text = data.GetInfoStringForDetail();
		// Where is lazy, so the filter over master tags runs again on each of the two loops below.
		var tags = MonoSingleton<DataManager>.instance.GetSkillTags().Where(tag => Array.IndexOf(data.tagIdList, tag.id) != -1);
		foreach (var tag in tags) {
			NGUITools.AddChild(this.tagTable.gameObject, this.tagButtonPrefab).GetComponent<SkillInfoTagButton>().Init(tag);
		}
		// Longer names are replaced first, so a long name is wrapped before any shorter name it
		// contains is processed.
		foreach(var tag in tags.OrderByDescending(tag => tag.name.Length)) {
			text = text.Replace(tag.name, string.Format("[FF8E00]{0}[-]", tag.name));
		}
		// Any attribute outside the six listed cases keeps "-".
		string attr = "-";
		switch (data.attr) {
			case (int)AttrType.FIRE:
				attr = Localization.Get("CMN_ATTR_FIRE_COLOR");
				break;
			case (int)AttrType.WATER:
				attr = Localization.Get("CMN_ATTR_WATER_COLOR");
				break;
			case (int)AttrType.TREE:
				attr = Localization.Get("CMN_ATTR_TREE_COLOR");
				break;
			case (int)AttrType.LIGHT:
				attr = Localization.Get("CMN_ATTR_LIGHT_COLOR");
				break;
			case (int)AttrType.DARK:
				attr = Localization.Get("CMN_ATTR_DRAK_COLOR");
				break;
			case (int)AttrType.COSMOS:
				attr = Localization.Get("CMN_ATTR_GOD_COLOR");
				break;
		}
		this.attrLabel.text = Localization.Format("CHR_DETAIL_ATTR_FORMAT", attr);

		// The latent type takes precedence; only for NONE does the presence of detail decide the
		// panel.
		if (latent_type == LATENTSKILLTYPE.RELEASE) {
			this.userOwnUI.SetActive(false);
			this.bookDetailUI.SetActive(false);
			this.releaseUI.SetActive (true);
			this.nobuttonUI.SetActive(false);
		}
		else if (latent_type == LATENTSKILLTYPE.REFERENCE) {
			this.userOwnUI.SetActive(false);
			this.bookDetailUI.SetActive(false);
			this.releaseUI.SetActive(false);
			this.nobuttonUI.SetActive(true);
		}
		else if (detail == null) {
			this.userOwnUI.SetActive(false);
			this.bookDetailUI.SetActive(true);
			this.releaseUI.SetActive(false);
			this.nobuttonUI.SetActive(false);
		}
		else {
			this.userOwnUI.SetActive(true);
			this.bookDetailUI.SetActive(false);
			this.releaseUI.SetActive(false);
			this.nobuttonUI.SetActive(false);
		}

		// data cannot be null here because of the early return. OPEN fires before the popup is
		// activated and before the description text is set.
		if (onEvent != null && data != null) {
			onEvent(EVENT.OPEN, data.id, null);
		}

		this.gameObject.SetActive(true);
		this.descLabel.text = text;
		// Runs after the text and tag buttons are in place, so the scroll bounds reflect the new
		// content.
		this.scrollView.ResetPosition ();
		this.tagTable.Reposition();
		this.tagScrollView.ResetPosition();

	}

	public void OnClickCollider(){
	}

	public void OnClickBookButton() {
		if (onEvent != null && data != null) {
			onEvent(EVENT.TOBOOK, data.id, null);
		}
	}

	public void OnClickRelease() {
		if (onEvent != null && data != null) {
			onEvent(EVENT.RELEASE, data.id, null);
		}
	}

	/// <summary>
	/// Deactivates first, then reports CLOSE with the id of the last shown skill.
	/// </summary>
	public void OnClickClose() {
		this.gameObject.SetActive(false);
		if (onEvent != null && data != null) {
			onEvent(EVENT.CLOSE, data.id, null);
		}
	}
}
