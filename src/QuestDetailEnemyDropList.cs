/*
 * Shows the drops of one quest monster. Show activates the panel, destroys earlier icons and
 * creates one icon per drop from the prefab. Each icon gets tap handlers that open the matching
 * character, skill book, accessory or item detail scene. The grid is then laid out and the scroll
 * reset, and Hide only deactivates the panel.
 */
using UnityEngine;
using System;

public class QuestDetailEnemyDropList : MonoBehaviour
{
    [SerializeField]
    private UIScrollView scrollView;

    [SerializeField]
    private UIGrid grid;

    [SerializeField]
    private GameObject dropItemIconPrefab;

    public void Show(BonusData.Loaders loaders, QuestData.Monster data)
    {
        gameObject.SetActive(true);

        // Clearing first stops repeated Show calls from stacking icons from earlier monsters.
        NGUITools.DestroyChildren(this.grid.transform);

        foreach(var item in data.drops) {
            var go =  NGUITools.AddChild(this.grid.gameObject, dropItemIconPrefab);
            var icon = go.GetComponent<MultiTypeIcon>();

            // IndexOf returns -1 only for categories outside this array. So coin, gran and title
            // drops get false (no count shown), and every other drop gets true.
            BonusData.ITEMCATEGORY[] skipNumDisp = { BonusData.ITEMCATEGORY.COIN, BonusData.ITEMCATEGORY.GRAN, BonusData.ITEMCATEGORY.TITLE };
            icon.Init(loaders, item, System.Array.IndexOf(skipNumDisp, item.category) == -1);

            icon.onTapCharIcon = (BonusData.Item iconData) => {
                // The character's master type decides the scene: skill-type characters open the
                // skill book detail by skillid, and all others open the character detail by mid in
                // master mode.
                if (MonoSingleton<DataManager>.instance.GetCharacter(iconData.mid).type == MasterData.Character.TYPE.SKILL) {
                    MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, new SkillBookDetail.Param(iconData.skillid));
                } else {
                    MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, new CharacterDetailData.BootParam{ mid = iconData.mid, isMaster = true });
                }
            };

            icon.onTapAccsIcon = (BonusData.Item iconData) => {
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, new AcceDetail.BootParam{ mid = iconData.mid, isMaster = true });
            };

            icon.onTapItemIcon = (BonusData.Item iconData) => {
                // The item detail takes mid cast to int along with the announce flag.
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.ItemDetail, new ItemDetail.BootParam((int)iconData.mid, iconData.announce_flg));
            };
		}

        // Layout runs only after every icon exists, so the grid and scroll bounds cover the full
        // drop list.
        this.grid.Reposition();
        this.scrollView.ResetPosition();
    }
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
