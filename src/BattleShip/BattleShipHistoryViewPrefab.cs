/*
 * Builds one row of a battle history list. The nested Data parses a string-keyed dictionary into
 * readonly fields and queues the favourite character id on the icon asset for loading. Init then
 * fills the row from that Data. A row whose uid is null or empty shows only the unfinished group.
 * Otherwise it shows the finished group with icon, title, name, score and a win or lose sprite,
 * and tapping the icon opens a profile scene. The replay button passes the stored replay id to the
 * callback given to Init.
 */
using Commons;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BattleShip
{
	internal class BattleShipHistoryViewPrefab : MonoBehaviour
	{
		internal class Data
		{
			internal readonly int battleNo;

			internal readonly string uid;

			internal readonly string userName;

			internal readonly int title1;

			internal readonly int title2;

			internal readonly string score;

			internal readonly string scoreUnit;

			internal readonly long favMid;

			internal readonly int awake;

			internal readonly bool isWin;

			internal readonly long replayId;

			internal Data(CharacterIconAsset iconAsset, IDictionary<string, object> data)
			{
				object value;
				// Each key is optional, and a missing key leaves its field at the default of 0,
				// null or false. Numbers are parsed from ToString, so a non-numeric value throws
				// FormatException and the row is not built.
				if (data.TryGetValue("no", out value))
				{
					battleNo = int.Parse(value.ToString());
				}
				if (data.TryGetValue("uid", out value))
				{
					uid = value.ToString();
				}
				if (data.TryGetValue("name", out value))
				{
					userName = value.ToString();
				}
				if (data.TryGetValue("title1", out value))
				{
					title1 = int.Parse(value.ToString());
				}
				if (data.TryGetValue("title2", out value))
				{
					title2 = int.Parse(value.ToString());
				}
				if (data.TryGetValue("score", out value))
				{
					score = value.ToString();
				}
				if (data.TryGetValue("unit", out value))
				{
					scoreUnit = value.ToString();
				}
				if (data.TryGetValue("favmid", out value))
				{
					favMid = long.Parse(value.ToString());
				}
				if (data.TryGetValue("awake", out value))
				{
					awake = int.Parse(value.ToString());
				}
				if (data.TryGetValue("result", out value))
				{
					// Only a result of exactly 1 counts as a win; for example, 0 or 2 both give
					// false.
					isWin = (int.Parse(value.ToString()) == 1);
				}
				if (data.TryGetValue("replayid", out value))
				{
					replayId = long.Parse(value.ToString());
				}
				// This runs even when "favmid" is absent, in which case id 0 is queued.
				iconAsset.AddLoadMasterId(favMid);
			}
		}

		[SerializeField]
		private UILabel battleNoLabel;

		[SerializeField]
		private GameObject finishedGroup;

		[SerializeField]
		private CharacterIconBase userIcon;

		[SerializeField]
		private UserTitlePrefab titlePrefab;

		[SerializeField]
		private UILabel userNameLabel;

		[SerializeField]
		private UILabel scoreLabel;

		[SerializeField]
		private UILabel scoreUnitLabel;

		[SerializeField]
		private UISprite resultSprite;

		[SerializeField]
		private GameObject unfinishedGroup;

		private Data data;

		private System.Action<long> onTapCallback;

		internal void Init(CharacterIconAsset iconAsset, Data data, System.Action<long> onTapCallback)
		{
			this.data = data;
			this.onTapCallback = onTapCallback;
			battleNoLabel.text = Localization.Format("BTLSHP_HISTORY_NO_FORMAT", data.battleNo);
			// The early return leaves the icon, labels and result sprite in the finished group as
			// an earlier Init left them.
			if (string.IsNullOrEmpty(data.uid))
			{
				unfinishedGroup.SetActive(true);
				finishedGroup.SetActive(false);
				return;
			}
			unfinishedGroup.SetActive(false);
			finishedGroup.SetActive(true);
			userIcon.Init(new CharacterIconBase.Data(data.favMid)
			{
				awake = data.awake
			}, iconAsset, null);
			titlePrefab.Init(data.title1, data.title2);
			userNameLabel.text = data.userName;
			scoreLabel.text = data.score;
			scoreUnitLabel.text = data.scoreUnit;
			// For example, isWin true gives the sprite name "tournament_text_win".
			resultSprite.spriteName = string.Format("tournament_text_{0}", data.isWin ? "win" : "lose");
			// The lambda captures the data parameter, so the tap opens the profile for the uid
			// from this Init call.
			userIcon.onClickCallback = delegate
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, data.uid);
			};
		}

		public void OnTapReplayButton()
		{
			// The callback is null until Init stores one, so a tap before Init, or after Init with
			// a null callback, does nothing.
			if (onTapCallback != null)
			{
				onTapCallback(data.replayId);
			}
		}
	}
}
