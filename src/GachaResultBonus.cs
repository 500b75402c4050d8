/*
 * Fills the added-reward panel with one icon per bonus item, plus the main and sub messages.
 * IconTapHandler serves two roles. Called with exec false, it only reports whether an item's
 * category has a detail screen; Init passes that result to each icon. Called with exec true from a
 * tap, it opens that screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaResultBonus : MonoBehaviour
{
	[System.Serializable]
	public class BonusIconUI {
		public MultiTypeIcon icon;
		public UILabel numLabel;
	}

	[SerializeField]
	private UITable table;
	[SerializeField]
	private UILabel msgMain;
	[SerializeField]
	private UILabel msgSub;
	[SerializeField]
	private List<BonusIconUI> icons = new List<BonusIconUI>();

	public void Init(GachaData.AddBonus addBonus, BonusData.Loaders loaders)
	{
		// Icons beyond the item count are hidden, and items beyond the icon count are not shown.
		for(int i = 0; i < this.icons.Count; i++) {
			var iconUI = this.icons[i];
			MultiTypeIcon icon = iconUI.icon;
			if(i < addBonus.items.Count) {
				icon.gameObject.SetActive(true);
				var tap = this.IconTapHandler(addBonus.items[i], false);
				icon.Init(loaders, addBonus.items[i], tap);
				icon.onTapIcon = this.OnTapIcon;

				iconUI.numLabel.text = addBonus.items[i].comment;
			} else {
				icon.gameObject.SetActive(false);
			}
		}

		this.msgMain.text = addBonus.msgMain;
		this.msgSub.text = addBonus.msgSub;
	}

	/// <summary>
	/// Called by GachaResult.OnClickDone when the panel is made visible, to lay the table out.
	/// </summary>
	public void OnActivate()
	{
		this.table.Reposition();
	}

	private void OnTapIcon(BonusData.Item data)
	{
		this.IconTapHandler(data, true);
	}

	private bool IconTapHandler(BonusData.Item item, bool exec)
	{
		bool tap = true;
		switch(item.category) {
		case BonusData.ITEMCATEGORY.ITEM:
			if(exec) {
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.ItemDetail, new ItemDetail.BootParam((int)item.mid, false));
			}
			break;

		case BonusData.ITEMCATEGORY.CARD:
			// A card of type 1 opens the skill book detail by skillid; any other card opens the
			// character detail by mid.
			if(item.type == 1) {
				if(exec) {
					SkillBookDetail.Param param = new SkillBookDetail.Param(item.skillid);
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, param);
				}
			} else {
				if(exec) {
					CharacterDetailData.BootParam param = new CharacterDetailData.BootParam();
					param.mid = item.mid;
					param.isMaster = true;
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
				}
			}
			break;

		case BonusData.ITEMCATEGORY.EQUIPMENT:
			if(exec) {
				AcceDetail.BootParam param = new AcceDetail.BootParam();
				param.mid = item.mid;
				param.isMaster = true;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
			}
			break;

		case BonusData.ITEMCATEGORY.SKILL:
			if(exec) {
				SkillBookDetail.Param param = new SkillBookDetail.Param(item.skillid);
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, param);
			}
			break;

		// Categories without a detail screen return false and do nothing when tapped.
		default:
			tap = false;
			break;
		}
		return tap;
	}

}
