/*
 * Shows a list of messages one at a time in a clipped panel and scrolls each message that is wider
 * than the panel. A scrolling message slides in from the right, pauses, then slides out left at a
 * speed set per character. A message that fits sits centered for the same total time.
 * OnTweenFinished drives the cycle using isNextPlayIntro, and each message's timings override the
 * serialized ones only when positive (for outro pace, when nonzero).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Commons
{
    class Billboard : MonoBehaviour
    {
        [SerializeField]
        UILabel msgLabel;
        [SerializeField]
        float leftAdjust = 0;
        /// <summary>
        /// Makes a message scroll even when it fits inside the panel.
        /// </summary>
        [SerializeField]
        bool forceScroll = false;
        [SerializeField]
        float _introSec = 1.0f;
        [SerializeField]
        float _stopSec = 2.0f;
        /// <summary>
        /// The outro duration is this value times the message length; e.g. 0.1 s and 20 characters
        /// give 2 s.
        /// </summary>
        [SerializeField]
        float _outroSecPerChar = 0.1f;

        TweenPosition tween;
        List<BillboardInfo> messages = new List<BillboardInfo>();
        int msgIndex = 0;
        UIPanel panel;
        BillboardInfo info;
        /// <summary>
        /// True until the intro finishes; it tells OnTweenFinished whether to pause and start the
        /// outro or to move to the next message.
        /// </summary>
        private bool isNextPlayIntro;

        /// <summary>
        /// スクロールが表示領域をはみ出している
        /// </summary>
        private bool isMove
        {
            get
            {
                // Also false when the label or panel is missing, which sends every message down
                // the non-scrolling path.
                return msgLabel != null && panel != null && (msgLabel.width > panel.width || forceScroll);
            }
        }
        void Awake()
        {
            Init();
        }
        internal void SetWidth(float width)
        {
            Init();
            Vector4 overClipRegion = panel.baseClipRegion;
            // Only the clip width changes; the center and height are kept.
            panel.baseClipRegion = new Vector4(overClipRegion.x, overClipRegion.y, width, overClipRegion.w);
        }

        private void Init()
        {
            // Runs once, keyed on panel. The finish handler is attached only to a TweenPosition
            // created here; an existing one is used as it is.
            if (panel == null)
            {
                panel = GetComponent<UIPanel>();
                tween = msgLabel.gameObject.GetComponent<TweenPosition>();
                if (tween == null)
                {
                    tween = msgLabel.gameObject.AddComponent<TweenPosition>();
                    EventDelegate.Set(tween.onFinished, OnTweenFinished);
                }
            }
        }

        internal void SetMessages(List<string> msg, float introSec = 1.0f, float stopSec = 2.0f, float outroSecPerChar = 0.1f)
        {
            Init();
            // Builds a new list and copies the call's timings into every message.
            messages = new List<BillboardInfo>();
            msg.ForEach((s) => { messages.Add(new BillboardInfo(s, introSec, stopSec, outroSecPerChar)); });
            msgIndex = 0;
            UpdateMessage();
        }
        internal void SetMessages(List<BillboardInfo> msg)
        {
            Init();
            // Keeps the caller's list by reference, so later edits to it change what is shown.
            messages = msg;
            msgIndex = 0;
            UpdateMessage();
        }

        private void UpdateMessage()
        {
            isNextPlayIntro = true;
            if (messages.Count > 0)
            {
                msgLabel.gameObject.SetActive(true);
                // Wraps to the first message after the last, so the list loops.
                if (msgIndex >= messages.Count)
                {
                    msgIndex = 0;
                }
                info = messages[msgIndex];
                msgLabel.text = info.message;
                IntroMove();
            }
            else
            {
                // An empty list hides the label and schedules nothing more.
                msgLabel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 右から左へ横切る
        /// </summary>
        private void IntroMove()
        {
            var w = panel.width;
            if (isMove)
            {
                // Example: panel width 400 and label width 600 give a move from x=500 to x=100; a
                // leftAdjust of 150 ends the move at x=150 instead.
                tween.from = new Vector3(w / 2 + msgLabel.width / 2, 0, 0);
                if (leftAdjust > 0) tween.to = new Vector3(-leftAdjust + msgLabel.width / 2, 0, 0);
                else tween.to = new Vector3(-w / 2 + msgLabel.width / 2, 0, 0);
                tween.duration = introSec;
                tween.ResetToBeginning();
                tween.PlayForward();
            }
            else
            {
                // A message that fits is parked at the center, and OnTweenFinished is invoked by
                // name after the summed times; e.g. 1 + 2 + 0.1*10 = 4 s for ten characters.
                tween.value = Vector3.zero;
                Invoke("OnTweenFinished", introSec + stopSec + outroSecPerChar * msgLabel.text.Length);
            }
        }

        /// <summary>
        /// 左端から左の領域外へ抜ける
        /// </summary>
        private void OutroMove()
        {
            var w = panel.width;
            if (leftAdjust > 0) tween.from = new Vector3(-leftAdjust + msgLabel.width / 2, 0, 0);
            else tween.from = new Vector3(-w / 2 + msgLabel.width / 2, 0, 0);
            // Mirrors the intro start; for the 400/600 example it ends at x=-500.
            tween.to = new Vector3(-(w / 2 + msgLabel.width / 2), 0, 0);
            // An empty message gives a zero-length outro.
            tween.duration = outroSecPerChar * msgLabel.text.Length;
            tween.ResetToBeginning();
            tween.PlayForward();
        }

        internal class BillboardInfo
        {
            internal readonly float introSec = 0;
            internal readonly float stopSec = 0;
            internal readonly float outroSecPerChar = 0;
            internal readonly string message = string.Empty;
            internal BillboardInfo(string message, float introSec, float stopSec, float outroSecPerChar)
            {
                this.message = message;
                this.introSec = introSec;
                this.stopSec = stopSec;
                this.outroSecPerChar = outroSecPerChar;
            }
            internal BillboardInfo(IDictionary<string, object> data)
            {
                // Null data leaves every field at zero or empty, and the Billboard timing
                // properties then fall back to the serialized values.
                if(data == null)
                {
                    return;
                }
                object o;
                if (data.TryGetValue("info", out o))
                {
                    this.message = o.ToString();
                }
                if (data.TryGetValue("intro", out o))
                {
                    // float.Parse throws on text that is not a number.
                    this.introSec = float.Parse(o.ToString());
                }
                if (data.TryGetValue("stop", out o))
                {
                    this.stopSec = float.Parse(o.ToString());
                }
                if (data.TryGetValue("outro_pace", out o))
                {
                    this.outroSecPerChar = float.Parse(o.ToString());
                }
            }
        }

        /// <summary>
        /// インポストアニメが終わったら呼ばれる
        /// </summary>
        private void OnTweenFinished()
        {
            // After an intro, wait stopSec and then slide out; after the outro the flag is false,
            // so a scrolling message moves to the next one.
            if (isMove && isNextPlayIntro)
            {
                isNextPlayIntro = false;
                Invoke("OutroMove", stopSec);
            }
            else if (!isMove && messages.Count < 2)
            {
                // 移動メッセージが表示領域内に収まる場合は1回のみ
                return;
            }
            else
            {
                // Runs after an outro, or after the fixed display time of a fitting message when
                // there are two or more messages.
                msgIndex++;
                UpdateMessage();
            }
        }

        /// <summary>
        /// The message's value is used only if it is positive; otherwise the serialized value is
        /// used, or 1 s if that is negative. A serialized 0 is used as it is.
        /// </summary>
        private float introSec { get { return info == null || !(info.introSec > 0) ? (_introSec >= 0 ? _introSec : 1.0f) : info.introSec; } }
        private float stopSec { get { return info == null || !(info.stopSec > 0) ? (_stopSec >= 0 ? _stopSec : 2.0f) : info.stopSec; } }
        /// <summary>
        /// Unlike the other two, any nonzero message value is taken, otherwise the serialized pace,
        /// or 0.1 if that is negative.
        /// </summary>
        private float outroSecPerChar { get { return info == null || info.outroSecPerChar == 0 ? (_outroSecPerChar >= 0 ? _outroSecPerChar : 0.1f) : info.outroSecPerChar; } }
    }
}
