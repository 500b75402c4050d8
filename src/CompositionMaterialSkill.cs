/*
 * Fills a fixed row of skill slots from a character's two skill lists, and leaves every slot
 * untouched when the character is null.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スキル素材選択結果.
/// </summary>
public class CompositionMaterialSkill : MonoBehaviour {
	/** スキル欄. */
	public List<CompositionSkills>	items;
	/** 虹線. */
	public UISprite					lineSprite;

	// 初期化.
	public void Init( CompositionData.Char ch ) {
		if ( ch == null ) {
			return;
		}
		// 先にスキル、後にアビリティ.
		for ( int i = 0; i < items.Count; i++ ) {
			if ( i < ch.pskills.Count ) {
				items[i].data = ch.pskills[i];
			} else {
				// Example: with 3 pskills, slot 4 reads skills[1], and any slot past both lists
				// gets null.
				int i2 = i - ch.pskills.Count;
				if ( i2 < ch.skills.Count ) {
					items[i].data = ch.skills[i2];
				} else {
					items[i].data = null;
				}
			}
		}
	}
}
