/*
 * Drives the guild home scene: it reads the scene parameters, queues the background and top-screen
 * assets, and once they load, fetches the chat history before opening a socket chat connection.
 * The fetched log and incoming socket messages share one list, messages, which is passed by
 * reference to the chat room. UpdateMessage mirrors the last three entries of that list into the
 * three topMessages slots. Sending goes through OnSendActual; a failed send is held in pendingText
 * and retried when the server confirms the guild connection. The menu, member list, event view and
 * reward popup are opened from button handlers that reuse the same loaders and homeData.
 */
using System.Collections.Generic;
using System.Linq;
using Commons;
using UnityEngine;

namespace Guild
{
    /// <summary>
    /// ギルドホーム
    /// </summary>
    public class GuildHome : MonoBehaviour
    {
        /// <summary>
        /// StartScene clears this loader before queuing assets and sets its onLoad to OnLoadAsset.
        /// </summary>
        [SerializeField]
        private AssetBundleLoader loader;
        [SerializeField]
        private GameObject main;

        [SerializeField]
        private UITexture bgTexture;

        [SerializeField]
        private GuildHomeTop guildHomeTop;
        [SerializeField]
        private GuildHomeMenu guildHomeMenu;
        [SerializeField]
        private GuildHomeMemberList memberList;

        /// <summary>
        /// Built in StartScene from loader and handed to every child view, so those views can only
        /// be used after StartScene has run.
        /// </summary>
        private BonusData.Loaders loaders;
        /// <summary>
        /// Parsed from the "guildinfo" scene parameter; supplies gid for the chat log request and
        /// the socket handshake, and the member lists used to name message senders.
        /// </summary>
        private GuildData.GuildHomeData homeData;

        /// <summary>
        /// Used as three slots: index 0 holds the oldest and index 2 the newest of the latest three
        /// messages shown on the top screen.
        /// </summary>
        public List<GuildHomeTopMessage> topMessages;

        [SerializeField]
        public GuildHomeChatRoom chatRoom;
        [SerializeField]
        private ChatApiManager chatManager;
        [SerializeField]
        private GuildTournamentRewardsPopup tournamentRewardPopup;

        [SerializeField]
        private LongTap eventButton;
        [SerializeField]
        private GuildHomeEvent eventView;

        [SerializeField]
        private GameObject topContents;
        [SerializeField]
        private GameObject expBar;

        /// <summary>
        /// Chat history followed by messages received over the socket, in arrival order; the same
        /// list instance is given to chatRoom, so adding to it changes what the chat room shows
        /// after a reload.
        /// </summary>
        private List<MessageRoomData.MessageData> messages;

        /// <summary>
        /// Set when a send fails; the next "g connected" event clears it and resends pendingText.
        /// Only one pending text is kept, so a later failure replaces an earlier one.
        /// </summary>
        private bool isPending;
        private string pendingText;

        private void Awake()
        {
            // The main content stays hidden until the chat log response arrives, and the event
            // button stays hidden until the scene parameters say whether an event exists.
            this.main.gameObject.SetActive(false);
            this.guildHomeTop.gameObject.SetActive(true);
            this.eventButton.gameObject.SetActive(false);
        }

        public void OnStartScene(object param)
        {
            this.StartScene(param);
        }

        private void StartScene(object param)
        {
            var dict = param as IDictionary<string, object>;
            int status = 0;
            if (dict.TryGetValue("status", out object statusParam))
            {
                status = int.Parse(statusParam.ToString());
            }

            // A status of 0, or a missing status key, sends the player to the guild entry scene
            // instead of building the home.
            if (status == 0)
            {
                MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);

                return;
            }

            // Clearing first drops assets queued by an earlier visit; loaders must exist before
            // homeData, the reward popup and the top view are built from it.
            this.loader.Clear();
            this.loaders = new BonusData.Loaders(loader);

            if (dict.TryGetValue("guildinfo", out object guildinfoParam))
            {
                this.homeData = new GuildData.GuildHomeData(loaders, guildinfoParam as IDictionary<string, object>);
            }

            if (dict.TryGetValue("bonus_list", out object bonus_listParam))
            {
                this.tournamentRewardPopup.Init(loaders, bonus_listParam);
            }

            // The event button is shown only when this key is present; a value of 1 makes it
            // clickable, and any other number shows it disabled.
            if (dict.TryGetValue("event", out object eventParam))
            {
                bool isEvent = int.Parse(eventParam.ToString()) == 1;

                this.eventButton.gameObject.SetActive(true);
                this.eventButton.isEnabled = isEvent;
            }

            this.loader.Add("common_bg/common_bg_16");

            this.guildHomeTop.AddAsset(loaders, homeData);

            // Socket callbacks are registered here, before Connect is called in RequestChatLog. On
            // connect the client identifies itself with session, user and guild id, and the server
            // answers with "g connected".
            this.chatManager.SetEventCallback("connect", x =>
            {
                this.chatManager.Emit("g connected", new Dictionary<string, string>
                {
                    {"sessionid" , MonoSingleton<ProtocolManager>.instance.GetSessionId() },
                    {"uid" ,MonoSingleton<DataManager>.instance.playerData.uid },
                    {"gid" ,homeData.gid }
                });
            });
            this.chatManager.SetEventCallback("error", x => { });
            this.chatManager.SetEventCallback("close", x =>
            {
                this.chatManager.Close();
            });

            // Confirms the guild channel: hides the loading indicator and resends any message
            // whose send failed earlier.
            this.chatManager.SetEventCallback("g connected", x =>
            {
                MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

                if (this.isPending)
                {
                    this.isPending = false;
                    this.OnSendActual(this.pendingText);
                }
            });
            // Builds a message from the socket payload and drops it if FindNGWord flags its text.
            // uid defaults to "0" when the field is absent.
            this.chatManager.SetEventCallback("g message", x => {
                Debug.Log("[SocketIO] Message received: " + x.name + " " + x.data);
                var uid = "0";
                x.data.GetField(ref uid, "uid");
                var msg = string.Empty;
                x.data.GetField(ref msg, "text");
                var reqdate = string.Empty;
                x.data.GetField(ref reqdate, "date");
                var rsp = new MessageRoomData.MessageData()
                {
                    uid = long.Parse(uid),
                    msg = msg,
                    date = reqdate
                };

                if (MonoSingleton<DataManager>.instance.FindNGWord(msg))
                {
                    return;
                }

                // Each new item's layout position continues from the previous one: it starts at
                // the last item's pos minus its size. When the list is missing or empty, a new
                // list is first handed to the chat room and the item starts at 0.
                if (this.messages != null && this.messages.Count > 0)
                {
                    var m = this.messages.Last();
                    this.chatRoom.calcItem.SetupSize(rsp, m.pos - m.size);
                    this.messages.Add(rsp);
                }
                else
                {
                    this.chatRoom.UpdateMessages(this.messages = new List<MessageRoomData.MessageData>());
                    this.chatRoom.calcItem.SetupSize(rsp, 0.0f);

                    this.messages.Add(rsp);
                }

                this.UpdateMessage();
            });

            this.chatRoom.Init(this.loaders.loader, this.homeData, this.OnSendActual, this.OnClickGuildChat);

            // Set replaces earlier onLoad handlers, so only OnLoadAsset runs when this load
            // completes.
            EventDelegate.Set(this.loader.onLoad, OnLoadAsset);
            this.loader.Load(true);
        }

        public void OnLoadAsset()
        {
            this.bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_16", "bg.png") as Texture2D;

            // The chat log is requested only after the assets are loaded; its response reveals the
            // main view and opens the socket.
            this.RequestChatLog();

            this.tournamentRewardPopup.Show(false);
        }

        /// <summary>
        /// Fetches the guild's chat history, drops messages with flagged words, lays them out, and
        /// then connects the socket, so live messages are appended after the history.
        /// </summary>
        public void RequestChatLog()
        {
            //ギルドチャットログ取得リクエスト
            var request = new ProtocolService.DefaultService();
            request.url = "guild/chatlog/";
            request.request.param.Add("gid", this.homeData.gid);
            request.onRecieveResponse += response =>
            {
                var param = response.responseObject.param;
                if (param.TryGetValue("messages", out object messageParam))
                {
                    this.chatRoom.UpdateMessages(this.messages = (messageParam as object[]).Where(o => !MonoSingleton<DataManager>.instance.FindNGWord(new MessageRoomData.MessageData(o as IDictionary<string, object>).msg)).Select(o => new MessageRoomData.MessageData(o as IDictionary<string, object>)).ToList());
                }
                else
                {
                    // A missing messages key still yields an empty list, so UpdateMessage and
                    // later socket messages always have a list to work with.
                    this.chatRoom.UpdateMessages(this.messages = new List<MessageRoomData.MessageData>());
                }

                // SetupSize returns the position for the next item; starting from 0, each message
                // is placed after the one before it.
                var pos = 0.0f;

                foreach (var m in this.messages)
                {
                    pos = this.chatRoom.calcItem.SetupSize(m, pos);
                }

                this.main.gameObject.SetActive(true);

                this.UpdateMessage();

                // Connecting only after messages is set keeps live messages from arriving before
                // the history is in place.
                this.chatManager.Connect();

                MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

                this.guildHomeTop.OnLoadAsset(this.loaders, this.homeData);
            };
            request.isLoading = false;
            ProtocolManager.Request(request);
        }

        public void OnClickReturn()
        {
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
        }

        /// <summary>
        /// Requests the member list. A non-zero status here leads to the entry scene. On success
        /// the member data is stored in homeData and its assets are loaded, and the member list
        /// opens once the load finishes, where the loading indicator shown below is hidden.
        /// </summary>
        public void OnClickGuildMember()
        {
            var request = new ProtocolService.DefaultService();
            request.url = "guild/member/";
            request.request.param.Add("type", 0);
            request.onRecieveResponse += response =>
            {
                var param = response.responseObject.param;

                int status = 0;
                if (param.TryGetValue("status", out object statusParam))
                {
                    status = int.Parse(statusParam.ToString());
                }

                if (status != 0)
                {
                    MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
                    return;
                }

                this.loaders.loader.Clear();

                this.homeData.SetGuildMemberInfo(loaders, param);

                EventDelegate.Set(this.loaders.loader.onLoad, () =>
                {
                    this.memberList.Init(loaders, homeData, 0);

                    MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
                });

                this.loaders.loader.Load(true);
            };
            request.isLoading = false;
            ProtocolManager.Request(request);

            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        }

        public void OnClickGuildMenu()
        {
            // The top view is hidden while the menu is shown.
            this.guildHomeTop.gameObject.SetActive(false);
            this.guildHomeMenu.ShowAndInit(this.loaders, this.homeData);
        }

        public void OnClickEventButton()
        {
            this.eventView.Show(this.OnEventViewEvent);
        }

        /// <summary>
        /// OPEN hides the top contents and the exp bar behind the event view; RETURN closes the
        /// view and shows them again. Other events are ignored.
        /// </summary>
        private void OnEventViewEvent(GuildHomeEvent.EVENT ev)
        {
            if (ev == GuildHomeEvent.EVENT.OPEN)
            {
                this.topContents.SetActive(false);
                this.expBar.SetActive(false);
            }
            else if (ev == GuildHomeEvent.EVENT.RETURN)
            {
                this.eventView.Hide();
                this.topContents.SetActive(true);
                this.expBar.SetActive(true);
            }
        }

        /// <summary>
        /// Sends on the "g message" event through the guild send path; success clears the input,
        /// and failure stores the text for the retry in the "g connected" handler.
        /// </summary>
        private void OnSendActual(string text)
        {
            this.chatManager.OnSendMessage(text, "g message", "chat/guild/send/", null, () =>
            {
                this.chatRoom.ClearInput();
            }, () =>
            {
                this.pendingText = text;
                this.isPending = true;
            });

        }

        /// <summary>
        /// Fills the three top-screen slots from the end of messages. With five messages, messages
        /// 3 to 5 go to slots 0 to 2. With one message, start is 2, so it fills slot 2 and hides
        /// slots 0 and 1.
        /// </summary>
        private void UpdateMessage()
        {
            if (this.messages.Count > 3)
            {
                foreach (var item in this.messages.Skip(this.messages.Count - 3).Take(3).Select((m, idx) => new { m = m, idx = idx }))
                {
                    // Senders are matched by uid as a string, first among current members and then
                    // among members who left; an unknown sender gets no user and an empty name.
                    var member = this.homeData.guildMembers.FirstOrDefault(m => m.uid == item.m.uid.ToString());
                    if (member != null)
                    {
                        this.topMessages[item.idx].Init(member, member.name, this.loaders.iconAsset, item.m, member.uid == MonoSingleton<DataManager>.instance.playerData.uid, member.IsMaster(), member.IsSubMaster());
                    }
                    else
                    {
                        var user = this.homeData.leavedMembers.FirstOrDefault(l => l.uid == item.m.uid.ToString());
                        // Former or unknown senders are initialised without the own, master and
                        // sub-master flags.
                        this.topMessages[item.idx].Init(user, user == null ? string.Empty : user.name, this.loaders.iconAsset, item.m);
                    }
                }
            }
            else
            {
                var start = 3 - this.messages.Count;
                foreach (var item in this.messages.Select((m, idx) => new { m = m, idx = idx }))
                {
                    NGUITools.SetActive(this.topMessages[item.idx + start].gameObject, true);

                    var member = this.homeData.guildMembers.FirstOrDefault(m => m.uid == item.m.uid.ToString());
                    if (member != null)
                    {
                        this.topMessages[item.idx + start].Init(member, member.name, this.loaders.iconAsset, item.m, member.uid == MonoSingleton<DataManager>.instance.playerData.uid, member.IsMaster(), member.IsSubMaster());
                    }
                    else
                    {
                        var user = this.homeData.leavedMembers.FirstOrDefault(l => l.uid == item.m.uid.ToString());
                        this.topMessages[item.idx + start].Init(user, user == null ? string.Empty : user.name, this.loaders.iconAsset, item.m);
                    }
                }
                for (int i = 0; i < start; i++)
                {
                    NGUITools.SetActive(this.topMessages[i].gameObject, false);
                }
            }

            // The chat room list is refreshed only while it is active.
            if (NGUITools.GetActive(this.chatRoom))
            {
                this.chatRoom.UpdateMessages(this.messages);
                this.chatRoom.ReloadMessageList();
            }
        }

        /// <summary>
        /// Also passed to the chat room as its hide callback, telling the server the guild chat has
        /// been read.
        /// </summary>
        public void OnClickGuildChat()
        {
            this.chatManager.Emit("g reset unread", null);
        }
    }
}
