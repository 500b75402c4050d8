/*
 * Drives the guild chat panel by binding a virtual scroll list to the message list held by the log
 * popup, loading past messages over HTTP and then receiving live ones over a socket. AddAsset must
 * supply the field data and initialise the popup before OnLoadAsset registers the socket handlers,
 * activates the view and requests the log. The log response calls Connect. The "connect" event
 * emits the session, user and guild ids, and the server answers with "g connected". Each message's
 * size and position are computed once by calcItem.SetupSize, and the scroll callbacks only read
 * those cached values. A send that fails to connect is held and replayed after "g connected".
 */
namespace LinkField
{
    using System.Linq;
    using UnityEngine;
    using SocketIO;

    public class LinkFieldChatView : MonoBehaviour
    {
        [SerializeField] private UIInputEx input = null;
        [SerializeField] private MessageItem calcItem = null;
        [SerializeField] private Commons.ChatApiManager chatManager = null;
        [SerializeField] private Commons.FixedPhraseView fixedPhraseView = null;
        [SerializeField] private UIScrollVariableContent container = null;
        [SerializeField] private UIScrollView scrollView = null;
        [SerializeField] private UIScrollBar scrollBar = null;
        [SerializeField] private GameObject SendButton = null;
        [SerializeField] private LinkFieldChatLogPopup chatLogPopup = null;
        /// <summary>
        /// Tells callers whether the full log popup is currently shown.
        /// </summary>
        internal bool isActivatedLogPopup
        {
            get
            {
                return chatLogPopup.gameObject.activeSelf;
            }
        }
        /// <summary>
        /// Set only by AddAsset; OnLoadAsset and OnInitializeItem read guild and member data from
        /// it.
        /// </summary>
        private LinkFieldData data;
        /// <summary>
        /// Only one pending text is kept, so a second failed send before reconnection replaces the
        /// first.
        /// </summary>
        private bool isPending = false;
        private string pendingText = null;
        /// <summary>
        /// Fallback item size used when there are no messages, and the divisor that estimates an
        /// index from a scroll offset.
        /// </summary>
        private const int defaultSize = 99999;
        /// <summary>
        /// Keeps the unread reset to at most one emit per view instance, even if "g connected"
        /// arrives again after a reconnect.
        /// </summary>
        private bool isSendedResetUnread;

        private void Awake()
        {
            // The container asks these callbacks for item content, size and position instead of
            // measuring its items.
            container.onInitializeItem = OnInitializeItem;
            container.onItemSize = OnItemSize;
            container.onRealIndex = OnRealIndex;
            container.onRealItemPos = OnRealItemPos;
            input.onChange.Add(new EventDelegate(UpdateSendButtonEnabled));
            // Applies the starting state, because the delegate added above runs only on later
            // edits.
            UpdateSendButtonEnabled();
            fixedPhraseView.Hide();
        }

        internal void AddAsset(AssetBundleLoader loader, LinkFieldData data)
        {
            this.data = data;
            chatLogPopup.Init(loader, data);
        }

        internal void OnLoadAsset()
        {
            fixedPhraseView.Init(OnClickSetPatternStr);
            // Identifies the session, user and guild as soon as the socket connects; the server's
            // "g connected" reply is handled below.
            chatManager.SetEventCallback("connect", (e) =>
                {
                    chatManager.Emit("g connected", new System.Collections.Generic.Dictionary<string, string>()
                    {
                        { "sessionid",  MonoSingleton<ProtocolManager>.instance.GetSessionId() },
                        { "uid", MonoSingleton<DataManager>.instance.playerData.uid },
                        { "gid", data.myGuild.gid.ToString() },
                    });
                });
            chatManager.SetEventCallback("error", (e) =>
                {
                });
            chatManager.SetEventCallback("close", (e) =>
                {
                    chatManager.Close();
                });

            chatManager.SetEventCallback("g connected", (e) =>
                {
                    // The unread reset is skipped when the chat API setting is on.
                    if (!MonoSingleton<SystemSetting>.instance.isUseChatAPI && !isSendedResetUnread)
                    {
                        // 未読をリセット
                        chatManager.Emit("g reset unread", null);
                        isSendedResetUnread = true;
                    }
                    MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
                    // Replays a send that failed for lack of connection; the flag is cleared
                    // before the call so that a new failure can set it again.
                    if (isPending)
                    {
                        isPending = false;
                        OnSendActual(pendingText);
                    }
                });
            
            chatManager.SetEventCallback("g message", (e) =>
                {
                    Debug.Log("[SocketIO] Message received: " + e.name + " " + e.data);
                    var userId = "0";
                    e.data.GetField(ref userId, "uid");
                    var msg = string.Empty;
                    e.data.GetField(ref msg, "text");
                    var date = string.Empty;
                    e.data.GetField(ref date, "date");
                    var message = new MessageRoomData.MessageData()
                    {
                        uid = long.Parse(userId),
                        msg = msg,
                        date = date,
                    };

                    // Messages containing an NG word are dropped before they reach the list or the
                    // layout.
                    if (MonoSingleton<DataManager>.instance.FindNGWord(msg))
                    {
                        return;
                    }

                    // Positions run downward: a new message starts at the last message's pos minus
                    // its size. For example, if the last message has pos -200 and size 80, the new
                    // one is laid out from -280.
                    var messages = chatLogPopup.messages;
                    if (messages != null && messages.Count > 0)
                    {
                        var last = messages.Last();
                        calcItem.SetupSize(message, last.pos - last.size);
                        messages.Add(message);
                    }
                    else
                    {
                        // When no list exists yet, a new one is first handed to the popup so that
                        // both sides work on the same list, and layout starts at 0.
                        chatLogPopup.UpdateMessages(messages = new System.Collections.Generic.List<MessageRoomData.MessageData>());
                        calcItem.SetupSize(message, 0f);
                        messages.Add(message);
                    }
                    UpdateMessages();
                });

            gameObject.SetActive(true);
            // Refreshes the container with whatever list the popup already holds before the log
            // request returns.
            UpdateMessages();
            var request = new ProtocolService.DefaultService();
            request.url = "guild/chatlog/";
            request.request.param.Add("gid", data.myGuild.gid);
            request.onRecieveResponse += (response) =>
            {
                var param = response.responseObject.param;
                object messages = null;
                if (param.TryGetValue("messages", out messages))
                {
                    // Each raw entry is parsed once for the NG-word test and again for the kept
                    // list; entries whose text matches an NG word are left out.
                    chatLogPopup.UpdateMessages((messages as object[])
                                                .Where(o => !MonoSingleton<DataManager>.instance.FindNGWord(new MessageRoomData.MessageData(o as System.Collections.Generic.IDictionary<string, object>).msg))
                                                .Select(o => new MessageRoomData.MessageData(o as System.Collections.Generic.IDictionary<string, object>))
                                                .ToList());
                }
                // Lays out the whole log from 0, feeding each returned position into the next call
                // so that positions stay contiguous.
                float lastRealPos = 0f;
                foreach (var m in chatLogPopup.messages)
                {
                    lastRealPos = calcItem.SetupSize(m, lastRealPos);
                }
                UpdateMessages();
                // The socket is opened only after the history is in place, so live messages are
                // appended after it.
                chatManager.Connect();
                MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
            };
            ProtocolManager.Request(request);

        }

        /// <summary>
        /// Resets the item count, re-sorts the container, resets the scroll view and sets the bar
        /// to 1. The popup list is reloaded only while the popup is visible.
        /// </summary>
        public void UpdateMessages()
        {
            container.maxIndex = chatLogPopup.messages.Count;
            // スクロール位置をリセット
            container.SortAlphabetically();
            scrollView.ResetPosition();
            scrollBar.value = 1;
            if (chatLogPopup.gameObject.activeSelf)
            {
                chatLogPopup.ReloadMessageList();
            }
        }
        public void OnClickSelectPatternStrBtn()
        {
            fixedPhraseView.Show();
        }
        /// <summary>
        /// The typed text is saved before the fixed phrase is sent and written back right after the
        /// send call returns.
        /// </summary>
        public void OnClickSetPatternStr(string text)
        {
            var str = input.value;
            OnSendActual(text);
            input.value = str;
            fixedPhraseView.Hide();
        }

        /// <summary>
        /// If the sender's uid, compared as a string, is not in memberList, the item is not
        /// initialised.
        /// </summary>
        private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
        {
            var myUid = MonoSingleton<DataManager>.instance.playerData.uid;
            var messages = chatLogPopup.messages;
            if (messages != null && messages.Count > 0 && messages.Count > realIndex)
            {
                var item = go.GetComponent<MessageItem>();
                var msgData = messages[realIndex];
                var member = data.memberList.FirstOrDefault(m => m.uid == msgData.uid.ToString());
                if (member != null)
                {
                    item.Init(member.iconData, member.name, chatLogPopup.iconAsset, msgData, member.uid == myUid, member.IsMaster, member.IsSubMaster, chatLogPopup.chatStamp);
                }
            }
        }

        /// <summary>
        /// Returns the cached size of the message, or defaultSize when the list is empty or null.
        /// </summary>
        public int OnItemSize(int realIndex)
        {
            var size = defaultSize;

            var messages = chatLogPopup.messages;
            if (messages != null && messages.Count > 0)
            {
                size = messages[realIndex].size;
            }
            return size;
        }

        /// <summary>
        /// The estimate casts the absolute offset to int before dividing, so any offset under 99999
        /// gives 0. Within the laid-out range, the result is the last index whose pos is at or
        /// above the offset. With positions 0, -80 and -200 and an offset of -150, indices 0 and 1
        /// qualify, so 1 is returned.
        /// </summary>
        public int OnRealIndex(float pos)
        {
            int index = (int)Mathf.Abs(pos) / defaultSize;

            var messages = chatLogPopup.messages;
            if (messages != null && messages.Count > 0)
            {
                var first = messages.Last().pos - messages.Last().size;
                if (pos >= first)
                {
                    var msgD = messages.Select((m, idx) => new { m, idx }).LastOrDefault(m => m.m.pos >= pos);
                    if (msgD != null)
                    {
                        index = msgD.idx;
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Out-of-range indices fall back to steps of 99999 below 0, matching the defaultSize
        /// estimate in OnRealIndex.
        /// </summary>
        public float OnRealItemPos(int realIndex)
        {
            float pos = -99999 * realIndex;
            var messages = chatLogPopup.messages;
            if (messages != null && messages.Count > 0 && realIndex >= 0 && realIndex < messages.Count)
            {
                pos = messages[realIndex].pos;
            }
            return pos;
        }

        /// <summary>
        /// The send button is shown only while the input has text.
        /// </summary>
        public void UpdateSendButtonEnabled()
        {
            SendButton.SetActive(!string.IsNullOrEmpty(input.value));
        }

        public void OnSend()
        {
            OnSendActual(input.value);
        }

        /// <summary>
        /// On success both the view's input and the popup's input are cleared. On connection
        /// failure the text is stored for replay when "g connected" arrives.
        /// </summary>
        internal void OnSendActual(string text)
        {
            chatManager.OnSendMessage
            (
                text,
                "g message",
                "chat/guild/send/",
                null,
                successCallback:() => {
                    input.value = string.Empty;     // 送信に成功したらテキストを削除する
                    chatLogPopup.ClearInput();
                },
                connectionFailureCallback:() => {
                    pendingText = text;
                    isPending = true;
                }
            );
        }

        public void OnClickOpenChatLogButton()
        {
            chatLogPopup.Show();
        }

    }
}
