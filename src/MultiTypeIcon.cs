/*
 * Shows a bonus item as one of three icon kinds, a character card, an equipment piece or a generic
 * item, picked by item category. Init hides all three, enables the matching one and sets whether
 * taps are handled. A tap goes to onTapIcon when set, otherwise to the handler for the visible
 * icon kind. AddOnTapToShowDetail fills those per-kind handlers with navigation to a detail scene
 * and recomputes tap eligibility from the category, so it needs the data set by Init first.
 */
using UnityEngine;
using Commons;
using System;

public class MultiTypeIcon : MonoBehaviour
{
	public Action<BonusData.Item> onTapCharIcon;
	public Action<BonusData.Item> onTapAccsIcon;
	public Action<BonusData.Item> onTapItemIcon;
	public Action<BonusData.Item> onTapIcon;
	public Action<BonusData.Item> onLongTapIcon;

	[SerializeField] CharacterIconBase charIcon;
	[SerializeField] AccessoryIconBase accsIcon;
	[SerializeField] ItemIcon itemIcon;

	internal BonusData.Item data;
	bool isTapable = false;

    public void Init(BonusData.Loaders loaders, BonusData.Item data, bool isTapable=false)
	{
		this.data = data;
		this.isTapable = isTapable;
		// The long-tap component is enabled exactly when taps are handled.
		GetComponent<LongTap>().enabled = isTapable;

		charIcon.gameObject.SetActive(false);
		accsIcon.gameObject.SetActive(false);
        itemIcon.gameObject.SetActive(false);

		switch (data.category) {
		case BonusData.ITEMCATEGORY.CARD:
			var chara = MonoSingleton<DataManager>.instance.GetCharacter (data.mid);
			charIcon.gameObject.SetActive(true);
			// If the master character is missing, the icon is shown but left uninitialized.
			if (chara != null) {
				// Skill-type characters take their rarity from the bonus item's skill_rare instead
				// of from master data.
				charIcon.Init(new CharacterIconBase.Data {
					mid = data.mid,
					attr = chara.attr,
					rare = chara.type != MasterData.Character.TYPE.SKILL ? chara.rare : data.skill_rare,
					awake = 0
				}, loaders.iconAsset, null);
			}
			break;
		
		case BonusData.ITEMCATEGORY.EQUIPMENT:
			var equip = MonoSingleton<DataManager>.instance.GetEquipment (data.mid);
			accsIcon.gameObject.SetActive(true);
			if (equip != null) {
				accsIcon.Init(new AccessoryIconBase.Data {
					mid = data.mid,
					rare = equip.rare,
					awake = 0
				}, loaders.accsAsset, null);
			}
			break;
        
		default:
			itemIcon.gameObject.SetActive(true);
			// Every other category, including coins and stamps, goes to the item icon, with the
			// master id narrowed to int.
			itemIcon.Init(loaders.itemAsset, data.category, data.type, (int)data.mid);
			break;
		}
	}

	public void OnTap()
	{
		if( !isTapable ) return;

		// A general onTapIcon takes priority over the per-kind handlers, which are checked in
		// character, equipment, item order.
		if (onTapIcon != null) {
			onTapIcon(data);
		} else if (charIcon.gameObject.activeSelf && onTapCharIcon != null) {
			onTapCharIcon(data);
		} else if (accsIcon.gameObject.activeSelf && onTapAccsIcon != null) {
			onTapAccsIcon(data);
		} else if (itemIcon.gameObject.activeSelf && onTapItemIcon != null) {
			onTapItemIcon(data);
		}
	}

	public void OnLongTap()
	{
		if( !isTapable ) return;

		if (onLongTapIcon != null) {
			onLongTapIcon(data);
			return;
		}
	}
	
	public void AddOnTapToShowDetail( bool isDisableToTap=false )
	{
		// Coin, gran and title items open no detail view, so taps are turned off for them.
		var disableCategory = new BonusData.ITEMCATEGORY[]{
			BonusData.ITEMCATEGORY.COIN,
			BonusData.ITEMCATEGORY.GRAN,
			BonusData.ITEMCATEGORY.TITLE,
		};

		// This overwrites the isTapable set by Init and switches the long-tap component in the
		// same assignment.
		GetComponent<LongTap> ().enabled = isTapable = ! isDisableToTap &&
		                                               Array.IndexOf (disableCategory, data.category) == -1;

		onTapCharIcon = (iconData)=>{
			// Skill-type characters open the skill book detail by skillid; other characters open
			// the character detail by master id.
			if(MonoSingleton<DataManager>.instance.GetCharacter(iconData.mid).type == MasterData.Character.TYPE.SKILL)
			{
				// From the skill book detail scene, the new detail replaces the current scene
				// instead of being stacked on it; every handler below follows this pattern.
				if (MonoSingleton<SceneManager>.instance.CurrentSceneId == SceneId.SkillBookDetail) {
					MonoSingleton <SceneManager>.instance.SwapCurrentScene (SceneId.SkillBookDetail,new SkillBookDetail.Param(iconData.skillid, null, false, false) );
				} else {
					MonoSingleton <SceneManager>.instance.AddScene (SceneId.SkillBookDetail,new SkillBookDetail.Param(iconData.skillid, null, false, false) );
				}
			}
			else
			{
				// キャラクター詳細
				if (MonoSingleton<SceneManager>.instance.CurrentSceneId == SceneId.SkillBookDetail) {
					MonoSingleton<SceneManager>.instance.SwapCurrentScene(SceneId.CharacterDetail,new CharacterDetailData.BootParam(){ mid = iconData.mid, isMaster = true });
				} else {
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail,new CharacterDetailData.BootParam(){ mid = iconData.mid, isMaster = true  });
				}
			}
		};
		
		onTapAccsIcon = (iconData)=>{
			// 装備詳細
			if (MonoSingleton<SceneManager>.instance.CurrentSceneId == SceneId.SkillBookDetail) {
				MonoSingleton<SceneManager>.instance.SwapCurrentScene(SceneId.AcceDetail,new AcceDetail.BootParam(){ mid = iconData.mid, isMaster = true });
			} else {
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail,new AcceDetail.BootParam(){ mid = iconData.mid, isMaster = true  });
			}
		};
		
		onTapItemIcon = (iconData)=>{
         	if (iconData.category == BonusData.ITEMCATEGORY.CHATSTAMP) 
			{
				if (MonoSingleton<SceneManager>.instance.CurrentSceneId == SceneId.SkillBookDetail) {
					MonoSingleton<SceneManager>.instance.SwapCurrentScene(SceneId.ChatStampDetail,new ChatStampDetail.BootParam( iconData.mid));
				} else {
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.ChatStampDetail,new ChatStampDetail.BootParam( iconData.mid));
				}
			}
         	else if (iconData.category == BonusData.ITEMCATEGORY.MULTISKILL)
            {
                if (MonoSingleton<SceneManager>.instance.CurrentSceneId == SceneId.SkillBookDetail) {
                    // The multi-skill detail receives the raw master id rather than a parameter
                    // object.
                    MonoSingleton<SceneManager>.instance.SwapCurrentScene(SceneId.MultiSkillDetail, iconData.mid);
                } else {
                    MonoSingleton<SceneManager>.instance.AddScene(SceneId.MultiSkillDetail, iconData.mid);
                }
            }
         	else
			{
				// アイテム詳細
		     	if (MonoSingleton<SceneManager>.instance.CurrentSceneId == SceneId.SkillBookDetail) {
		     		MonoSingleton<SceneManager>.instance.SwapCurrentScene(SceneId.ItemDetail,new ItemDetail.BootParam( (int)iconData.mid, iconData.announce_flg, string.Empty));
		     	} else {
		     		MonoSingleton<SceneManager>.instance.AddScene(SceneId.ItemDetail,new ItemDetail.BootParam( (int)iconData.mid, iconData.announce_flg, string.Empty));
		     	}
		    }
        };
    }

    internal void SetActiveAwakeMark(bool isEnable)
    {
        // Both icon kinds get the same setting, whichever one is visible.
        accsIcon.enableAwakeMark = charIcon.enableAwakeMark = isEnable;
    }
}
