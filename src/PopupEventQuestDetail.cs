/*
 * Fills the quest detail popup from one DetailData and then makes it visible. It shows a
 * non-interactive copy of the quest row, the banner and bonus, fixed pools of boss and monster
 * icons, and a rebuilt grid of drop icons. Icon taps go to onClickMonsterIcon, and the banner
 * opens the announcement page when one is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupEventQuestDetail : MonoBehaviour
{
	/// <summary>
	/// Must be assigned before Show, which copies it into each icon.
	/// </summary>
	public Action<QuestData.Monster> onClickMonsterIcon;

	[SerializeField]
	private UIScrollView scrollView;
	[SerializeField]
	private UIGrid grid;
	[SerializeField]
	private GameObject dropItemIconPrefab;
	[SerializeField]
	private EventQuestBannerPrefab banner;
	[SerializeField]
	private QuestAreaBonusPrefab areaBonus;
	[SerializeField]
	private QuestSelectItem questSelectItem;
	[SerializeField]
	private List<MonsterIcon> bossIcons = new List<MonsterIcon>();
	[SerializeField]
	private List<MonsterIcon> monsterIcons = new List<MonsterIcon>();
	[SerializeField]
	private GameObject showRewardButton;

	private QuestData.Loaders loaders;
	private ImageLoader imgLoader;
	private QuestData.DetailData detailData;

	public void Show(QuestData.Loaders loaders, ImageLoader imgLoader, QuestData.DetailData detailData)
	{
		this.loaders = loaders;
		this.imgLoader = imgLoader;
		this.detailData = detailData;
		questSelectItem.Init (detailData.questData, null, null, false);
		questSelectItem.HideDetailButton ();
		// The collider is turned off so the copied row ignores taps.
		questSelectItem.GetComponent<BoxCollider> ().enabled = false;

		// A URL banner takes priority over the asset-bundle banner.
		if (!string.IsNullOrEmpty (detailData.banner_url)) {
			banner.Show (imgLoader, detailData.banner_url, true);
		} else {
			banner.Show (loaders.loader, detailData.chapter_id, detailData.area_id);
		}

		// The area bonus receives null when the quest carries its own campaign data.
		areaBonus.Init (detailData.questData.campaignData != null ? null : detailData.areaBonus);

		for (int i = 0; i < bossIcons.Count; i++) {
			var bossIcon = bossIcons [i];

			// The icon pool size caps what is shown: with three icons and five bosses, only the
			// first three appear; unused icons are hidden.
			if (i < detailData.boss.Count) {
				bossIcon.gameObject.SetActive (true);

				bossIcon.Init (loaders.monsterIconAsset, detailData.boss [i]);
				bossIcon.onClick = onClickMonsterIcon;
			} else {
				bossIcon.gameObject.SetActive (false);
			}
		}

		for (int i = 0; i < monsterIcons.Count; i++) {
			var monsterIcon = monsterIcons [i];

			if (i < detailData.monsters.Count) {
				monsterIcon.gameObject.SetActive (true);

				monsterIcon.Init (loaders.monsterIconAsset, detailData.monsters [i]);
				monsterIcon.onClick = onClickMonsterIcon;
			} else {
				monsterIcon.gameObject.SetActive (false);
			}
		}

		if (scrollView != null && grid != null) {
			// Old drop icons are removed so repeated Show calls do not pile up children.
			NGUITools.DestroyChildren (grid.transform);

			foreach (var drop in detailData.drops) {
				var item = NGUITools.AddChild (grid.gameObject, dropItemIconPrefab);
				var icon = item.GetComponent<MultiTypeIcon> ();
				icon.Init (new BonusData.Loaders (loaders.loader), drop, false);
				icon.AddOnTapToShowDetail (false);
			}
			grid.Reposition ();
			scrollView.ResetPosition ();
		}

		if (showRewardButton != null)
		{
			showRewardButton.SetActive(detailData.isShowableRewards);
		}

		gameObject.SetActive (true);
	}

	/// <summary>
	/// Wrap-content callback: realIndex picks the drop, so it must fall within detailData.drops.
	/// </summary>
	public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
	{
		var icon = obj.GetComponent<MultiTypeIcon> ();
		icon.Init (new BonusData.Loaders (loaders.loader), detailData.drops [realIndex], false);
	}

	public void OnClickBanner()
	{
		if (!string.IsNullOrEmpty(detailData.announce_url))
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.AnnounceWebView, new AnnounceWebView.BootParam {url = detailData.announce_url});
		}
	}
}
