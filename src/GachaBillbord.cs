///<summary>
///ガチャボード
///</summary>

using System;
using System.Collections.Generic;
using UnityEngine;

public class GachaBillbord : MonoBehaviour {
	
	/// <summary>
	/// One board message with its own scroll time and a scene id; a duration of 0 makes the board
	/// use its own serialized duration instead.
	/// </summary>
	public class BillbordInfo {
	
		public string message = String.Empty;
		public float duration;
		public SceneId sceneId = SceneId.MyPage;
		
		public BillbordInfo() {
		}

		public BillbordInfo(string message, float duration) {
			this.message = message;
			this.duration = duration;
		}

		public BillbordInfo(string message, float duration, SceneId sceneId) {
			this.message = message;
			this.duration = duration;
			this.sceneId = sceneId;
		}

		/// <summary>
		/// Each key is optional and a null dictionary keeps every default. "scene" is parsed as an
		/// int and cast to SceneId, and falls back to MyPage if parsing throws.
		/// </summary>
		public BillbordInfo(IDictionary<string, object> data) {
			if (data == null) {
				return;
			}
			object value;
			if (data.TryGetValue("info", out value)) {
				message = value.ToString();
			}
			if (data.TryGetValue("scene", out value)) {
				try {
					// An enum cast does not check the value is a defined member, so a string such
					// as "3" becomes (SceneId)3 whatever that member is.
					sceneId = (SceneId)int.Parse(value.ToString());
				}
				catch (Exception) {
					sceneId = SceneId.MyPage;
				}
			}
			if (data.TryGetValue("duration", out value)) {
				duration = float.Parse(value.ToString());
			}
		}
	}

	[SerializeField]
	private UILabel msgLabel;
	[SerializeField]
	private float duration = 5.0f;
	[SerializeField]
	private bool forceScroll = false;	//文字数に関わらず常にスクロール

	private List<BillbordInfo> messages = new List<BillbordInfo>();
	private TweenPosition tween;
	private int msgIndex = 0;

	private UIPanel panel;

	private void Awake() {
		Init();
	}
	
	public void SetWidth(float width) {
		Init();
		var clip = panel.baseClipRegion;
		// NGUI clip regions are (center x, center y, width, height), so only the width changes and
		// the center and height are kept.
		panel.baseClipRegion = new Vector4(clip.x, clip.y, width, clip.w);
	}

	/// <summary>
	/// The panel null check makes this run once. It is called from Awake and from every public
	/// setter, so the setters also work when called before Awake has run.
	/// </summary>
	private void Init() {
		if (panel == null) {
			panel = GetComponent<UIPanel>();
			tween = msgLabel.gameObject.GetComponent<TweenPosition>();
			if (tween == null) {
				tween = msgLabel.gameObject.AddComponent<TweenPosition>();
			}
		}
	}

	//メッセージをセット
	public void SetMessages(List<string> msg) {
		Init();
		// A new list is built instead of clearing the old one, because the other overload keeps
		// the caller's list by reference and clearing would change that list.
		messages = new List<BillbordInfo>();
		foreach (var m in msg) {
			messages.Add(new BillbordInfo(m, 0));
		}
		msgIndex = 0;
		UpdateMessage();
	}

	public void SetMessages(List<BillbordInfo> msg) {
		Init();
		// The caller's list is kept by reference, so later changes to it show up when the rotation
		// next reaches them.
		this.messages = msg;
		msgIndex = 0;
		UpdateMessage();
	}

	//メッセージを更新
	private void UpdateMessage() {
		// Cancelling the pending Invoke and stopping the tween lets a new message set restart the
		// rotation without an old timer also advancing it.
		CancelInvoke("OnTweenFinished");
		tween.enabled = false;
		var width = panel.width;
		if (messages.Count > 0) {
			msgLabel.gameObject.SetActive(true);
			if (duration < 1.0f) {
				duration = 1.0f;
			}
			// Wraps to the first message after the last one, and also when the list got shorter
			// than the saved index.
			if (msgIndex >= messages.Count) {
				msgIndex = 0;
			}

			var info = messages[msgIndex];

			//メッセージを設定
			msgLabel.text = info.message;

			//メッセージが表示幅より長ければスクロール
			if (msgLabel.width > width || forceScroll) {
				// The label center starts half the panel plus half the label to the right, so the
				// text enters from just outside the right edge and leaves fully off the left. With
				// a 400 panel and a 600 label it runs from 500 to -500.
				tween.from = new Vector3(width / 2 + msgLabel.width / 2, 0, 0);
				tween.to = new Vector3(-(width / 2 + msgLabel.width / 2), 0, 0);
				tween.duration = info.duration != 0 ? info.duration : duration;
				// Set replaces any earlier handler, so repeated updates do not stack callbacks.
				EventDelegate.Set(tween.onFinished, OnTweenFinished);
				tween.ResetToBeginning();
				tween.PlayForward();
			}
			else {
				tween.value = Vector3.zero;
				// A message that fits is centered and held for the board duration, then the same
				// handler moves on to the next one.
				Invoke("OnTweenFinished", duration);
			}
			msgIndex++;
		}
		else {
			// With no messages nothing is scheduled, so the rotation stops until SetMessages is
			// called again.
			msgLabel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Each finished message calls UpdateMessage again, which keeps the messages looping.
	/// </summary>
	private void OnTweenFinished() {
		//メッセージの再取得
		UpdateMessage();
	}
}
