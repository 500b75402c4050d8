/*
 * Header bar that shows the player's level, coins, gran, name, title, experience and quest points,
 * plus a clock and a recovery countdown. The player setter fills the labels from a PlayerData
 * snapshot and stores the time quest points finish recovering. Update then runs about once a
 * second, refreshing the clock and deriving the current quest points and slider from that stored
 * time. UpdateColor switches the gauge sprite and value colour between full and not-full styles.
 * Show and Hide toggle visibility once per state change, optionally through the panel animation.
 */
using System;
using UnityEngine;

public class Header : MonoBehaviour
{
	public PlayerData player
	{
		set
		{
			// Marks the header as filled, so Show no longer shows the tutorial cover.
			this.isSet = true;
			if (this._cover.gameObject.activeSelf)
			{
				this._cover.gameObject.SetActive(false);
			}
			this._level.text = value.level.ToString();
			this._coin.text = string.Format("{0:#,0}", value.coin);
			this._gran.text = string.Format("{0:#,0}", value.gran);
			this._name.text = MonoSingleton<DataManager>.instance.GetUserName();
			this._title.text = TitleData.GetTitle(value.title1, value.title2).name;
			// An expmax of zero or less shows a full bar and avoids dividing by zero.
			if (value.expmax > 0L)
			{
				this._exp.fillAmount = (float)value.exp / (float)value.expmax;
			}
			else
			{
				this._exp.fillAmount = 1f;
			}
			this._questpBase.text = "/" + value.qptmax;
			this._questpVal.text = value.qpt.ToString();
			this._time.text = this.CurrentTime();
			// A rectime of zero means nothing is recovering, so the countdown target becomes now.
			if (value.rectime != 0L)
			{
				this.rectime = UnixTime.FromUnixTime(value.rectime);
			}
			else
			{
				this.rectime = DateTime.Now;
			}
			// Forced so the gauge style matches the new data even if its full state has not
			// changed.
			this.UpdateColor(true);
		}
	}

	public bool multiAlert
	{
		set
		{
			this._multiAlert.SetActive(value);
		}
	}

	public void OnPressMultiAlert()
	{
		MultiBattle.MultiBattlePopup.ShowInvite(null);
	}

	public void Show(bool anim)
	{
		if (!this.isShow)
		{
			this.isShow = true;
			// During the tutorial, the cover stays visible until player has been set at least
			// once.
			if (MonoSingleton<ProtocolManager>.instance.isTutorial)
			{
				this._cover.gameObject.SetActive(!this.isSet);
			}
			base.gameObject.SetActive(true);
			this._anim.transform.localPosition = Vector3.zero;
			if (anim)
			{
				this._anim.Play(true, false);
			}
			else
			{
				this._anim.GetComponent<UIPanel>().enabled = true;
			}
		}
	}

	public void Hide(bool anim)
	{
		if (this.isShow)
		{
			this.isShow = false;
			if (anim)
			{
				this._anim.Play(false, false);
			}
			else
			{
				base.gameObject.SetActive(false);
			}
		}
	}

	private void Update()
	{
		// Throttles the work below to roughly once per second of frame time.
		this.timeElapsed += Time.deltaTime;
		if (this.timeElapsed < 1f)
		{
			return;
		}
		this.timeElapsed = 0f;
		string text = this.CurrentTime();
		if (this._time.text != text)
		{
			this._time.text = text;
		}
		// While recovery is pending, quest points are derived from the remaining seconds, not read
		// from PlayerData.
		if (DateTime.Now < this.rectime)
		{
			string text2 = Localization.Get("HEALTIME");
			TimeSpan timeSpan = this.rectime - DateTime.Now;
			if (0 < (int)timeSpan.TotalSeconds)
			{
				this._remain.text = string.Format("{0} {1:00}:{2:00}:{3:00}", new object[]
				{
					text2,
					timeSpan.Hours,
					timeSpan.Minutes,
					timeSpan.Seconds
				});
				// With qptmax 10, qpt_rec_sec 60 and 150 seconds left, the slider is (10 - 2.5) /
				// 10 = 0.75 and the label is 10 - 2 - 1 = 7, because a partly recovered point
				// still counts as missing.
				int qptmax = MonoSingleton<DataManager>.instance.playerData.qptmax;
				this._questp.value = (float)(qptmax - timeSpan.TotalSeconds / (double)this.qpt_rec_sec) / (float)qptmax;
				this._questpVal.text = (qptmax - (int)timeSpan.TotalSeconds / this.qpt_rec_sec - (((int)timeSpan.TotalSeconds % this.qpt_rec_sec == 0) ? 0 : 1)).ToString();
			}
			else
			{
				this._questpVal.text = MonoSingleton<DataManager>.instance.playerData.qptmax.ToString();
				this._questp.value = 1f;
				this._remain.text = string.Empty;
			}
			// Reads back the number just written to the label and hides the gauge sprite when it
			// is below 1.
			if (int.Parse(this._questpVal.text) < 1 && this._questpBarSprite.gameObject.activeSelf)
			{
				this._questpBarSprite.gameObject.SetActive(false);
			}
			else if (0 < int.Parse(this._questpVal.text) && !this._questpBarSprite.gameObject.activeSelf)
			{
				this._questpBarSprite.gameObject.SetActive(true);
			}
			this.UpdateColor(false);
			return;
		}
		if (MonoSingleton<DataManager>.instance.playerData != null && !MonoSingleton<ProtocolManager>.instance.isTutorial)
		{
			int qptmax2 = MonoSingleton<DataManager>.instance.playerData.qptmax;
			int qpt = MonoSingleton<DataManager>.instance.playerData.qpt;
			// Shows the larger of qpt and qptmax, so a value above the maximum is kept.
			this._questpVal.text = ((qpt <= qptmax2) ? qptmax2 : qpt).ToString();
			this._questp.value = 1f;
			this._remain.text = string.Empty;
			this.UpdateColor(false);
		}
	}

	private void UpdateColor(bool force = false)
	{
		bool flag = 1f <= this._questp.value;
		// The sprite and colour are only reassigned when the full state changes, unless forced.
		if (flag != this.lastUpdateIsFull || force)
		{
			if (flag)
			{
				this._questpBarSprite.spriteName = "header_frame_gauge_meter_yell";
				this._questpVal.color = Header.colorFull;
			}
			else
			{
				this._questpBarSprite.spriteName = "header_frame_gauge_meter_blue";
				this._questpVal.color = Color.white;
			}
			this.lastUpdateIsFull = flag;
		}
	}

	public string CurrentTime()
	{
		// TimeOfDay renders as hours:minutes:seconds, so joining the first two parts gives HH:MM.
		string[] array = DateTime.Now.TimeOfDay.ToString().Split(new char[]
		{
			':'
		});
		return array[0] + ":" + array[1];
	}

	public void OnTapPlusBtn()
	{
		SceneId[] array = new SceneId[]
		{
			SceneId.ShopCharge,
			SceneId.FreeBattle,
			SceneId.MultiBattle,
			SceneId.RateBattle,
			SceneId.GuildLinkField
		};
		// The shop opens only when the current scene is not one of the listed scenes.
		if (Array.IndexOf<SceneId>(array, MonoSingleton<SceneManager>.instance.CurrentSceneId) == -1)
		{
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.GotoShop();
		}
	}

	public UIPlayAnimation _anim;

	public UILabel _name;

	public UILabel _level;

	public UILabel _coin;

	public UILabel _gran;

	public UILabel _title;

	public UISlider _questp;

	public UILabel _remain;

	public UISprite _exp;

	public UILabel _questpBase;

	public UILabel _questpVal;

	public UILabel _time;

	public UISprite _cover;

	public UISprite _plusBtn;

	public UISprite _questpBarSprite;

	public GameObject _multiAlert;

	private bool isShow;

	private bool isSet;

	private bool lastUpdateIsFull;

	private float timeElapsed;

	private DateTime rectime = DateTime.Now;

	/// <summary>
	/// Seconds needed to recover one quest point, used by the countdown arithmetic in Update.
	/// </summary>
	public int qpt_rec_sec = 60;

	private static Color colorFull = new Color32(byte.MaxValue, 195, 0, byte.MaxValue);
}
