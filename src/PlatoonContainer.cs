/*
 * Shows one party's members in a row of slot items and can advance every slot's stat display
 * together.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlatoonContainer : MonoBehaviour {

	[SerializeField] List<PlatoonContainerItem> party;
	QuestData.Party data;

	public void Init(CharacterIconAsset asset, QuestData.Party _data) {
		data = _data;
		// Slot i shows character i, so the list needs at least as many slots as the party has
		// characters; a null character or mid 0 hides its slot.
		for (int i = 0; i < data.chars.Count; i++) {
			var temp = data.GetChar (i);
			if (temp == null || temp.mid == 0) {
				party [i].setup (null, asset);
			} else {
				party [i].setup (temp, asset);
			}
		}
	}

	public void requestChangeStatus() {
		foreach (var temp in party) {
			temp.changeStatus ();
		}
	}

	public int GetBpt() {
		return (data == null ? 0 : data.bpt);
	}
}
