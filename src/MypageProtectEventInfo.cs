/*
 * Shows the protect event panel on the my page in two steps. AddAsset, run before the loader,
 * stores the image URL or registers the banner bundle. Init, run afterwards, fills the gauge,
 * names, score and wave from the server dictionary and sets the banner from the same source. Init
 * also turns the remaining seconds into a UTC deadline, from which Update redraws the countdown
 * label every frame. The button handlers open the history, quest select, event and help scenes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MypageProtectEventInfo : MonoBehaviour
{
	[SerializeField]
	private ImageLoader imageLoader;

	[SerializeField]
	private UITexture banner;

	[SerializeField]
	private UILabel battleName;

	[SerializeField]
	private VSGauge gauge;

	[SerializeField]
	private UILabel targetName;

	[SerializeField]
	private UILabel scoreLabel;

	[SerializeField]
	private UILabel waveLabel;

	[SerializeField]
	private UILabel waveRemain;

	[SerializeField]
	private UILabel condLabel;

	private bool _inited;

	private int bannerNumberId;

	private int evid;

	private DateTime timeLimit;

	private int beforeSecond;

	private string imgUrl = string.Empty;

	private string assetName = string.Empty;

	public bool inited
	{
		get
		{
			return this._inited;
		}
	}

	public void AddAsset(AssetBundleLoader loader, IDictionary<string, object> info)
	{
		if (info == null)
		{
			return;
		}
		object obj;
		if (info.TryGetValue("imgurl", out obj))
		{
			this.imgUrl = obj.ToString();
		}
		int num = 0;
		if (info.TryGetValue("collaboid", out obj))
		{
			num = int.Parse(obj.ToString());
		}
		if (info.TryGetValue("numbering", out obj))
		{
			this.bannerNumberId = int.Parse(obj.ToString());
		}
		// A bundle is registered only when no image URL is given. For example, collaboid 5 with
		// numbering 7 gives collabo/5/banner/protect/7; without a collabo id the path is
		// event/banner/protect/7, which ignores the first format argument.
		if (string.IsNullOrEmpty(this.imgUrl))
		{
			string text = "event/banner/protect/{1}";
			if (num > 0)
			{
				text = "collabo/{0}/banner/protect/{1}";
			}
			this.assetName = string.Format(text, num, this.bannerNumberId);
			loader.Add(this.assetName);
		}
	}

	public void Init(AssetBundleLoader loader, IDictionary<string, object> info)
	{
		if (info == null)
		{
			this._inited = false;
			base.gameObject.SetActive(false);
			return;
		}
		object obj;
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		if (info.TryGetValue("mhp", out obj))
		{
			num = int.Parse(obj.ToString());
		}
		if (info.TryGetValue("chp", out obj))
		{
			num2 = int.Parse(obj.ToString());
		}
		if (info.TryGetValue("threshold", out obj))
		{
			num3 = int.Parse(obj.ToString());
		}
		// Both values are fractions of the max HP: mhp 1000, chp 250 and threshold 500 give rate
		// 0.25 and mark 0.5. A max HP of 0 gives 0 for both instead of dividing by zero.
		this.gauge.rate = ((num != 0) ? ((float)num2 / (float)num) : 0f);
		this.gauge.mark = ((num != 0) ? ((float)num3 / (float)num) : 0f);
		this.gauge.UpdateView();
		if (info.TryGetValue("info", out obj))
		{
			this.condLabel.text = obj.ToString();
		}
		if (info.TryGetValue("bname", out obj))
		{
			this.battleName.text = obj.ToString();
		}
		if (info.TryGetValue("targetname", out obj))
		{
			this.targetName.text = obj.ToString();
		}
		int num4 = 0;
		int num5 = 0;
		if (info.TryGetValue("score", out obj))
		{
			num4 = int.Parse(obj.ToString());
		}
		if (info.TryGetValue("total", out obj))
		{
			num5 = int.Parse(obj.ToString());
		}
		// Score and total are wrapped in NGUI color tags, so 30 of 100 shows as 30/100 in two
		// colors.
		this.scoreLabel.text = string.Format("[00c8c8]{0}[-][000000]/{1}[-]", num4, num5);
		if (info.TryGetValue("wave", out obj))
		{
			this.waveLabel.text = string.Format("WAVE{0}", obj);
		}
		if (info.TryGetValue("remain", out obj))
		{
			DateTime utcNow = DateTime.UtcNow;
			// Stored as an absolute time so the countdown keeps running between frames without
			// further server data.
			this.timeLimit = utcNow.AddSeconds((double)int.Parse(obj.ToString()));
		}
		if (info.TryGetValue("evid", out obj))
		{
			this.evid = int.Parse(obj.ToString());
		}
		if (!string.IsNullOrEmpty(this.imgUrl))
		{
			this.imageLoader.LoadTexture(this.banner, this.imgUrl, true);
		}
		else
		{
			this.banner.mainTexture = (loader.LoadObject(this.assetName, string.Format("{0}.png", this.bannerNumberId)) as Texture2D);
		}
		this._inited = true;
		base.gameObject.SetActive(true);
	}

	public void OnPressShowHistory()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.ProtectHistory, this.evid);
	}

	public void OnPressGoToQuest()
	{
		EventQuestBootParam eventQuestBootParam = new EventQuestBootParam();
		eventQuestBootParam.isSpecialQuest = false;
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventQuestSelect, eventQuestBootParam);
	}

	public void OnPressProtectEvent()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ProtectEvent, null);
	}

	public void OnPressHelpButton()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Tips, new Tips.BootParam(Tips.CONTENT.PROTECT, null, false));
	}

	private void Update()
	{
		int second = (int)(this.timeLimit - DateTime.UtcNow).TotalSeconds;
		this.UpdateRemainTimeLabel(second);
	}

	/// <summary>
	/// Negative time is clamped to 0, and the label is rebuilt only when the whole-second value
	/// changes.
	/// </summary>
	private void UpdateRemainTimeLabel(int second)
	{
		if (second < 0)
		{
			second = 0;
		}
		if (this.beforeSecond == second)
		{
			return;
		}
		this.beforeSecond = second;
		string text = string.Empty;
		// The largest unit that fits is used, with truncating division: 59 shows seconds, 3599
		// shows 59 minutes, 7200 shows 2 hours and 90000 shows 1 day.
		if (second < 60)
		{
			text = Localization.Format("CMN_REMAIN_SECONDS_FORMAT", second);
		}
		else if (second < 3600)
		{
			text = Localization.Format("CMN_REMAIN_MINUTES_FORMAT", second / 60);
		}
		else if (second < 86400)
		{
			text = Localization.Format("CMN_REMAIN_HOURS_FORMAT", second / 3600);
		}
		else
		{
			text = Localization.Format("CMN_REMAIN_DAYS_FORMAT", second / 86400);
		}
		if (this.waveRemain.text != text)
		{
			this.waveRemain.text = text;
		}
	}
}
