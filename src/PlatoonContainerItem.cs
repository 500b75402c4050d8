/*
 * Shows one party member's icon with a label that steps through eight stat and name views, moving
 * one view forward per changeStatus call.
 */
using UnityEngine;

public class PlatoonContainerItem : MonoBehaviour {
	[SerializeField] CharacterIconBase chara;
	[SerializeField] UILabel label;
	/// <summary>
	/// Index into STATUS_VIEWTYPE; it keeps its value across setup calls.
	/// </summary>
	int type = 0;
	QuestData.Char character;
	MasterData.Character cmaster;

	enum STATUS_VIEWTYPE {
		LV,
		ATK,
		DEF,
		HP,
		SPD,
		SLOTNUM,
		NAME,
		RARE,
		/// <summary>
		/// Count sentinel: type wraps back to 0 on reaching it.
		/// </summary>
		MAX,

	}

	public void setup(QuestData.Char data, CharacterIconAsset asset) {
		character = data;

		// A null character hides the whole slot, and the label is left untouched.
		gameObject.SetActive (data != null);
		if (data == null) {
			return;
		}

		chara.Init (data, asset, null);
		cmaster = MonoSingleton<DataManager>.instance.GetCharacter (data.mid);

		// Passing false redraws the current view without advancing it.
		changeStatus (false);
	}


	public void changeStatus(bool isChange = true) {
		if (isChange) {
			type++;
			if (type >= (int)STATUS_VIEWTYPE.MAX) {
				type = 0;
			}
		}

		if (character == null || cmaster == null) {
			label.text = string.Empty;
			return;
		} 

		// Parsing the number's string gives the enum member with that value; for example, 3 gives
		// HP.
		switch ((STATUS_VIEWTYPE)System.Enum.Parse (typeof(STATUS_VIEWTYPE), type.ToString ())) {
		case STATUS_VIEWTYPE.LV:
			// The bracket codes are NGUI color tags that draw the value in black; level 12 of 40
			// shows the localized prefix followed by 12/40.
			label.text = string.Format (Localization.Get ("CMN_LV") + " [000000FF]{0}/{1}[-]"
				, character.level
				, character.levelmax
			);
			break;
		case STATUS_VIEWTYPE.ATK:
			label.text = string.Format (Localization.Get ("CMN_ATK") + " [000000FF]{0}[-]"
				, character.atk
			);
			break;
		case STATUS_VIEWTYPE.DEF:
			label.text = string.Format (Localization.Get ("CMN_DEF") + " [000000FF]{0}[-]"
				, character.def
			);
			break;
		case STATUS_VIEWTYPE.HP:
			label.text = string.Format (Localization.Get ("CMN_HP") + " [000000FF]{0}[-]"
				, character.hp
			);
			break;
		case STATUS_VIEWTYPE.SPD:
			label.text = string.Format (Localization.Get ("CMN_AGI") + " [000000FF]{0}[-]"
				, character.agi
			);
			break;
		case STATUS_VIEWTYPE.SLOTNUM:
			label.text = string.Format (Localization.Get ("CMN_SLOT_COUNT") + " [000000FF]{0}[-]"
				, character.skslot
			);
			break;
		case STATUS_VIEWTYPE.NAME:
			label.text = string.Format ("[000000FF]{0}[-]"
				, cmaster.name
			);
			break;
		case STATUS_VIEWTYPE.RARE:
			label.text = string.Format ("[000000FF]{0}[-]"
				, cmaster.name
			);
			break;
		}
	}

}
