using UnityEngine;

namespace RateBattle
{
	/// <summary>
	/// A row of the rate battle's reward list: the stage it belongs to (on its first row only),
	/// a bonus item or a name plate, and a line closing the stage's group.
	/// </summary>
	public class RewardItem : MonoBehaviour
	{
		public class ItemInfo
		{
			public int stage;
			public BonusData.Item bonus;
			public string plate;
			/// <summary>The last row of its stage.</summary>
			public bool term;

			public ItemInfo(int stage, BonusData.Item bonus, string plate)
			{
				this.stage = stage;
				this.bonus = bonus;
				this.plate = plate;
			}
		}

		[SerializeField] private UISprite stageSprite;
		[SerializeField] private UILabel stageLabel;
		[SerializeField] private MultiTypeIcon icon;
		[SerializeField] private UILabel nameLabel;
		[SerializeField] private UISprite plateSprite;
		[SerializeField] private GameObject termLine;

		public void Init(BonusData.Loaders loaders, ItemInfo info)
		{
			stageSprite.gameObject.SetActive(info.stage != 0);
			if (info.stage != 0) RankItem.SetStage(stageSprite, stageLabel, info.stage);
			else stageLabel.text = string.Empty;
			icon.gameObject.SetActive(info.bonus != null);
			plateSprite.gameObject.SetActive(info.bonus == null && !string.IsNullOrEmpty(info.plate));
			if (info.bonus != null)
			{
				icon.Init(loaders, info.bonus, false);
				nameLabel.text = string.Format("{0} x{1}", info.bonus.name, info.bonus.num);
			}
			else
			{
				plateSprite.spriteName = info.plate;
				nameLabel.text = string.Empty;
			}
			termLine.SetActive(info.term);
		}
	}
}
