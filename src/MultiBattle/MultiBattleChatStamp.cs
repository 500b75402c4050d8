/*
 * Runs the multi-battle chat stamps, from sending a stamp to showing incoming ones on the viewers
 * of the current screen. Init stores the room status and registers socket callbacks, then loads
 * the stamp sound; once that load completes, it rebinds the viewers, fills the recent-stamp row,
 * connects chat and collapses the list. An incoming "mb message" goes only to the viewer set
 * chosen by currentMode, which ChangeViewerMode sets. Sending a stamp emits "[stamp:<id>]",
 * records it as last used and re-sorts the stamp order. ShowBattleUI and HideBattleUI move panel
 * depths up and down by panelDepthAdjust.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Commons;
using UnityEngine;
using SocketIOEvent = SocketIO.SocketIOEvent;

namespace MultiBattle
{
    class MultiBattleChatStamp : MonoBehaviour
    {
        // Atlasを管理するLoader
        [SerializeField]
        private AssetBundleLoader loader;
        [SerializeField]
        private ChatApiManager chatManager;

        [SerializeField]
        private TweenPosition tween;
        [SerializeField]
        private GameObject footerUI;
        [SerializeField]
        private UISprite showListButtonSprite;
        [SerializeField]
        private UISprite arrowSprite;
        [SerializeField]
        private ChatStampSelectButtonContainer latestUseStamps;
        [SerializeField]
        private GameObject scrolls;
        [SerializeField]
        private UIScrollView scrollView;
        [SerializeField]
        private GameObject itemPrefab;
        /// <summary>
        /// Tween y positions of the stamp panel: hidePosY when collapsed, showPosY when open.
        /// </summary>
        private const int hidePosY = -424;
        private const int showPosY = -156;
        private const float duration = 0.1f;
        private bool isShowListNow;

        [SerializeField]
        private GameObject inBattleUI;
        [SerializeField]
        private UISprite stampStateSprite;
        [SerializeField]
        private UILabel stampStateLabel;

        private RoomStatus _data;

        /// <summary>
        /// Depth offset added during battle; a panel below this value counts as not raised.
        /// </summary>
        internal const int panelDepthAdjust = 500;
        [SerializeField]
        private List<UIPanel> panels = new List<UIPanel>();
        private UIPanel parentPanel;

        // 通信情報
        [SerializeField]
        private List<MultiBattleStampViewer> viewersOnReady = new List<MultiBattleStampViewer>();
        [SerializeField]
        private List<MultiBattleStampViewer> viewersOnWait = new List<MultiBattleStampViewer>();
        [SerializeField]
        private List<MultiBattleStampViewer> viewersOnBattle = new List<MultiBattleStampViewer>();
        [SerializeField]
        private List<MultiBattleStampViewer> viewersOnResult = new List<MultiBattleStampViewer>();

        private MultiBattlePanel.CONTENT currentMode = MultiBattlePanel.CONTENT.BATTLEREADY;

        private const string seAssetName = "se/85";
        private const string seFileName = "85";
        private AudioClip se;

        private List<int> stampAtlasAssetIds = new List<int>();
        private List<long> myOwnStampMids = new List<long>();

        /// <summary>
        /// Own stamp ids, most recently used first; the first 4 fill the recent row, and the whole
        /// list fills the scroll list in rows of 4.
        /// </summary>
        private IEnumerable<long> actualUseStampMids = Enumerable.Empty<long>();

        /// <summary>
        /// Each viewer slot i is bound to members[i].uid, or to an empty uid when there are fewer
        /// members or the member is null.
        /// </summary>
        private RoomStatus data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                if (value != null)
                {
                    var member = value.members;
                    for (int i = 0; i < viewersOnReady.Count; i++)
                    {
                        viewersOnReady[i].Init(member.Count <= i || member[i] == null ? string.Empty : member[i].uid, se, string.Empty);
                    }
                    for (int i = 0; i < viewersOnWait.Count; i++)
                    {
                        viewersOnWait[i].Init(member.Count <= i || member[i] == null ? string.Empty : member[i].uid, se, string.Empty);
                    }

                    // Battle viewers also receive the member's name.
                    for (int i = 0; i < viewersOnBattle.Count; i++)
                    {
                        // 戦闘プレイ時は通信者の名前表示を追加
                        viewersOnBattle[i].Init(
                            uid: member.Count <= i || member[i] == null ? string.Empty : member[i].uid,
                            name: member.Count <= i || member[i] == null ? string.Empty : member[i].uname,
                            se: se);
                    }

                    for (int i = 0; i < viewersOnResult.Count; i++)
                    {
                        viewersOnResult[i].Init(member.Count <= i || member[i] == null ? string.Empty : member[i].uid, se, string.Empty);
                    }
                }

                // If the new status has no atlas ids or stamp ids, the previous list and utility
                // are kept.
                if (value.stampAtlasAssetIds.Count > 0)
                {
                    stampAtlasAssetIds = value.stampAtlasAssetIds;
                    stampUtility = new ChatStampUtility(loader, value.stampAtlasAssetIds);
                }

                if (value.myOwnStampMids.Count > 0)
                {
                    myOwnStampMids = value.myOwnStampMids;
                    actualUseStampMids = ChatStampUtility.GetStampIdsOrderByDescendingUsedTime(myOwnStampMids);
                }

                // Every status assignment hides the in-battle UI.
                inBattleUI.SetActive(false);
            }
        }

        private ChatStampUtility stampUtility;

        internal void Init(RoomStatus data, UIPanel parentPanel)
        {
            // On the first Init the sound is not loaded yet, so the viewers get no clip; the
            // onLoad handler rebinds them through UpdateRoomStatus once the clip is loaded.
            this.data = data;
            this.parentPanel = parentPanel;
            currentMode = MultiBattlePanel.CONTENT.BATTLEREADY;

            // After the socket connects, this announces the session id, the player's uid and the
            // room id (sent as host_uid).
            chatManager.SetEventCallback("connect", e =>
            {
                chatManager.Emit(
                    "mb connected",
                    new Dictionary<string, string>()
                    {
                        { "sessionid", MonoSingleton<ProtocolManager>.instance.GetSessionId() },
                        { "uid", MonoSingleton<DataManager>.instance.playerData.uid },
                        { "host_uid", data.roomid.ToString() }
                    });
            });
            chatManager.SetEventCallback("error", e =>
            {
            });
            chatManager.SetEventCallback("close", e =>
            {
                chatManager.Close();
            });

            chatManager.SetEventCallback("mb connected", e =>
            {
            });
            chatManager.SetEventCallback("mb message", e =>
            {
                Debug.Log("[SocketIO] Message received: " + e.name + " " + e.data);

                // The sender uid starts as "0" and the text starts empty; GetField fills them from
                // the payload.
                var sender_uid = "0";
                e.data.GetField(ref sender_uid, "uid");
                var text = string.Empty;
                e.data.GetField(ref text, "text");

                switch (currentMode)
                {
                    case MultiBattlePanel.CONTENT.BATTLEREADY:
                        viewersOnReady.ForEach(v => v.ShowStamp(stampUtility, sender_uid, text));
                        break;
                    case MultiBattlePanel.CONTENT.BATTLEWAIT:
                        viewersOnWait.ForEach(v => v.ShowStamp(stampUtility, sender_uid, text));
                        break;
                    case MultiBattlePanel.CONTENT.BATTLEPLAY:
                        viewersOnBattle.ForEach(v => v.ShowStamp(stampUtility, sender_uid, text));
                        break;
                    case MultiBattlePanel.CONTENT.BATTLERESULT:
                        viewersOnResult.ForEach(v => v.ShowStamp(stampUtility, sender_uid, text));
                        break;
                }

            });

            loader.Add(seAssetName);
            // The handler clears onLoad first, so later loader.Load calls from UpdateRoomStatus do
            // not rerun this setup.
            loader.onLoad.Add(new EventDelegate(() =>
            {
                loader.onLoad.Clear();

                se = loader.LoadObject(seAssetName, seFileName) as AudioClip;

                UpdateRoomStatus(data);

                // マルチバトルのロビーでStampリストの表示をします
                latestUseStamps.Init(stampUtility, actualUseStampMids.Take(4), SendStamp);

                chatManager.Connect();

                // UI初期化など
                ChangeHideListMode();
            }));
            loader.Load();
        }

        public void OnTapShowListButton()
        {
            if (!isShowListNow)
            {
                ChangeShowListMode();
            }
            else
            {
                ChangeHideListMode();
            }

            // The tween replays from its start with the from/to values just set by the mode
            // change.
            tween.enabled = true;
            tween.duration = duration;
            tween.ResetToBeginning();
            tween.PlayForward();
        }

        private void ChangeHideListMode()
        {
            showListButtonSprite.spriteName = "stamp_btn_off";
            arrowSprite.spriteName = "common_stamp_arrow_up";
            isShowListNow = false;
            tween.from = new Vector2(0, showPosY);
            tween.to = new Vector2(0, hidePosY);
            latestUseStamps.gameObject.SetActive(true);
            scrolls.SetActive(false);
        }

        private void ChangeShowListMode()
        {
            showListButtonSprite.spriteName = "stamp_btn_on";
            arrowSprite.spriteName = "common_stamp_arrow_down";
            isShowListNow = true;
            tween.from = new Vector2(0, hidePosY);
            tween.to = new Vector2(0, showPosY);
            latestUseStamps.gameObject.SetActive(false);
            scrolls.SetActive(true);

            // Stamps are grouped in rows of 4; for example, 10 stamps give 3 rows of 4, 4 and 2.
            ScrollViewUtility.SetScrollView(scrollView, itemPrefab, actualUseStampMids.Chunk(4).ToList(), OnInitializeItem);
        }

        private void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
        {
            // realIdx is the row index, so row 2 takes stamps 8 through 11 with Skip(8).Take(4).
            obj.GetComponent<ChatStampSelectButtonContainer>()
                .Init(
                    stampUtility,
                    actualUseStampMids.Skip(4 * realIdx).Take(4).ToList(),
                    stampMid =>
                    {
                        SendStamp(stampMid);
                        // The call toggles the list, so picking a stamp from it also collapses it.
                        OnTapShowListButton();
                    });
        }

        private void SendStamp(long stampMid)
        {
            // For example, stamp 123 is sent as the text "[stamp:123]".
            chatManager.OnSendMessage(
                text: string.Format("[stamp:{0}]", stampMid),
                eventName: "mb message",
                apiUrl: "chat/multibattle/send/",
                requestParams: new Dictionary<string, string>
                {
                    { "host_uid", data.roomid.ToString() },
                });

            // Re-sorting puts the stamp just used first in the recent row.
            ChatStampUtility.SetLastUsedStampId(stampMid);
            actualUseStampMids = ChatStampUtility.GetStampIdsOrderByDescendingUsedTime(myOwnStampMids);
            latestUseStamps.Init(stampUtility, actualUseStampMids.Take(4), SendStamp);
        }

        internal void UpdateRoomStatus(RoomStatus roomStatus)
        {
            data = roomStatus;
            // Loading again runs no setup, because Init's onLoad handler has already removed
            // itself.
            loader.Load();
        }

        internal void ChangeViewerMode(MultiBattlePanel.CONTENT content)
        {
            // Any stamps still shown are hidden on every mode change.
            currentMode = content;

            viewersOnReady.ForEach(v => v.HideStamp());
            viewersOnWait.ForEach(v => v.HideStamp());
            viewersOnBattle.ForEach(v => v.HideStamp());
            viewersOnResult.ForEach(v => v.HideStamp());
        }

        /// <summary>
        /// 共通のスタンプ表示可能カメラを有効化するか
        /// </summary>
        /// <param name="value">有効にするなら<code>true</code>、無効にするなら<code>false</code>を渡す</param>
        internal void SetFooterActive(bool value)
        {
            footerUI.SetActive(value);
        }

        /// <summary>
        /// Depth rises only while it is below the offset, so repeated calls do not stack: 10
        /// becomes 510, and a second call leaves it at 510. HideBattleUI reverses this.
        /// </summary>
        internal void ShowBattleUI()
        {
            inBattleUI.SetActive(true);
            isEnableStampinBattle = false;

            panels.ForEach(p =>
            {
                if (p.depth < panelDepthAdjust)
                {
                    p.depth += panelDepthAdjust;
                }
            });

            if (parentPanel.depth < panelDepthAdjust)
            {
                parentPanel.depth += panelDepthAdjust;
            }
        }

        internal void HideBattleUI()
        {
            inBattleUI.SetActive(false);
            isEnableStampinBattle = false;

            panels.ForEach(p =>
            {
                if (p.depth >= panelDepthAdjust)
                {
                    p.depth -= panelDepthAdjust;
                }
            });

            if (parentPanel.depth >= panelDepthAdjust)
            {
                parentPanel.depth -= panelDepthAdjust;
            }
        }

        public void OnTapShowInBattleStampButton()
        {
            // Toggles stamps in battle based on whether the footer is currently active.
            isEnableStampinBattle = !footerUI.activeSelf;
        }

        /// <summary>
        /// A write-only switch that sets the footer, the on/off sprite and the localized label
        /// together.
        /// </summary>
        private bool isEnableStampinBattle
        {
            set
            {
                SetFooterActive(value);
                stampStateSprite.spriteName = string.Format("common_swich_{0}", value ? "on" : "off");
                stampStateLabel.text = Localization.Get(value ? "MULTI_BTL_STAMP_IN_BATTLE_ENABLE" : "MULTI_BTL_STAMP_IN_BATTLE_DISABLE");
            }
        }
    }
}
