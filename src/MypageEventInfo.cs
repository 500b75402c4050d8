/*
 * Shows the my page event panel from a server dictionary. It hides itself when the info is null or
 * enable is not 1. Otherwise it fills the points, rank and banner and shows the personal button,
 * the guild button or both. The event type, sub type and event id it stores are what the two
 * ranking handlers pass to the ranking scene.
 */
using Commons;
using Ranking;
using System.Collections.Generic;
using UnityEngine;

public class MypageEventInfo : MonoBehaviour
{
	[SerializeField]
	private ImageLoader imageLoader;

	[SerializeField]
	private UITexture banner;

	[SerializeField]
	private UILabel eventPoint;

	[SerializeField]
	private UILabel eventRanking;

	[SerializeField]
	private GameObject singlePersonalButton;

	[SerializeField]
	private GameObject singleGuildButton;

	[SerializeField]
	private GameObject doubleButtons;

	private bool _inited;

	private int eventType;

	private string eventSubType;

	private string guildRankingEventId;

	public bool inited
	{
		get
		{
			return this._inited;
		}
	}

	public void Init(AssetBundleLoader loader, IDictionary<string, object> info)
	{
		if (info != null)
		{
			bool flag = false;
			object obj;
			if (info.TryGetValue("enable", out obj))
			{
				flag = (int.Parse(obj.ToString()) == 1);
			}
			if (!flag)
			{
				base.gameObject.SetActive(false);
				return;
			}
			int num = 0;
			if (info.TryGetValue("point", out obj))
			{
				num = int.Parse(obj.ToString());
			}
			int num2 = 0;
			if (info.TryGetValue("rank", out obj))
			{
				num2 = int.Parse(obj.ToString());
			}
			if (info.TryGetValue("type", out obj))
			{
				this.eventType = int.Parse(obj.ToString());
			}
			if (info.TryGetValue("sub_type", out obj))
			{
				this.eventSubType = obj.ToString();
			}
			// Personal ranking is on unless isind says otherwise; guild ranking is off unless
			// isguild is 1.
			bool flag2 = true;
			if (info.TryGetValue("isind", out obj))
			{
				flag2 = (int.Parse(obj.ToString()) == 1);
			}
			bool flag3 = false;
			if (info.TryGetValue("isguild", out obj))
			{
				flag3 = (int.Parse(obj.ToString()) == 1);
			}
			if (info.TryGetValue("eventid", out obj))
			{
				this.guildRankingEventId = obj.ToString();
			}
			if (info.TryGetValue("banner_url", out obj))
			{
				this.imageLoader.LoadTexture(this.banner, obj.ToString(), true);
			}
			else
			{
				// Without banner_url the banner comes from the bundle named for eventid, so
				// eventid must then be present and numeric for int.Parse to succeed.
				this.banner.mainTexture = (loader.LoadObject(AssetBundleNameUtility.GetEventLargeBanner(int.Parse(this.guildRankingEventId), 0), this.guildRankingEventId) as Texture2D);
				this.banner.MakePixelPerfect();
			}
			this.doubleButtons.SetActive(flag2 && flag3);
			// The single buttons read doubleButtons.activeSelf, which was just set above, so with
			// both flags on only the pair shows; isind 1 with isguild 0 shows only the personal
			// button.
			this.singlePersonalButton.SetActive(flag2 && !this.doubleButtons.activeSelf);
			this.singleGuildButton.SetActive(flag3 && !this.doubleButtons.activeSelf);
			// Zero or negative points show as - pt, and 12345 shows as 12,345pt.
			this.eventPoint.text = ((num <= 0) ? "- pt" : string.Format("{0:#,0}pt", num));
			this.eventRanking.text = ((num2 <= 0) ? Localization.Get("CMN_NO_RANK") : Localization.Format("CMN_RANK_COMMA_UNIT_FORMAT", num2));
			base.gameObject.SetActive(true);
			this._inited = true;
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	public void OnPressEventRanking()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, new CommonRanking.Param(AddSceneParam.EVENT_PERSONAL, this.eventType, this.eventSubType, (List<DayInfoData>)null));
	}

	public void OnPressGuildEventRanking()
	{
		// Nothing opens until an eventid has been received.
		if (string.IsNullOrEmpty(this.guildRankingEventId))
		{
			return;
		}
		int eventType = 4;
		CommonRanking.Param b = new CommonRanking.Param(AddSceneParam.EVENT_GUILD, eventType, this.guildRankingEventId, (List<DayInfoData>)null);
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, b);
	}
}
