using UnityEngine;

namespace BattleShip
{
	/// <summary>A row of the ship's reward list: a rank's heading, or one reward of it (its icon and name).</summary>
	internal class BattleShipRewardListItem : MonoBehaviour
	{
		[SerializeField] GameObject rankRow;
		[SerializeField] UILabel rankName;
		[SerializeField] GameObject bonusRow;
		[SerializeField] MultiTypeIcon icon;
		[SerializeField] UILabel bonusName;

		internal void Init(BonusData.Loaders loaders, BattleShipRewardView.RewardListData data)
		{
			bool rank = data.type == BattleShipRewardView.RewardListData.TYPE.RANK;
			rankRow.SetActive(rank);
			bonusRow.SetActive(!rank);
			if (rank)
			{
				rankName.text = data.name;
				return;
			}
			bonusName.text = data.name;
			icon.Init(loaders, data.bonusData, true);
		}
	}
}
