/*
 * Shows a confirmation list of a composition's items. It uses only the salvage-marked items when
 * there are any, and otherwise all items, with a matching message. Pressing yes passes the salvage
 * ids, or null, to the callback given to Show. Any other button hides the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CompositionSkillBookSalvageVer2 : MonoBehaviour
{
	[SerializeField]
	AssetBundleLoader loader;
	[SerializeField]
	UIScrollView scrollView;
	[SerializeField]
	GameObject prefab;
	[SerializeField]
	UILabel salvageMsgLabel;
	
	private BonusData.Loaders loaders;
	private CompositionData.CompositionExecute exeData;
	private List<CompositionResult.SkillItem> allItemData;
	private List<CompositionResult.SkillItem> salvageItemData;
	private System.Action<bool, int[]> onSetSkills;

	internal void Show(CompositionData.CompositionExecute exeData, List<CompositionResult.SkillItem> allItemData, System.Action<bool, int[]> onSetSkills)
	{
		this.gameObject.SetActive(true);
		// Cleared so a re-show without salvage items does not keep an earlier list.
		salvageItemData = null;
		this.exeData = exeData;
		this.allItemData = allItemData;
		this.onSetSkills = onSetSkills;

		string noticeItemName = String.Empty;
		if (allItemData.Any(i => i.type == Composition.TYPE.ABILITY))
		{
			noticeItemName = allItemData.Any(i => i.type == Composition.TYPE.SKILL)
				? Localization.Get("CMPS_SKILL_AND_ABILITY")
				: Localization.Get("CMN_ABILITY");
		}
		else
		{
			noticeItemName = allItemData.Any(i => i.type == Composition.TYPE.SKILL)
				? Localization.Get("CMN_SKILL")
				: String.Empty;
		}

		// The chosen list must match the null check in OnInitializeItem, because realIndex indexes
		// the list given to the scroll view.
		if (allItemData.Count(i => i.data.isSalvage) > 0)
		{
			salvageItemData = allItemData.Where(i => i.data.isSalvage).ToList();

			Commons.ScrollViewUtility.SetScrollView(scrollView, prefab, salvageItemData, OnInitializeItem, 7);

			salvageMsgLabel.text = Localization.Format("CMPS_CONFIRM_SALVAGE2", noticeItemName);
		}
		else
		{
			Commons.ScrollViewUtility.SetScrollView(scrollView, prefab, allItemData, OnInitializeItem, 7);

			salvageMsgLabel.text = Localization.Format("CMPS_CONFIRM_NO_SALVAGE2", noticeItemName);
		}
	}

	public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
	{
		var c = obj.GetComponent<CompositionResultSkillItem>();
		c.useButton = false;
		c.onClickThis = master =>
		{
			MonoSingleton<SceneManager>.instance.AddScene(
				SceneId.SkillBookDetail,
				new SkillBookDetail.Param(master.id));
		};

		var item = salvageItemData != null ? salvageItemData[realIndex] : allItemData[realIndex];
		c.type = item.type;
		c.data = item.data;
		c.isSelectable = false;
	}

	/// <summary>
	/// Yes calls the callback but leaves the panel open. The ids are re-filtered from allItemData
	/// by the same isSalvage test.
	/// </summary>
	public void OnPressButton(GameObject go)
	{
		if (go.name == "yes")
		{
			if (onSetSkills != null)
			{
				if (salvageItemData != null)
				{
					onSetSkills(true, allItemData.Where(i => i.data.isSalvage).Select(i => i.data.master.id).ToArray());
				}
				else
				{
					onSetSkills(true, null);
				}
			}
		}
		else
		{
			Hide();
		}
	}

	internal void Hide()
	{
		this.gameObject.SetActive(false);
	}
}
