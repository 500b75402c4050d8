/*
 * Builds one guild event row from a server dictionary and turns taps into owner callbacks. The
 * nested Data parses the row's fields and maps its action code to a scene change. Init binds a
 * Data to the banner, event button and ranking button, and each OnTap method passes that same Data
 * to whichever delegate the owner assigned. Init has to run before any tap, because the tap
 * handlers pass along whatever Data was last stored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildEventItem : MonoBehaviour
{
	// バナー画像
	[SerializeField]
	UITexture bannerTexture;
	[SerializeField]
	Commons.LongTap bannerTap;
	// ランキングボタン
	[SerializeField]
	Commons.LongTap rankingBtn;
	// 一覧ボタン
	[SerializeField]
	Commons.LongTap eventBtn;
	// 区切り線
	[SerializeField]
	GameObject bottomLine;

	string imageUrl;

	/// <summary>
	/// Set by Init and passed unchanged to every tap callback. It stays null until Init runs.
	/// </summary>
	Data _data;
	public delegate void OnTapCallback(Data data);
	public OnTapCallback onTapBanner;
	public OnTapCallback onTapRanking;
	public OnTapCallback onTapEvent;

	/// <summary>
	/// データクラス
	/// </summary>
	public class Data
	{
		/// <summary>
		/// Init treats these values for both buttons: NONE hides the button, DISABLE shows it
		/// disabled, and any other value shows it enabled, including ENABLE and undeclared codes.
		/// </summary>
		public enum EVENTACTION {
			DISABLE = -1,							// 無効状態で表示
			NONE = 0,
			EVENT_QUEST = 1,						// イベントクエスト一覧
			BATTLE_TOP = 2,							// バトルTOP
			COLOSSEUM = 3,							// 闘技場
			DIRECT_SCENEID = 100,					// シーンIDで直接切り替え
			SHARE_EVENT = 101,						// シェアイベント
			ENABLE = 999,							// 常に有効
		}

		public string eventId;
		public string imgUrl;
		public string imgTapUrl;
		public EVENTACTION evAct;
		/// <summary>
		/// With this default, a row without rankact shows an active ranking button. evAct defaults
		/// to NONE (0), so a row without evact hides the event button.
		/// </summary>
		public EVENTACTION rankAct = EVENTACTION.ENABLE;
		public List<string> subIds = new List<string>();
		public bool hideBorder;

		/// <summary>
		/// Each known key is read only if it is present, so missing keys leave the defaults. evact
		/// and rankact go through int.Parse, which throws on non-numeric text. An undeclared number
		/// is cast as it is, so 7 becomes an unnamed EVENTACTION. subids must be an object array,
		/// or the cast throws.
		/// </summary>
		public Data (IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue ("evid", out obj)) {
				eventId = obj.ToString ();
			}
			if (data.TryGetValue ("imgurl", out obj)) {
				imgUrl = obj.ToString ();
			}
			if (data.TryGetValue ("imgtapurl", out obj)) {
				imgTapUrl = obj.ToString ();
			}
			if (data.TryGetValue ("evact", out obj)) {
				evAct = (EVENTACTION)(int.Parse (obj.ToString ()));
			}
			if (data.TryGetValue ("rankact", out obj)) {
				rankAct = (EVENTACTION)(int.Parse (obj.ToString ()));
			}
			if (data.TryGetValue ("subids", out obj)) {
				foreach (object sub in ((object[])obj)) {
					subIds.Add (sub.ToString ());
				}
			}
		}

		/// <summary>
		/// シーン切り替え
		/// </summary>
		public void ChangeEventScene ()
		{
			// NONE, DISABLE, ENABLE and undeclared codes match no branch, so no scene change
			// happens.
			if (evAct == EVENTACTION.EVENT_QUEST) {
				EventQuestBootParam eventQuestParam = new EventQuestBootParam ();
				eventQuestParam.isSpecialQuest = false;
				MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.EventQuestSelect, eventQuestParam);
			} else if (evAct == EVENTACTION.BATTLE_TOP) {
				MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.BattleTop);
			} else if (evAct == EVENTACTION.COLOSSEUM) {
				MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.Colosseum);
			} else if (evAct == EVENTACTION.DIRECT_SCENEID) {
				// IDで直接指定は先頭のみ
				if (subIds.Count > 0 && !string.IsNullOrEmpty(subIds[0])) {
					// Only the first subId is parsed as a scene ID, so "12" opens SceneId 12. A
					// non-numeric first entry throws.
					MonoSingleton<SceneManager>.instance.ChangeScene ((SceneId)(int.Parse(subIds [0])));
				}
			} else if (evAct == EVENTACTION.SHARE_EVENT) {
				MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.ShareEvent);
			}
		}
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="imageLoader">Image loader.</param>
	/// <param name="data">Data.</param>
	public void Init (ImageLoader imageLoader, Data data)
	{
		_data = data;

		// Clearing the texture first stops a reused row from keeping its old banner while the new
		// one loads, or when imgUrl is empty.
		bannerTexture.mainTexture = null;

		if (!string.IsNullOrEmpty (data.imgUrl)) {
			imageLoader.LoadTexture (bannerTexture, data.imgUrl);
		}

		// The banner accepts taps only when a tap URL exists.
		bannerTap.GetComponent<BoxCollider> ().enabled = !string.IsNullOrEmpty (data.imgTapUrl);

		if (data.evAct == Data.EVENTACTION.NONE) {
			eventBtn.gameObject.SetActive (false);
		} else if (data.evAct == Data.EVENTACTION.DISABLE) {
			eventBtn.gameObject.SetActive (true);
			eventBtn.isEnabled = false;
		} else {
			eventBtn.gameObject.SetActive (true);
			eventBtn.isEnabled = true;
		}

		if (data.rankAct == Data.EVENTACTION.NONE) {
			rankingBtn.gameObject.SetActive (false);
		} else if (data.rankAct == Data.EVENTACTION.DISABLE) {
			rankingBtn.gameObject.SetActive (true);
			rankingBtn.isEnabled = false;
		} else {
			rankingBtn.gameObject.SetActive (true);
			rankingBtn.isEnabled = true;
		}

		bottomLine.SetActive (!data.hideBorder);
	}

	/// <summary>
	/// バナーがタップされた
	/// </summary>
	public void OnTapBanner ()
	{
		if (onTapBanner != null) {
			onTapBanner (_data);
		}
	}

	/// <summary>
	/// ランキングがタップされた
	/// </summary>
	public void OnTapRanking ()
	{
		if (onTapRanking != null) {
			onTapRanking (_data);
		}
	}

	/// <summary>
	/// 一覧ボタンがタップされた
	/// </summary>
	public void OnTapEvent ()
	{
		if (onTapEvent != null) {
			onTapEvent (_data);
		}
	}
}
