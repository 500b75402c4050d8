/*
 * Fills one drop row of an enemy detail view: a badge sprite chosen by the reward's type, then an
 * item icon built from the reward's item data, with AddOnTapToShowDetail called with false.
 */
using UnityEngine;

namespace ShareEvent
{
	internal class ShareEventEnemyDetailDropItem: MonoBehaviour
	{
		[SerializeField]
		private UISprite dropTypeSprite;

		[SerializeField]
		private MultiTypeIcon dropIcon;

		internal void Init(BonusData.Loaders loaders, EnemyRewardInfo data)
		{
			switch (data.type) {
			// COMMON leaves the badge's active state as it was, while any type not listed here
			// hides it.
			case EnemyRewardInfo.TYPE.COMMON:
				break;
			case EnemyRewardInfo.TYPE.DISCOVERER_ONLY:
				dropTypeSprite.gameObject.SetActive(true);
				dropTypeSprite.spriteName = "select_discovery";
				break;
			case EnemyRewardInfo.TYPE.SHARE_ONLY:
				dropTypeSprite.gameObject.SetActive(true);
				dropTypeSprite.spriteName = "select_shere";
				break;
			default:
				dropTypeSprite.gameObject.SetActive(false);
				break;
			}
			dropIcon.Init(loaders, data.itemData, false);
			dropIcon.AddOnTapToShowDetail(false);
		}
	}
}
