/*
 * A single tappable ability entry: Init fills or blanks its sprites and label from a skill, and a
 * tap is forwarded to onTap along with the item itself.
 */
using UnityEngine;

public class CharacterDetailAbilitySelectItem : MonoBehaviour
{

	public delegate void OnTapCallback (CharacterDetailAbilitySelectItem item);

	public OnTapCallback onTap;

	[SerializeField]
	private UISprite plate;
	[SerializeField]
	private UISprite rarity;
	[SerializeField]
	private UILabel name;
	[SerializeField]
	private UISprite selected;
	[SerializeField]
	private BoxCollider collider;
	private CharacterDetailData.Skill data;

	/// <summary>
	/// Selection is the selected sprite's active state. Without that sprite, setting does nothing
	/// and reading returns false.
	/// </summary>
	public bool Selected {
		set {
			if (selected != null) {
				selected.gameObject.SetActive (value);
			}
		}

		get {
			return selected != null && selected.gameObject.activeSelf;
		}
	}

	public CharacterDetailData.Skill Data {
		get {
			return data;
		}
	}

	/// <summary>
	/// A null skill hides every part and disables the collider, so the empty slot cannot be tapped.
	/// A skill shows them, adds the _l suffix to the plate and rarity sprite names, and marks the
	/// entry selected when the skill is used.
	/// </summary>
	public void Init (CharacterDetailData.Skill data)
	{
		this.data = data;
		if (data != null) {
			if (collider != null) {
				collider.enabled = true;
			}
			plate.gameObject.SetActive (true);
			plate.spriteName = CommonAtlasSprite.GetAbilityPlateName (data.master.attr) + "_l";
			rarity.gameObject.SetActive (true);
			rarity.spriteName = CommonAtlasSprite.SkillRareSpriteName (data.master.rare) + "_l";
			name.gameObject.SetActive (true);
			name.text = data.master.name;
			if (selected != null) {
				selected.gameObject.SetActive (data.used);
			}
		} else {
			if (collider != null) {
				collider.enabled = false;
			}
			plate.gameObject.SetActive (false);
			rarity.gameObject.SetActive (false);
			name.gameObject.SetActive (false);
			if (selected != null) {
				selected.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Passes this item, so one handler can serve many entries.
	/// </summary>
	public void OnTap ()
	{
		if (onTap != null) {
			onTap (this);
		}
	}
}
