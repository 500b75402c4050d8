/*
 * Shows one quest area's detail: chapter and area labels, the area bonus, a banner from a URL or
 * from bundled assets, and boss and enemy icons. Through the nested shower it also shows the
 * quest's number, cost, status marks, stamp checks and drop icon list. Show fills a fixed set of
 * icon slots from the data, hides unused slots, activates the popup and only then rebuilds the
 * drop grid.
 */
using System;
using System.Collections.Generic;
using QuestData;
using UnityEngine;

public class QuestDetailPopup : MonoBehaviour
{
	[Serializable]
	private class QuestDataShower
	{
		[SerializeField]
		private UILabel questNumber;

		[SerializeField]
		private UILabel questName;

		[SerializeField]
		private GameObject consumeQpt;

		[SerializeField]
		private UILabel questPt;

		[SerializeField]
		private UILabel consumeFormatLabel;

		[SerializeField]
		private QuestSelectCheckMarkButton checkButton;

		[SerializeField]
		private GameObject newMark;

		[SerializeField]
		private GameObject clearMark;

		[SerializeField]
		private UIScrollView scrollView;

		[SerializeField]
		private UIGrid grid;

		[SerializeField]
		private GameObject dropItemIconPrefab;

		private BonusData.Loaders loaders;

		private DetailData data;

		protected QuestData.Quest Data => data.questData;

		public void Init(AssetBundleLoader loader, DetailData data)
		{
			// Both marks are cleared first so a reused popup shows no stale mark; a status other
			// than NEW or CLEAR leaves both hidden.
			newMark.SetActive(value: false);
			clearMark.SetActive(value: false);
			loaders = new BonusData.Loaders(loader);
			this.data = data;
			if (data != null)
			{
				questNumber.text = Localization.Get("CMN_QUEST") + data.questData.numberName;
				questName.text = data.questData.name;
				// An empty consume_format shows the plain point cost; otherwise the formatted text
				// replaces it.
				if (string.IsNullOrEmpty(data.questData.consume_format))
				{
					consumeQpt.SetActive(value: true);
					questPt.text = data.questData.questPt.ToString();
					consumeFormatLabel.gameObject.SetActive(value: false);
				}
				else
				{
					consumeQpt.SetActive(value: false);
					consumeFormatLabel.gameObject.SetActive(value: true);
					consumeFormatLabel.text = data.questData.consume_format;
				}
				switch (data.questData.status)
				{
				case QuestData.Quest.STATUS.NEW:
					newMark.SetActive(value: true);
					break;
				case QuestData.Quest.STATUS.CLEAR:
					clearMark.SetActive(value: true);
					break;
				}
				// One flag per stamp, in stamp order, drives the check-mark button.
				List<bool> list = new List<bool>();
				foreach (Stamp item in data.questData.stamp)
				{
					list.Add(item.clear);
				}
				checkButton.Init(list);
			}
		}

		public void ResetItemList()
		{
			// Old icons are destroyed first so repeated Show calls don't pile up. Each drop then
			// becomes one icon that opens its detail on tap.
			NGUITools.DestroyChildren(grid.transform);
			foreach (BonusData.Item drop in data.drops)
			{
				GameObject obj = NGUITools.AddChild(grid.gameObject, dropItemIconPrefab);
				MultiTypeIcon component = obj.GetComponent<MultiTypeIcon>();
				component.Init(loaders, drop);
				component.AddOnTapToShowDetail(false);
			}
			// The grid is repositioned and then the scroll view is reset, so the list starts at
			// the top after its children change.
			grid.Reposition();
			scrollView.ResetPosition();
		}

		public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
		{
			MultiTypeIcon component = obj.GetComponent<MultiTypeIcon>();
		}
	}

	[SerializeField]
	private GameObject noBanner;

	[SerializeField]
	private UILabel chapterNo;

	[SerializeField]
	private UILabel chapterTitle;

	[SerializeField]
	private UILabel areaTitle;

	[SerializeField]
	private EventQuestBannerPrefab banner;

	[SerializeField]
	private QuestAreaBonusPrefab areaBonus;

	[SerializeField]
	private QuestDataShower questDataShower;

	[SerializeField]
	private GameObject showRewardButton;

	[SerializeField]
	private List<MonsterIcon> bossIcons = new List<MonsterIcon>();

	[SerializeField]
	private List<MonsterIcon> monsterIcons = new List<MonsterIcon>();

	private QuestData.Loaders loaders;

	private Quest questData;

	public Action<Monster> onClickMonsterIcon;

	public void Show(QuestData.Loaders loaders, ImageLoader imageLoader, DetailData detailData)
	{
		this.loaders = loaders;
		chapterNo.text = $"{detailData.chapter_no} {detailData.chapter_caption}";
		chapterTitle.text = detailData.chapter_name;
		areaTitle.text = detailData.area_name;
		areaBonus.Init(detailData.questData.campaignData);
		// A banner URL takes precedence. Bundled banners are used only for non-zero area types,
		// matching the asset DetailData queued. With neither, noBanner keeps whatever state it
		// already had.
		if (!string.IsNullOrEmpty(detailData.banner_url))
		{
			banner.Show(imageLoader, detailData.banner_url);
			noBanner.gameObject.SetActive(value: false);
		}
		else if (detailData.areaType != 0)
		{
			banner.Show(loaders.loader, detailData.chapter_id, detailData.area_id);
			noBanner.gameObject.SetActive(value: false);
		}
		// The reward button needs both the server flag and a non-special quest.
		showRewardButton.SetActive(detailData.isShowableRewards && !detailData.questData.isSpecial);
		questDataShower.Init(loaders.loader, detailData);
		// The icon slots are fixed in the scene, so with 3 slots and 1 boss, slot 0 shows the boss
		// and slots 1 and 2 are hidden; bosses beyond the slot count are not shown. The click
		// handler is copied now, so setting onClickMonsterIcon after Show never reaches these
		// icons.
		for (int i = 0; i < bossIcons.Count; i++)
		{
			MonsterIcon monsterIcon = bossIcons[i];
			if (i < detailData.boss.Count)
			{
				monsterIcon.gameObject.SetActive(value: true);
				monsterIcon.Init(loaders.monsterIconAsset, detailData.boss[i]);
				monsterIcon.onClick = onClickMonsterIcon;
			}
			else
			{
				monsterIcon.gameObject.SetActive(value: false);
			}
		}
		// Enemy icons follow the same slot rule as the boss icons.
		for (int j = 0; j < monsterIcons.Count; j++)
		{
			MonsterIcon monsterIcon2 = monsterIcons[j];
			if (j < detailData.monsters.Count)
			{
				monsterIcon2.gameObject.SetActive(value: true);
				monsterIcon2.Init(loaders.monsterIconAsset, detailData.monsters[j]);
				monsterIcon2.onClick = onClickMonsterIcon;
			}
			else
			{
				monsterIcon2.gameObject.SetActive(value: false);
			}
		}
		base.gameObject.SetActive(value: true);
		questDataShower.ResetItemList();
	}
}
