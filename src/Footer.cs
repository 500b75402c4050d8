/*
 * Drives a bottom navigation bar of six tabs. It shows and hides the bar, selects a tab toggle by
 * using a TYPE value as a list index, turns each tab press into a scene change, and sets the marks
 * and caption bubbles on the tabs. Control applies a key/value dictionary in a fixed order because
 * the quest and battle marks suppress one another. A "next" mark hides the event mark and caption,
 * an event mark hides the caption, and a locked battle tab skips every battle mark. The isShow
 * flag makes repeated Show or Hide calls do nothing.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class Footer : MonoBehaviour
{
	public UIPlayAnimation _anim;
	bool isShow;

	public Animation gridAnim;

	public GameObject battleLockMask;
	public UISprite battleSprite;
	public UILabel battleLabel;
	public GameObject battleGridAnim;
	public BoxCollider battleCollider;
	public GameObject questNextMark;
	public GameObject questEventMark;
	public GameObject battleNextMark;
	public GameObject battleEventMark;
	public UILabel battleNextWins;
	public UILabel tournamentBattles;

	public UIGrid grid;
	public List<UIToggle> buttons = new List<UIToggle>();
	public List<UISpriteAnimation> grids = new List<UISpriteAnimation>();

	public CaptionMark homeCapt;
	public CaptionMark questCapt;
	public CaptionMark battleCapt;
	public CaptionMark partyCapt;
	public CaptionMark shopCapt;
	public CaptionMark gachaCapt;

	/// <summary>
	/// Dark grey tint for the battle sprite and label while the battle tab is locked.
	/// </summary>
	static Color maskColor = new Color32(80, 80, 80, 255);
	
	/// <summary>
	/// HOME to GACHA are 0 to 5 and double as indices into buttons and grids; NONE is -1 so that
	/// index checks reject it.
	/// </summary>
	public enum TYPE
	{
		HOME,
		QUEST,
		BATTLE,
		PARTY,
		SHOP,
		GACHA,
		NONE = -1,
	}
	
	/// <summary>
	/// Set by each tab press handler before its scene change; stays NONE until the first tap.
	/// </summary>
	public TYPE lastTapType = TYPE.NONE;

	void Start()
	{
		// Spreads the scaled screen width evenly over the grid's children, e.g. a width of 1080
		// over 6 children gives cells 180 wide; with no children the division is skipped.
		if (grid.transform.childCount > 0) {
			if (UIScaler.enableScaler) {
				grid.cellWidth = ((float)UIScaler.GetWidth(GetComponentInParent<UIRoot>())) / grid.transform.childCount;
			}
			grid.Reposition();
		}
	}

	public void Show(bool anim)
	{
		if(!isShow) {
			isShow = true;
			gameObject.SetActive(true);

			// Puts the animated object back at its resting position before it is played or shown
			// directly.
			_anim.transform.localPosition = Vector3.zero;
			if(anim) _anim.Play(true);
			else _anim.GetComponent<UIPanel>().enabled = true;
			
			gridAnim.Play(gridAnim.clip.name);
		}
	}
	
	public void Hide(bool anim)
	{
		// Without animation the whole object is deactivated at once; with animation it stays
		// active and only the animation runs backwards.
		if(isShow) {
			isShow = false;
			if(anim) _anim.Play(false);
			else gameObject.SetActive(false);
		}
	}
	
	public void SetActiveButton(TYPE type)
	{
		int no = (int)type;
		// NONE (-1) and any type past the end of buttons are ignored.
		if (no >= 0 && no < buttons.Count) {
			buttons[no].value = true;
		}
	}

	/// <summary>
	/// Every toggle tweens instantly only for this one selection, then goes back to animated
	/// transitions.
	/// </summary>
	public void SetActiveButtonFast(TYPE type)
	{
		foreach (var elem in buttons) {
			elem.instantTween = true;
		}

		SetActiveButton(type);

		foreach (var elem in buttons) {
			elem.instantTween = false;
		}
	}

	public void ResetButtons()
	{
		foreach (var elem in buttons) {
			elem.value = false;
		}
	}

	/// <summary>
	/// Write-only switch for tab input: it enables or disables each toggle's BoxCollider and skips
	/// toggles that have none.
	/// </summary>
	public bool isEnable {
		set {
			foreach (var elem in buttons) {
				BoxCollider col = elem.GetComponent<BoxCollider>();
				if (col != null) {
					col.enabled = value;
				}
			}
		}
	}

	public void OnPressHome()
	{
		lastTapType = TYPE.HOME;
		SceneManager.instance.ChangeScene(SceneId.MyPage);
	}

	public void OnPressQuest()
	{
		lastTapType = TYPE.QUEST;
		SceneManager.instance.ChangeScene(SceneId.Quest);
	}

	public void OnPressBattle()
	{
		lastTapType = TYPE.BATTLE;
		SceneManager.instance.ChangeScene(SceneId.BattleTop);
	}

	/// <summary>
	/// The locked battle tab stacks an alert scene instead of changing scene, and leaves
	/// lastTapType unchanged.
	/// </summary>
	public void OnPressBattleLock()
	{
		Alert.cautionDesc = Localization.Format("CMN_BATTLE_LOCK", System.Environment.NewLine);
		SceneManager.instance.AddScene(SceneId.Alert);
	}

	public void OnPressParty()
	{
		lastTapType = TYPE.PARTY;
		SceneManager.instance.ChangeScene(SceneId.Party);
	}

	public void OnPressShop()
	{
		lastTapType = TYPE.SHOP;
		SceneManager.instance.ChangeScene(SceneId.Shop);
	}

	public void OnPressGacha()
	{
		lastTapType = TYPE.GACHA;
		SceneManager.instance.ChangeScene(SceneId.Gacha);
	}

	public void OnGridTrigger(int index)
	{
		// Indices at or past the end of grids are ignored; the sprite animation restarts from its
		// first frame.
		if (index < grids.Count) {
			UISpriteAnimation anim = grids[index];
			anim.ResetToBeginning();
			anim.Play();
		}
	}

	/// <summary>
	/// Locking greys out the tab, hides its grid animation, disables its collider and also clears
	/// the battle caption.
	/// </summary>
	public void EnableBattleButton(bool on = true)
	{
		if (on) {
			battleLockMask.SetActive(false);
			battleSprite.color = Color.white;
			battleLabel.color = Color.white;
			battleGridAnim.SetActive(true);
			battleCollider.enabled = true;
		} else {
			battleLockMask.SetActive(true);
			battleSprite.color = maskColor;
			battleLabel.color = maskColor;
			battleGridAnim.SetActive(false);
			battleCollider.enabled = false;
			SetCaptionMark(TYPE.BATTLE, null);
		}
	}

	public void EnableBattleNextMark(bool on, int wins = 0)
	{
		// The wins text is written even when the mark is switched off; showing the mark hides the
		// battle event mark and caption.
		battleNextMark.SetActive(on);
		battleNextWins.text = wins.ToString();
		if (on) {
			EnableBattleEventMark(false);
			SetCaptionMark(TYPE.BATTLE, null);
		}
	}

	public void EnableBattleEventMark(bool on)
	{
		battleEventMark.SetActive(on);
		if (on) {
			SetCaptionMark(TYPE.BATTLE, null);
		}
	}

	public void EnableQuestNextMark(bool on)
	{
		questNextMark.SetActive(on);
		if (on) {
			EnableQuestEventMark(false);
			SetCaptionMark(TYPE.QUEST, null);
		}
	}

	public void EnableQuestEventMark(bool on)
	{
		// The event mark can only appear while the quest next mark is inactive; otherwise it is
		// forced off.
		if (!questNextMark.activeSelf) {
			questEventMark.SetActive(on);
			if (on) {
				SetCaptionMark(TYPE.QUEST, null);
			}
		} else {
			questEventMark.SetActive(false);
		}
	}

	public void tournamentBattleCount(string str)
	{
		// Hidden for null or empty text and for numbers below 1; e.g. "0" hides the label, while
		// "3" or non-numeric text shows it.
		if (!string.IsNullOrEmpty(str)) {
			tournamentBattles.text = str;
			int num;
			tournamentBattles.gameObject.SetActive (!(int.TryParse (str, out num) && num < 1));
		} else {
			tournamentBattles.gameObject.SetActive (false);
		}
	}

    /// <summary>
    /// Pairs a caption bubble object with the label that holds its text.
    /// </summary>
    [Serializable]
    public class CaptionMark
	{
		public GameObject obj;
		public UILabel label;
	}

	/// <summary>
	/// Null or empty text hides the bubble; a type with no caption, such as NONE, returns without
	/// any change.
	/// </summary>
	public void SetCaptionMark(TYPE type, string text)
	{
		CaptionMark data = null;

		switch (type) {
		case TYPE.HOME: data = homeCapt; break;
		case TYPE.QUEST: data = questCapt; break;
		case TYPE.BATTLE: data = battleCapt; break;
		case TYPE.PARTY: data = partyCapt; break;
		case TYPE.SHOP: data = shopCapt; break;
		case TYPE.GACHA: data = gachaCapt; break;
		}

		if (data == null) {
			return;
		}

		if (!string.IsNullOrEmpty(text)) {
			data.label.text = text;
			data.obj.SetActive(true);
		} else {
			data.obj.SetActive(false);
		}
	}

	/// <summary>
	/// Each mark value is read with int.Parse on its string form, so a non-integer value throws a
	/// FormatException. q_next is applied before the activeSelf checks so that they see the updated
	/// state.
	/// </summary>
	public void Control(IDictionary<string, object> data)
	{
		object ret;

		// キャプション
		if (data.TryGetValue("h_capt", out ret)) {
			SetCaptionMark(TYPE.HOME, ret.ToString());
		}

		// クエストネクストマーク
		if (data.TryGetValue("q_next", out ret)) {
			EnableQuestNextMark(int.Parse(ret.ToString()) == 1);
		}

		// クエストイベントマーク
		if (!questNextMark.activeSelf) {
			// クエストイベントマーク
			if (data.TryGetValue("q_event", out ret)) {
				EnableQuestEventMark(int.Parse(ret.ToString()) == 1);
			}

			// クエストキャプション
			if (!questEventMark.activeSelf) {
				if (data.TryGetValue("q_capt", out ret)) {
					SetCaptionMark(TYPE.QUEST, ret.ToString());
				}
			}
		}

		// バトルロック
		if (data.TryGetValue("b_lock", out ret)) {
			// A b_lock value of 1 means locked, so the button is enabled with the opposite value.
			bool on = (int.Parse(ret.ToString()) == 1);
			EnableBattleButton(!on);
		}

		// バトルロックマスク
		if (!battleLockMask.activeSelf) {
			// バトルネクストマーク
			if (data.TryGetValue("b_next", out ret)) {
				int n = int.Parse(ret.ToString());
				// A count above zero shows the next mark with that count as its text, e.g. 3 shows
				// "3"; 0 or less hides it.
				EnableBattleNextMark(0 < n, n);
			}

			// バトルネクストマスク
			if (!battleNextMark.activeSelf) {
				// バトルイベントマーク
				if (data.TryGetValue("b_event", out ret)) {
					EnableBattleEventMark(int.Parse(ret.ToString()) == 1);
				}

				// バトルキャプション
				if (!battleEventMark.activeSelf) {
					if (data.TryGetValue("b_capt", out ret)) {
						SetCaptionMark(TYPE.BATTLE, ret.ToString());
					}
				}
			}
		}

		// パーティキャプション
		if (data.TryGetValue("p_capt", out ret)) {
			SetCaptionMark(TYPE.PARTY, ret.ToString());
		}

		// ショップキャプション
		if (data.TryGetValue("s_capt", out ret)) {
			SetCaptionMark(TYPE.SHOP, ret.ToString());
		}

		// ガチャキャプション
		if (data.TryGetValue("g_capt", out ret)) {
			SetCaptionMark(TYPE.GACHA, ret.ToString());
		}
	}
}
