using UnityEngine;

/// <summary>
/// The player's rank-up popup: the rank and the limits it raises (quest points, friends,
/// characters), before and after, and the experience to the next rank.
/// </summary>
public class UserRankup : ColosseumEffectBase
{
	public class Data
	{
		public class RankInfo
		{
			public int level;
			public int questPt;
			public int friendMax;
			public int charMax;
		}

		public RankInfo prev = new RankInfo();
		public RankInfo aftr = new RankInfo();
		public long nextExp;
	}

	[System.Serializable]
	public class Row
	{
		public UILabel before;
		public UILabel after;

		public void Set(int before, int after)
		{
			this.before.text = before.ToString();
			this.after.text = after.ToString();
		}
	}

	[SerializeField] private Row level;
	[SerializeField] private Row questPt;
	[SerializeField] private Row friendMax;
	[SerializeField] private Row charMax;
	[SerializeField] private UILabel nextExpLabel;

	public void AddAssets(AssetBundleLoader loader, Data data)
	{
		loader.Add("common/rankup");
	}

	public void OnLoadAssets(AssetBundleLoader loader, Data data)
	{
		level.Set(data.prev.level, data.aftr.level);
		questPt.Set(data.prev.questPt, data.aftr.questPt);
		friendMax.Set(data.prev.friendMax, data.aftr.friendMax);
		charMax.Set(data.prev.charMax, data.aftr.charMax);
		nextExpLabel.text = data.nextExp.ToString();
	}

	public void Play()
	{
		gameObject.SetActive(true);
	}

	/// <summary>Tap to close.</summary>
	public void OnClick()
	{
		Hide();
		Finish();
	}
}
