/*
 * Panel that shows one guild's details. It shows the guild name through the embedded guild prefab,
 * the master's icon, name, title, rank and four stats with a friend mark, and the guild's level,
 * member count and average rank. Init fills every field from the given guild data and remembers
 * that data. Show and Hide toggle the panel, and the return button hides it.
 */
using UnityEngine;

namespace LinkField
{
	public class LinkFieldGuildDataView : MonoBehaviour
	{
		const int pointBarFullPixel = 574;

		[SerializeField]
		private LinkFieldGuildPrefab guildPrefab;
		[SerializeField]
		private CharacterIconBase gmIcon;
		[SerializeField]
		private UILabel gmNameLabel;
		[SerializeField]
		private UILabel gmTitleLabel;
		[SerializeField]
		private UILabel gmRankLabel;
		[SerializeField]
		private UILabel gmHpLabel;
		[SerializeField]
		private UILabel gmAtkLabel;
		[SerializeField]
		private UILabel gmDefLabel;
		[SerializeField]
		private UILabel gmAgiLabel;
		[SerializeField]
		private GameObject friendMark;

		[SerializeField]
		private UILabel guildLvLabel;
		[SerializeField]
		private UILabel memberNumLabel;
		[SerializeField]
		private UILabel memberAverageLvLabel;

		LinkFieldGuildData guildData;

		/// <summary>
		/// Returns 0 before any Init, and otherwise the gid of the guild last passed to Init.
		/// </summary>
		internal long prevShowGuildId	{	get { return guildData != null ? guildData.gid : 0; } } 

		internal void Init(AssetBundleLoader loader, LinkFieldData data, LinkFieldGuildData guildData)
		{
			this.guildData = guildData;

			// The embedded prefab gets gid 0 and no tap delegate, so its tap component is
			// disabled.
			guildPrefab.Init(0, guildData.name);

			gmIcon.Init(guildData.master.charData, new CharacterIconAsset(loader));
			gmNameLabel.text = guildData.master.name;
			// The displayed title is resolved from the master's two title ids.
			gmTitleLabel.text = TitleData.GetTitle(guildData.master.title1, guildData.master.title2).name;
			gmRankLabel.text = guildData.master.rank.ToString();

			gmHpLabel.text = guildData.master.hp.ToString();
			gmAtkLabel.text = guildData.master.atk.ToString();
			gmDefLabel.text = guildData.master.def.ToString();
			gmAgiLabel.text = guildData.master.agi.ToString();
			friendMark.SetActive(guildData.master.isFriend);

			guildLvLabel.text = guildData.level.ToString();
			// The member count is followed by the people counter, so 12 members shows as 12 plus
			// that suffix.
			memberNumLabel.text = string.Format("{0}人", guildData.memberNum);
			memberAverageLvLabel.text = guildData.rankAvg.ToString();
		}

		internal void Show()
		{
			gameObject.SetActive(true);
		}

		internal void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// ギルド詳細Popupを閉じる
		/// </summary>
		public void OnClickReturn()
		{
			Hide();
		}
	}
}
