/*
 * A plate showing a skill's attribute, rarity and name, whose tap passes that skill to
 * onClickSkillDetail.
 */
using UnityEngine;

public class CharacterDetailBaseSkillPlate : MonoBehaviour {

	/// <summary>
	/// スキル詳細タップ時の処理
	/// </summary>
	internal System.Action<MasterData.Skill2> onClickSkillDetail;

	[SerializeField]
	private UISprite attrSprite;
	[SerializeField]
	private UISprite raritySprite;
	[SerializeField]
	private UILabel nameLabel;
	private MasterData.Skill2 data;

	/// <summary>
	/// Null hides the parts and disables any LongTap on the same object, so an empty plate does not
	/// respond to long taps.
	/// </summary>
	public void Init(MasterData.Skill2 data) {
		this.data = data;
		if(data != null) {
			attrSprite.gameObject.SetActive(true);
			attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName(data.attr);
			raritySprite.gameObject.SetActive(true);
			raritySprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(data.rare);
			nameLabel.gameObject.SetActive(true);
			nameLabel.text = data.name;
		} else {
			attrSprite.gameObject.SetActive(false);
			raritySprite.gameObject.SetActive(false);
			nameLabel.gameObject.SetActive(false);
		}

		Commons.LongTap lt = this.GetComponent<Commons.LongTap>();
		if(lt != null) {
			lt.isEnabled = (data != null);
		}
	}

	/// <summary>
	/// タップ時の処理
	/// </summary>
	public void OnTap() {
		// data is null here when Init was given null.
		if(onClickSkillDetail != null) {
			onClickSkillDetail(data);
		}
	}
}
