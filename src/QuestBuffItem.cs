/*
 * Shows one quest buff item's effect as a localized multiplier label with a matching status icon,
 * looked up from item master data by id.
 */
using UnityEngine;

public class QuestBuffItem : MonoBehaviour {

	public UILabel text;
	public UISprite icon;

	public void SetBuff(long mid) {
		MasterData.Item data = DataManager.instance.getItemData(mid);
		// An unknown id, or an effect type not listed below, leaves the label and icon unchanged.
		if(data != null) {
			switch(data.ef_type) {
			case MasterData.ITEM_EFFECT.DROP_UP:
				// ef_value is in hundredths, so a stored 150 is formatted as 1.5.
				text.text = Localization.Format("QST_DROP_MULTIPUL_FORMAT", (float)data.ef_value / 100.0f);
				icon.spriteName = "battle_chara_status_atk_up_4_w44h26";
				break;
			case MasterData.ITEM_EFFECT.EXPERIENCE_UP:
				text.text = Localization.Format("QST_EXP_MULTIPUL_FORMAT", (float)data.ef_value / 100.0f);
				icon.spriteName = "battle_chara_status_atk_up_4_w44h26";
				break;
			case MasterData.ITEM_EFFECT.BUFF_ATK:
				text.text = Localization.Format("QST_ATK_MULTIPUL_FORMAT", (float)data.ef_value / 100.0f);
				icon.spriteName = "battle_chara_status_atk_up_4_w44h26";
				break;
			case MasterData.ITEM_EFFECT.BUFF_DEF:
				text.text = Localization.Format("QST_DEF_MULTIPUL_FORMAT", (float)data.ef_value / 100.0f);
				icon.spriteName = "battle_chara_status_def_up_4_w44h26";
				break;
			case MasterData.ITEM_EFFECT.BUFF_AGI:
				text.text = Localization.Format("QST_AGI_MULTIPUL_FORMAT", (float)data.ef_value / 100.0f);
				icon.spriteName = "battle_chara_status_agi_up_4_w44h26";
				break;
			}
		}
	}

}
