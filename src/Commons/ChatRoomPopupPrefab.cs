/*
 * Drives a chat room popup. AddAsset stores the loader, the send callback and the boot settings,
 * and Init then sets the title and colors by chat type, wires the scroll container to message
 * sizes and positions, and sets up the phrase and stamp pickers. Stamp sends use the send callback
 * for typed text, keep the input box contents, mark the stamp as recently used and start a
 * cooldown that Update counts down. AddAsset must come first, or Init builds the stamp list with
 * no stamps and no stamp utility.
 */
using System;
using System.Collections.Generic;

namespace Commons
{
    using System.Linq;
    using UnityEngine;

    internal class ChatRoomPopupPrefab : MonoBehaviour
    {
        /// <summary>
        /// Selects the title and colors in Init, and the title that comes back when the stamp list
        /// closes.
        /// </summary>
        internal enum CHATTYPE
        {
            GUILD,
            PERSONAL,
        }

        /// <summary>
        /// Reads popup settings from a deserialized dictionary. Each key is optional, and a missing
        /// key leaves its default: an empty list or a zero wait.
        /// </summary>
        internal class BootParam
        {
            internal List<long> myStampIds = new List<long>();
            internal List<int> stampAtlasIds = new List<int>();
            internal float stampResendWaitSecond;

            internal BootParam(IDictionary<string, object> data)
            {
                object obj;
                if (data.TryGetValue("mystamps", out obj))
                {
                    myStampIds.Clear();
                    // Each element is parsed through its string form, so integers boxed as any
                    // numeric type and numeric strings both parse.
                    myStampIds.AddRange((obj as object[]).Select(o => long.Parse(o.ToString())));
                }

                if (data.TryGetValue("atlases", out obj))
                {
                    stampAtlasIds.Clear();
                    stampAtlasIds.AddRange((obj as object[]).Select(o => int.Parse(o.ToString())));
                }

                if (data.TryGetValue("stampwait", out obj))
                {
                    stampResendWaitSecond = float.Parse(obj.ToString());
                }
            }
        }

        /// <summary>
        /// Sub-view that lays out the usable stamps four to a row in a scroll view and passes the
        /// id of a tapped stamp to a callback.
        /// </summary>
        [Serializable]
        internal class StampListView
        {
            [SerializeField] private GameObject baseObject;

            [SerializeField] internal UISprite bgSprite;

            [SerializeField] private UIScrollView scrollView;

            [SerializeField] private GameObject prefab;

            private ChatStampUtility stampUtility;
            private List<List<long>> stampChunkList;
            private Action<long> onTapStampCallback;

            internal void Init(ChatStampUtility stampUtility, IEnumerable<long> useableStamps,
                Action<long> onTapStampCallback)
            {
                this.stampUtility = stampUtility;
                // Splits the ids into rows of four. For example, 10 ids give rows of 4, 4 and 2,
                // and the container fills the short row's spare buttons with id 0.
                stampChunkList = useableStamps.Chunk(4).Select(Enumerable.ToList).ToList();
                this.onTapStampCallback = onTapStampCallback;
            }

            internal void Show()
            {
                baseObject.SetActive(true);
                // Rebuilds the scroll items from the row list each time the view opens, and
                // OnInitailizeItem fills each row by its real index.
                ScrollViewUtility.SetScrollView(this.scrollView, this.prefab, this.stampChunkList,
                    this.OnInitailizeItem, 15);
            }

            internal void Hide()
            {
                baseObject.SetActive(false);
            }

            private void OnInitailizeItem(GameObject obj, int wrapIndex, int realIndex)
            {
                var buttonContainer = obj.GetComponent<ChatStampSelectButtonContainer>();
                // The real index selects the row. The callback field is read when the tap happens,
                // so a later Init changes where taps go.
                buttonContainer.Init(this.stampUtility, this.stampChunkList[realIndex],
                    stampId =>
                    {
                        if (this.onTapStampCallback != null)
                        {
                            this.onTapStampCallback(stampId);
                        }
                    });
            }
        }

        [SerializeField] private UILabel titleLabel;

        [SerializeField] private UISprite bgSprite;

        [SerializeField] private FixedPhraseView fixedPhraseView;

        [SerializeField] private StampListView stampListView;

        [SerializeField] private GameObject showFixedPhraseviewButton;

        [SerializeField] private UIScrollVariableContent container;

        [SerializeField] private UIScrollView scrollView;

        [SerializeField] private UIScrollBar scrollBar;

        [SerializeField] private UISprite stampListButtonSprite;

        [SerializeField] private UIInputEx input;

        [SerializeField] private LongTap sendButton;

        [SerializeField] private UISprite sendButtonSprite;

        [SerializeField] private UILabel sendButtonLabel;

        [SerializeField] internal MessageItem calcItem;

        /// <summary>
        /// When set, assigned message lists are stored reversed, item positions are measured from
        /// the last message rather than read directly, and the scroll bar resets to 0 instead of 1.
        /// </summary>
        [SerializeField] internal bool isReverse;

        /// <summary>
        /// Item size used when there are no messages. onRealIndex also divides by it to estimate a
        /// starting index.
        /// </summary>
        private const int defaultSize = 99999;

        private List<MessageRoomData.MessageData> _messages = new List<MessageRoomData.MessageData>();
        private Action<string> onSendActual;
        private Action onClose;

        private float stampResendWaitSecond;
        private bool isInited;

        private List<long> useableStamps = new List<long>();
        private CHATTYPE chatType;

        /// <summary>
        /// Created in AddAsset and handed to the stamp list view for drawing stamps.
        /// </summary>
        internal ChatStampUtility chatStamp { get; private set; }
        internal CharacterIconAsset iconAsset { get; private set; }

        /// <summary>
        /// The send button state last applied. It starts true, so the first update with empty input
        /// switches the button to disabled.
        /// </summary>
        private bool isBeforeEnabled = true;

        internal List<MessageRoomData.MessageData> messages
        {
            get { return this._messages; }
            set
            {
                // A reversed value becomes a new list and the caller's list is left untouched.
                // Without isReverse, the caller's list is kept by reference.
                this._messages = this.isReverse ? value.AsEnumerable().Reverse().ToList() : value;
            }
        }

        internal void AddAsset(AssetBundleLoader loader, Action<string> onSendActual, BootParam bootParam)
        {
            // Each atlas bundle listed in bootParam is registered on the loader as the utility is
            // built.
            this.chatStamp = new ChatStampUtility(loader, bootParam.stampAtlasIds);
            this.iconAsset = new CharacterIconAsset(loader);
            this.onSendActual = onSendActual;
            this.useableStamps = bootParam.myStampIds;
            this.stampResendWaitSecond = bootParam.stampResendWaitSecond;
        }

        internal void Init(CHATTYPE chatType, UIWrapContent.OnInitializeItem onInitializeItem,
            Action onClose)
        {
            this.chatType = chatType;

            // Only logs the problem; initialization goes on.
            if (!this.gameObject.activeInHierarchy)
            {
                Debug.LogError("Please be active in Hierarchy.");
            }

            // The setup below runs once. Later calls only update chatType, which the stamp list
            // button reads to restore the title.
            if (this.isInited)
            {
                return;
            }

            this.isInited = true;

            Color color;
            switch (chatType)
            {
                case CHATTYPE.GUILD:
                {
                    this.titleLabel.text = Localization.Get("GLD_GUILD_CHAT_1");
                    if (ColorUtility.TryParseHtmlString("#0060FF", out color))
                    {
                        this.bgSprite.color = color;
                        stampListView.bgSprite.color = color;
                    }

                    showFixedPhraseviewButton.SetActive(true);
                    break;
                }
                case CHATTYPE.PERSONAL:
                {
                    this.titleLabel.text = Localization.Get("MSG_ROOM");
                    if (ColorUtility.TryParseHtmlString("#CCCC00", out color))
                    {
                        this.bgSprite.color = color;
                        stampListView.bgSprite.color = color;
                    }

                    showFixedPhraseviewButton.SetActive(true);
                    break;
                }
            }
            this.onClose = onClose;

            this.container.onInitializeItem = onInitializeItem;
            // The container asks for each item's height by real index, and with no messages every
            // item reports defaultSize.
            this.container.onItemSize = realIndex =>
            {
                var size = defaultSize;
                if (this.messages != null && this.messages.Count > 0)
                {
                    size = this.messages[realIndex].size;
                }

                return size;
            };

            // Maps a scroll position to the first real index to draw. Offset is the last message's
            // pos minus its size. Below Offset the estimate |pos| / defaultSize is used; otherwise
            // the last message that passes the position test wins. Example without isReverse:
            // messages at pos 0, 120 and 250, last size 80, give Offset 170. A pos of 200 picks
            // index 2, the last with pos ≥ 200, while a pos of 50 stays at 50/99999 = 0.
            this.container.onRealIndex = (pos) =>
            {
                int start = (int) Mathf.Abs(pos) / defaultSize;

                if (this.messages != null && this.messages.Count > 0)
                {
                    var Offset = this.messages.Last().pos - this.messages.Last().size;

                    if (pos >= Offset)
                    {
                        if (this.isReverse)
                        {
                            // In reverse mode a message's position is Offset minus its own
                            // pos-size, the same measure onRealItemPos uses.
                            var realIndex = this.messages.Select((m, idx) => new {m, idx})
                                .LastOrDefault(m => Offset - (m.m.pos - m.m.size) >= pos);
                            if (realIndex != null)
                            {
                                start = realIndex.idx;
                            }
                        }
                        else
                        {
                            var realIndex = this.messages.Select((m, idx) => new {m, idx})
                                .LastOrDefault(m => m.m.pos >= pos);
                            if (realIndex != null)
                            {
                                start = realIndex.idx;
                            }
                        }
                    }
                }

                return start;
            };

            this.container.onRealItemPos = (realIndex) =>
            {
                // Fallback for an index outside the list places items defaultSize apart; for
                // example, index 2 sits at -199998.
                float itemPosition = -99999 * realIndex;

                if (this.messages != null && this.messages.Count > 0 && realIndex >= 0 &&
                    realIndex < this.messages.Count)
                {
                    if (this.isReverse)
                    {
                        // Reverse layout: the distance of this message's pos-size from the last
                        // message's pos-size, so the last message itself sits at 0.
                        itemPosition = this.messages.Last().pos - this.messages.Last().size -
                                       (this.messages[realIndex].pos - this.messages[realIndex].size);
                    }
                    else
                    {
                        itemPosition = this.messages[realIndex].pos;
                    }
                }

                return itemPosition;
            };

            // A chosen fixed phrase goes through the normal send callback, then the earlier input
            // text is written back so the typed text is not lost.
            this.fixedPhraseView.Init(text =>
            {
                var value = this.input.value;
                if (this.onSendActual != null)
                {
                    this.onSendActual(text);
                }

                this.input.value = value;
                this.fixedPhraseView.Hide();
            });

            // Built from the stamps that AddAsset stored. SendStamp rebuilds it so the most
            // recently used stamps come first.
            this.UpdateStampList();

            // Added only once, because of the isInited guard above, so the handler is never
            // registered twice.
            this.input.onChange.Add(new EventDelegate(this.UpdateSendButtonEnabled));
            this.ClearInput();
            this.UpdateSendButtonEnabled();
            this.ReloadMessageList();
        }

        private void UpdateStampList()
        {
            var stampIds = ChatStampUtility.GetStampIdsOrderByDescendingUsedTime(this.useableStamps);
            this.stampListView.Init(this.chatStamp, stampIds, stampMid =>
            {
                this.SendStamp(stampMid);
                // A tap also toggles the list, which closes it because it is open. This happens
                // even when the cooldown drops the send.
                this.OnClickStampListButton();
            });
        }

        private void SendStamp(long stampMid)
        {
            // Drops the stamp while the cooldown from the previous stamp is still running.
            if (this.resendTime > 0)
            {
                return;
            }

            var value = this.input.value;
            if (this.onSendActual != null)
            {
                this.onSendActual(string.Format("[stamp:{0}]", stampMid));
            }

            this.input.value = value;

            ChatStampUtility.SetLastUsedStampId(stampMid);
            // For example, with stampwait 3, further stamps are ignored for the next 3 seconds of
            // scaled time.
            this.resendTime = this.stampResendWaitSecond;
            this.UpdateStampList();
        }

        internal void ClearInput()
        {
            this.input.value = string.Empty;
        }

        internal void ReloadMessageList()
        {
            // Call after replacing messages so the item count and layout follow the new list.
            this.container.maxIndex = this.messages.Count;
            this.container.SortAlphabetically();
            this.scrollView.ResetPosition();

            scrollBar.value = this.isReverse ? 0 : 1;
        }

        private void UpdateSendButtonEnabled()
        {
            bool enabled = !string.IsNullOrEmpty(this.input.value);
            // Returns early when the state has not changed, so the sprite and colors are only
            // touched on a switch.
            if (this.isBeforeEnabled == enabled)
            {
                return;
            }

            this.sendButton.enabled = enabled;
            this.sendButtonSprite.spriteName =
                string.Format("common_swich_{0}", enabled ? "on" : "off");
            Color color;
            if (enabled)
            {
                if (ColorUtility.TryParseHtmlString("#0088FF", out color))
                {
                    this.sendButtonLabel.effectColor = color;
                }
            }
            else
            {
                if (ColorUtility.TryParseHtmlString("#777777", out color))
                {
                    this.sendButtonLabel.effectColor = color;
                }
            }

            this.sendButton.transform.localScale = Vector3.one;

            this.isBeforeEnabled = enabled;
        }

        public void OnClickShowFixedPhraseView()
        {
            this.fixedPhraseView.Show();
        }

        /// <summary>
        /// Sends the text as typed and does not clear the input itself.
        /// </summary>
        public void OnSend()
        {
            if (this.onSendActual != null)
            {
                this.onSendActual(this.input.value);
            }
        }

        public void OnClickCancelButton()
        {
            if (this.onClose != null)
            {
                this.onClose();
            }
        }

        /// <summary>
        /// Toggles the stamp list. While it is open the title shows the stamp list caption, and
        /// closing it restores the chat type title.
        /// </summary>
        public void OnClickStampListButton()
        {
            if (this.isShowing)
            {
                this.isShowing = false;
                this.stampListView.Hide();
                stampListButtonSprite.spriteName = "stamp_btn_off";
                switch (chatType)
                {
                    case CHATTYPE.GUILD:
                    {
                        this.titleLabel.text = Localization.Get("GLD_GUILD_CHAT_1");
                        break;
                    }
                    case CHATTYPE.PERSONAL:
                    {
                        this.titleLabel.text = Localization.Get("MSG_ROOM");
                        break;
                    }
                }
            }
            else
            {
                this.isShowing = true;
                this.stampListView.Show();
                stampListButtonSprite.spriteName = "stamp_btn_on";
                this.titleLabel.text = Localization.Get("CMN_CHAT_STAMP_LIST");
            }
        }

        #region stamp.resend

        /// <summary>
        /// Whether the stamp list is open; it starts false.
        /// </summary>
        private bool isShowing;

        private float resendTime;

        /// <summary>
        /// Counts the cooldown down with scaled frame time. It may end slightly below zero, which
        /// SendStamp treats as expired.
        /// </summary>
        private void Update()
        {
            if (this.resendTime > 0)
            {
                this.resendTime -= Time.deltaTime;
            }
        }

        #endregion
    }
}
