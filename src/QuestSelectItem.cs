/*
 * Drives one quest entry in a quest list: Init fills the caption, name, cost, bonus display, lock
 * or new/clear marks and mission stars from a QuestData.Quest, and hides the entry when given
 * null. Taps are forwarded to callbacks the owner assigns to the public delegate fields, and the
 * detail button opens the quest detail scene with a boot parameter built in Init.
 * UnlockByItemUpdate takes a response after an item unlock, updates the stored status, re-runs
 * Init and, when the quest is no longer locked, points the tap handling at the given quest select
 * popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;	// Dictionary<>
using System.Linq;

public class QuestSelectItem : MonoBehaviour {
	public delegate void OnClickCallback(QuestSelectItem item);

	// Data
	public OnClickCallback	onClick;
	public OnClickCallback	onClickLock;
	public OnClickCallback	onClickOther;

	public OnClickCallback	onClickUnlockByItem;

	// Object
	[SerializeField] private QuestAreaBonusPrefab	bonusPrefab;
	[SerializeField] private UILabel				questCaption;		// クエスト形式(イベント、お手伝いなど)
	[SerializeField] private UILabel				questName;			// クエスト名
	[SerializeField] private UILabel				questPtLabel;
	[SerializeField] private GameObject				consumeQpt;
	[SerializeField] private UILabel				consumeFormat;

	[SerializeField] private QuestSelectCheckMarkButton checkButton;	// ミッション3つ
	[SerializeField] private GameObject			detailButton;
	[SerializeField] private GameObject			lockMask;			// 鍵表示して、スタンプ隠す
	[SerializeField] private GameObject			newMark;
	[SerializeField] private GameObject			clearMark;
	[SerializeField] private UILabel			enableUnlockLabel;

	// ========== ========== ========== ========== ==========
	private QuestData.Quest			data;
	/// <summary>
	/// Rebuilt on every Init, even when data is null, and handed to the detail scene as is when the
	/// detail button is tapped.
	/// </summary>
	private QuestDetail.BootParam	detailBootParam;
	private QuestDetail.OnExecute	onShowDetailDelegate;
	private QuestDetail.OnExecute	onHideDetailDelegate;

	// ============================================================
	// accessor
	public QuestData.Quest Data	{ get{return this.data;} }

	// ========== ========== ========== ========== ==========
	// ========== 初期化
	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(QuestData.Quest data, QuestDetail.OnExecute onShowDetail = null, QuestDetail.OnExecute onHideDetail = null, bool isInGame = false) {
		
		this.data = data;
		this.onShowDetailDelegate = onShowDetail;
		this.onHideDetailDelegate = onHideDetail;

		this.detailBootParam = new QuestDetail.BootParam(data, onShowDetail, onHideDetail, isInGame);

		// ステータスリセット
		this.ResetStatus();

		// ResetStatus has already cleared the marks, so a null quest leaves a blank, inactive
		// entry.
		if(data != null) {
			this.gameObject.SetActive(true);

			// Special quests hide the caption, but its text is still set.
			this.questCaption.gameObject.SetActive(!this.data.isSpecial);
			this.questCaption.text = data.caption;
			this.questName	.text = data.name;
			this.questPtLabel.text = data.questPt.ToString();
			if( string.IsNullOrEmpty(data.consume_format) == false )
			{
				this.consumeFormat.gameObject.SetActive( true );
				this.consumeFormat.text = data.consume_format;
			}
			else
			{
				this.consumeFormat.gameObject.SetActive( false );
			}
			// activeSelf reads the state set just above, so exactly one of the consume format
			// label and the quest point cost object is shown.
			this.consumeQpt.SetActive( !this.consumeFormat.gameObject.activeSelf );

			// Must run before the NEW mark check below, which reads whether this call left the
			// bonus display active.
			this.bonusPrefab.Init(data.campaignData);

			// Locked quests go through SetLockStatus, which calls bonusPrefab.Init(null) again and
			// hides the bonus just set.
			if(data.status == QuestData.Quest.STATUS.LOCKED) {
				// ロック
				this.SetLockStatus();
			}
			else {
				// 通常
				// NEWマークがボーナスキャンぺ表示時は消える
				this.newMark.SetActive(this.data.status == QuestData.Quest.STATUS.NEW && !this.bonusPrefab.gameObject.activeSelf);
				// A special quest that is cleared but disabled (SP_DISABLE_CLEAR) still shows the
				// clear mark.
				this.clearMark.SetActive(this.data.status == QuestData.Quest.STATUS.CLEAR || this.data.status == QuestData.Quest.STATUS.SP_DISABLE_CLEAR);
			}

			// One flag per stamp, in stamp order; this runs for locked quests as well.
			this.checkButton.Init(this.data.stamp.Select(s=>s.clear).ToList());	 // チェック状況
		}
		else {
			this.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void ResetStatus() {
		// すべて非表示
		this.lockMask	.SetActive(false);
		// Passing null is how this class hides the bonus display, here and in SetLockStatus.
		this.bonusPrefab.Init(null);
		this.newMark	.gameObject.SetActive(false);
		this.clearMark	.SetActive(false);
		this.detailButton.SetActive(true);
	}

	/// <summary>
	/// ロックボタン
	/// </summary>
	public void SetLockStatus() {
		this.lockMask	.SetActive(true);
		this.bonusPrefab.Init(null);
		this.newMark	.gameObject.SetActive(false);
		this.clearMark	.SetActive(false);
		this.detailButton.SetActive(false);

		// enableUnlockLabel is changed only here; for quests that can be unlocked it shows the
		// quest's unlock sentence.
		if(this.data.isEnableUnlock) {
			this.enableUnlockLabel.gameObject.SetActive(true);
			this.enableUnlockLabel.text = this.data.enableUnlockSentece;
		}
		else {
			this.enableUnlockLabel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 詳細ボタン
	/// </summary>
	public void OnClickQuestDetail() {
		// detailBootParam carries the quest and the show/hide detail callbacks given to the last
		// Init.
		SceneManager.instance.AddScene(SceneId.QuestDetail, this.detailBootParam);
	}

	/// <summary>
	/// これがプレファブからコールされるのはこれだけのぽ
	/// </summary>
	private void OnClick() {
		// Private, so it is reached by a sent message rather than a direct call. Non-special
		// quests always pass the check below; a special quest passes only when its status is
		// neither SP_DISABLE nor SP_DISABLE_CLEAR, so a special quest in CLEAR status still fires
		// onClick.
		if(this.onClick != null) {
			// 特別な進行.進行不可状態以外の場合だけ有効
			if(!this.data.isSpecial || (this.data.status != QuestData.Quest.STATUS.SP_DISABLE && this.data.status != QuestData.Quest.STATUS.SP_DISABLE_CLEAR)) {
				this.onClick(this);
			}
		}
	}

	/// <summary>
	/// Unlike OnClick, these two do no status check; a null callback makes the tap do nothing.
	/// </summary>
	public void OnClickLock() {
		if(this.onClickLock != null) {
			this.onClickLock(this);
		}
	}

	public void OnClickOther() {
		if(this.onClickOther != null) {
			this.onClickOther(this);
		}
	}

	public void DisableInnerUI() {
		// Only the collider is turned off; ResetStatus later reactivates the button object but
		// leaves this collider disabled.
		BoxCollider col = this.detailButton.GetComponent<BoxCollider>();
		col.enabled = false;
	}

	public void HideDetailButton() {
		this.detailButton.SetActive(false);
	}

	public void HideClearMark() {
		this.clearMark.SetActive(false);
	}

	/// <summary>
	/// 解放情報を更新
	/// </summary>
	/// <param name="unlockResponseData">Unlock response data.</param>
	/// <param name="questSelect">Quest select.</param>
	public void UnlockByItemUpdate(IDictionary<string, object> unlockResponseData, PopupEventQuestSelect questSelect) {
		// ステータス確認
		object val;
		if(unlockResponseData.TryGetValue("quest_status", out val)) {
			// The value is read through its string form, parsed as an integer and cast to STATUS;
			// when the key is missing, the status stays as it was.
			this.data.status = (QuestData.Quest.STATUS)int.Parse(val.ToString());
		}

		// 見た目更新
		this.Init(this.data, this.onShowDetailDelegate, this.onHideDetailDelegate);
		// Only a quest that is no longer locked is rewired: taps go to the popup's OnSelectQuest,
		// long tap is enabled and the lock callback removed, while a still-locked entry keeps its
		// callbacks.
		if(this.data.status != QuestData.Quest.STATUS.LOCKED) {
			this.onClick = questSelect.OnSelectQuest;
			this.GetComponent<Commons.LongTap>().enabled = true;
			this.onClickLock = null;
		}
	}
}
