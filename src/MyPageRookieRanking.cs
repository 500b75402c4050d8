/*
 * Shows the rookie ranking block on the my page as one of two panels, colosseum or battleship,
 * picked by the is_ship flag. Each panel fills its labels from the same server dictionary and
 * keeps the lock_info text. A non-empty lock_info shows the button mask, and the matching click
 * handler then opens an Alert with that text instead of changing scene. The ranking and help
 * buttons open shared scenes whichever panel is shown.
 */
using Ranking;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MyPageRookieRanking : MonoBehaviour
{
	/// <summary>
	/// Colosseum panel; keys missing from the dictionary leave the previous label text in place.
	/// </summary>
	[Serializable]
	private class ColosseumRanking
	{
		[SerializeField]
		private GameObject baseObject;

		[SerializeField]
		private UILabel remainDays;

		[SerializeField]
		private UILabel userRank;

		[SerializeField]
		private UILabel pointLabel;

		[SerializeField]
		private GameObject buttonMask;

		internal string lock_info = string.Empty;

		internal void Show(IDictionary<string, object> data)
		{
			this.baseObject.SetActive(true);
			object obj;
			if (data.TryGetValue("remain", out obj))
			{
				this.remainDays.text = obj.ToString();
			}
			if (data.TryGetValue("rank", out obj))
			{
				// A rank of 0 means the player has not taken part, so 0 shows the
				// non-participation text while 7 is formatted with the rank unit.
				int num = int.Parse(obj.ToString());
				this.userRank.text = ((num != 0) ? Localization.Format("CMN_RANK_UNIT_FORMAT", num) : Localization.Get("CMN_NOT_PARTICIPATION"));
			}
			if (data.TryGetValue("point", out obj))
			{
				// Parsing to int and back normalizes the text, and it throws if the value is not
				// an integer.
				this.pointLabel.text = int.Parse(obj.ToString()).ToString();
			}
			if (data.TryGetValue("lock_info", out obj))
			{
				this.lock_info = obj.ToString();
			}
			this.buttonMask.SetActive(!string.IsNullOrEmpty(this.lock_info));
		}

		internal void Hide()
		{
			this.baseObject.SetActive(false);
		}
	}

	/// <summary>
	/// Same layout as the colosseum panel, without the remaining-days label.
	/// </summary>
	[Serializable]
	private class BattleShipRanking
	{
		[SerializeField]
		private GameObject baseObject;

		[SerializeField]
		private UILabel userRankLabel;

		[SerializeField]
		private UILabel pointLabel;

		[SerializeField]
		private GameObject buttonMask;

		internal string lock_info = string.Empty;

		internal void Show(IDictionary<string, object> data)
		{
			this.baseObject.SetActive(true);
			object obj;
			if (data.TryGetValue("rank", out obj))
			{
				int num = int.Parse(obj.ToString());
				this.userRankLabel.text = ((num != 0) ? Localization.Format("CMN_RANK_UNIT_FORMAT", num) : Localization.Get("CMN_NOT_PARTICIPATION"));
			}
			if (data.TryGetValue("point", out obj))
			{
				this.pointLabel.text = int.Parse(obj.ToString()).ToString();
			}
			if (data.TryGetValue("lock_info", out obj))
			{
				this.lock_info = obj.ToString();
			}
			this.buttonMask.SetActive(!string.IsNullOrEmpty(this.lock_info));
		}

		internal void Hide()
		{
			this.baseObject.SetActive(false);
		}
	}

	[SerializeField]
	private MyPageRookieRanking.ColosseumRanking colosseumRanking;

	[SerializeField]
	private MyPageRookieRanking.BattleShipRanking battleShipRanking;

	public void Init(IDictionary<string, object> data)
	{
		object obj;
		// Only an is_ship value of exactly 1 selects the battleship panel; a missing key or any
		// other value shows the colosseum panel.
		if (data.TryGetValue("is_ship", out obj) && int.Parse(obj.ToString()) == 1)
		{
			this.colosseumRanking.Hide();
			this.battleShipRanking.Show(data);
		}
		else
		{
			this.colosseumRanking.Show(data);
			this.battleShipRanking.Hide();
		}
	}

	public void OnClickRanking()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, new CommonRanking.Param(AddSceneParam.ROOKIE_REALTIME));
	}

	public void OnClickHelp()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Tips, new Tips.BootParam(Tips.CONTENT.ROOKIE_RANKING, null, false));
	}

	public void OnClickColosseum()
	{
		if (string.IsNullOrEmpty(this.colosseumRanking.lock_info))
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Colosseum, null);
		}
		else
		{
			// cautionDesc is set before AddScene so the lock message is already in place when the
			// alert scene is added.
			Alert.cautionDesc = this.colosseumRanking.lock_info;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
		}
	}

	public void OnClickRookieShip()
	{
		if (string.IsNullOrEmpty(this.battleShipRanking.lock_info))
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleShip, BattleShip.BattleShip.BattleShipType.ROOKIE);
		}
		else
		{
			Alert.cautionDesc = this.battleShipRanking.lock_info;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
		}
	}
}
