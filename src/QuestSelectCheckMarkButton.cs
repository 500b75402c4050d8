/*
 * Shows one star per mission flag, using the on or off sprite name, and hides any star that has no
 * matching flag.
 */
using UnityEngine;
using System.Collections.Generic;	// List<>

public class QuestSelectCheckMarkButton : MonoBehaviour {
	// Object
	[SerializeField] private List<UISprite>	checkMarks = new List<UISprite>();

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(List<bool> check) {
		for(int i=0; i<this.checkMarks.Count; i++) {
			this.checkMarks[i].gameObject.SetActive(i < check.Count);		// チェックマークの要素数が足りなかったらバグるので、一応true / falseを判定
			// With three marks and two flags, the third mark is hidden and keeps whatever sprite
			// it had.
			if(check.Count >= i+1)	this.checkMarks[i].spriteName = "quest_star_icon_" + (check[i] ? "on" : "off");
		}
	}
}
