/*
 * Shows one row of the alchemy list: a book's icon, skill name, type sprite, event marker and a
 * selected/owned counter. Taps on plus, minus, the icon or the skill are forwarded to callbacks
 * set by the owning screen. Init stores the data and Redraw rebuilds the visuals from it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AlchemyBook : MonoBehaviour {
	public CharacterIcon cicon;
	public UISprite eventSprite;
	public UISprite attrSprite;
	public UISprite typeSprite;
	public UILabel nameLabel;
	public UILabel descLabel;
	public UILabel countLabel;
	public UISprite selectSprite;

	[HideInInspector] public int select = 0;

	public delegate void OnClickButtonCallback(AlchemyBook book, int num);
	public OnClickButtonCallback onClickButtonCallback = null;
	public delegate void OnClickCallback(AlchemyBook book);
	public OnClickCallback onClickSkillCallback = null;
	public OnClickCallback onClickIconCallback = null;

	public AlchemyBookData data;
	public CharacterIconAsset iconAsset;
	public List<Commons.LongTap> buttons = new List<Commons.LongTap>();

	[HideInInspector] public List<EventDelegate> onSelect = new List<EventDelegate>();

	public void Init(AlchemyBookData data = null, CharacterIconAsset asset = null) {
		this.data = data;
		this.iconAsset = asset;

		cicon.onClickCallback = OnIconClick;
		cicon.onSelect = onSelect;
		Redraw();
	}

	public void Redraw() {
		var icd = new CharacterIcon.Data(data);
		// カウントは外部で処理する
		icd.select = 0;
		cicon.Init(icd, iconAsset);

		if (data.skill != null) {
			attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName (data.skill.attr);
			CommonAtlasSprite.AttrInfo attr = CommonAtlasSprite.GetAttrInfo (data.skill.attr);
			nameLabel.text = data.skill.name;
            descLabel.text = data.table_name;
            typeSprite.spriteName = data.type == CompositionData.BOOKTYPE.ABILITY
                ? "common_ability_info_name"
                : "common_skill_info_name";
            typeSprite.MakePixelPerfect();
        }
		eventSprite.gameObject.SetActive(data.tid != 0);

		UpdateCounter ();
	}

	/// <summary>
	/// The row never changes data.select itself; the callback is expected to. Plus fires only while
	/// select is below num, and minus only while select is above 0. For example, at 2/2 a plus
	/// press does nothing.
	/// </summary>
	public void OnPressButton(GameObject go) {
		int num = 0;
		if (go.name == "plus") {
			if (data.select < data.num) {
				num = 1;
			}
		} else if (go.name == "minus") {
			if (data.select > 0) {
				num = -1;
			}
		}
		if (num == 0) {
			return;
		}

		if (onClickButtonCallback != null) {
			onClickButtonCallback(this, num);
		}

		EventDelegate.Execute (onSelect);
		UpdateCounter();
	}

	public void UpdateCounter() {
		// Shows the count as "selected/owned", highlighted in yellow with the group colour when at
		// least one copy is picked.
		countLabel.text = string.Format ("{0}/{1}", data.select, data.num);
		if (data.select > 0) {
			countLabel.color = Color.yellow;
			selectSprite.color = data.color;
			selectSprite.gameObject.SetActive (true);
		} else {
			countLabel.color = Color.white;
			selectSprite.gameObject.SetActive (false);
		}
		// A locked book (flock nonzero) disables both buttons and greys the icon. IsDisable
		// reports this, and the screen uses it to ignore presses.
		foreach (var button in buttons) {
			button.isEnabled = (data.flock == 0);
		}

		cicon.SetDisable (data.flock != 0);
	}

	void OnIconClick(CharacterIcon icon) {
		if (onClickIconCallback != null) {
			onClickIconCallback(this);
		}
	}

	public void OnSkillClick() {
		if (onClickSkillCallback != null) {
			onClickSkillCallback (this);
		}
	}

	public void SetDisable(bool disable) {
		cicon.SetDisable(disable);
	}

	public bool IsDisable() {
		return cicon.IsDisable();
	}
}
