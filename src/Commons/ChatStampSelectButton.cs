/*
 * A single stamp button. Init shows the stamp's sprite, or hides the button when the id does not
 * resolve to a drawable stamp, and a tap reports the stored id to the callback.
 */
using System;
using UnityEngine;

namespace Commons
{
    internal class ChatStampSelectButton : MonoBehaviour
    {
        [SerializeField] private LongTap longTap;
        [SerializeField] private UISprite stampSprite;
        private long stampMid;
        private Action<long> onTapCallback;

        internal void Init(ChatStampUtility utility, long stampMid, Action<long> onTapCallback)
        {
            // Turns off the long-tap component's sound for stamp buttons.
            this.longTap.isEnableToPlaySE = false;
            this.stampMid = stampMid;
            this.onTapCallback = onTapCallback;
            // Wraps the id in the chat stamp text form, so the same check used for messages
            // validates it. An id of 0 always fails and hides the button.
            if (utility.TryToSetStampSprite(string.Format("[stamp:{0}]", stampMid), this.stampSprite))
            {
                this.gameObject.SetActive(true);
                this.stampSprite.MakePixelPerfect();
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }

        public void OnTapThis()
        {
            if (this.onTapCallback != null)
            {
                this.onTapCallback(this.stampMid);
            }
        }
    }
}
