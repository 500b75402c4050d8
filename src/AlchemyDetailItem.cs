/*
 * Fills one reward row with an icon and name for a BonusData.Item, and wires the icon's tap
 * callbacks so a tap opens the matching detail scene. Callers must set loaders before data,
 * because the data setter passes loaders to the icon.
 */
using System;
using UnityEngine;

public class AlchemyDetailItem : MonoBehaviour
{
	[SerializeField]
	private MultiTypeIcon icon;

	[SerializeField]
	private UILabel nameLabel;

	public BonusData.Loaders loaders;

	public BonusData.Item data
	{
		set
		{
			BonusData.ITEMCATEGORY[] array = new BonusData.ITEMCATEGORY[3]
			{
				BonusData.ITEMCATEGORY.COIN,
				BonusData.ITEMCATEGORY.GRAN,
				BonusData.ITEMCATEGORY.TITLE
			};
			// The last argument is true only for categories other than COIN, GRAN and TITLE,
			// because Array.IndexOf returns -1 when the category is not in the array.
			icon.Init(loaders, value, Array.IndexOf(array, value.category) == -1);
			icon.onTapCharIcon = delegate(BonusData.Item iconData)
			{
				// Skill-type characters open the skill book by skillid, and every other character
				// opens character detail by mid.
				if (MonoSingleton<DataManager>.instance.GetCharacter(iconData.mid).type == MasterData.Character.TYPE.SKILL)
				{
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, new SkillBookDetail.Param(iconData.skillid, null, false, false));
				}
				else
				{
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, new CharacterDetailData.BootParam
					{
						mid = iconData.mid,
						isMaster = true
					});
				}
			};
			icon.onTapAccsIcon = delegate(BonusData.Item iconData)
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, new AcceDetail.BootParam
				{
					mid = iconData.mid,
					isMaster = true
				});
			};
			icon.onTapItemIcon = delegate(BonusData.Item iconData)
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.ItemDetail, new ItemDetail.BootParam((int)iconData.mid, iconData.announce_flg));
			};
			nameLabel.text = value.name;
		}
	}
}
