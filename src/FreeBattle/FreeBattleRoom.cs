/*
 * Runs a two-player free battle room. Entering requests a room, each response is stored in
 * roomData and reloads the icons, and OnLoadAsset then redraws the host and challenger panels.
 * While the room is open, Update sends a poll every five seconds through checkTime, reporting the
 * local player's ready flag and selected party. A response with status 1 plays the battle, and
 * statuses 2 to 6 show an error and return home. The local player is whichever of host_info and
 * chgr_info has self set, with host checked first.
 */
using System;
using UnityEngine;

namespace FreeBattle
{
    public class FreeBattleRoom : BattlePanel
    {
        /// <summary>
        /// Seconds between room polls; OnActive schedules the next poll this far ahead of
        /// Time.time.
        /// </summary>
        private static float CHECKTIMEPERIOD    = 5.0f;

        [Serializable]
        private class CharaInfo
        {
            public GameObject           charaPanel;
            public CharacterIconBase    icon;
            [SerializeField]
            internal Commons.UserTitlePrefab titlePrefab;
            public UILabel              name;
            public UILabel              level;
            public UILabel              guild;
            public GameObject           partyPanel;
            public UILabel              partyNo;
            public Commons.LongTap      button;
            public UISprite             bgSprite;
            public UILabel              okLabel;
            public GameObject           winAnim;
        }

        [SerializeField]
        private AssetBundleLoader       loader;

        [SerializeField]
        private UIPopup                 exitConfirmPopup;
        [SerializeField]
        private Commons.LongTap         battleButton;
        [SerializeField]
        private Commons.LongTap         nextButton;
        [SerializeField]
        private UILabel                 roomNoLabel;
        [SerializeField]
        private UILabel                 buttonLabel;
        [SerializeField]
        private FreeBattleSelect        selectPopup;
        [SerializeField]
        private ErrorPopup              errorPopup;
        [SerializeField]
        private CharaInfo               hostInfo;
        [SerializeField]
        private CharaInfo               chgrInfo;

        private CharacterIconAsset      iconAsset;
        /// <summary>
        /// Time.time at which Update sends the next poll, where 0 means none is scheduled. Zeroing
        /// it on each send stops Update from repeating the request until OnActive reschedules it.
        /// </summary>
        private float                   checkTime;
        /// <summary>
        /// Index into battleData.party_list. It is kept across visits, pulled back to 0 in IsReady
        /// when out of range, and reset to 0 after exiting.
        /// </summary>
        private int                     partySelectIndex;

        /// <summary>
        /// Set when the player becomes ready, so the next OnActive keeps the battle button disabled
        /// for three seconds.
        /// </summary>
        private bool                    disableButton;
        /// <summary>
        /// Set once an exit is requested and cleared again by IsReady.
        /// </summary>
        private bool                    exiting;

        /// <summary>
        /// Resets the per-visit display, then joins room number 0 when roomData is null, or redraws
        /// the room already held. It always returns false, because readiness comes from OnLoadAsset
        /// once the icons load.
        /// </summary>
        public override bool IsReady()
        {
            checkTime           = 0.0f;
            exiting             = false;
            battleButton.gameObject.SetActive(true);
            nextButton.gameObject.SetActive(false);
            hostInfo.winAnim.gameObject.SetActive(false);
            chgrInfo.winAnim.gameObject.SetActive(false);

            // With an empty party list the index is still 0 and out of range, which later leaves
            // the poll without a party id.
            if (partySelectIndex < 0 || partySelectIndex >= battleData.party_list.Count)
            {
                partySelectIndex    = 0;
            }

            if (roomData == null)
            {
                ProtocolService.DefaultService  service = new ProtocolService.DefaultService();
                service.url                             = "freebattle/room/in/";
                service.onRecieveResponse               += OnReceiveProtocol;
                service.request.param.Add("no", "0");
                service.isLoading = false;
                ProtocolManager.Request(service);

                SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
            }
            else
            {
                SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
                Reload();
            }

            return false;
        }

        // バトル状態の問い合わせ
        private void CheckBattleStatus(bool isLoading = false)
        {
            // Clearing first means a skipped request also leaves polling stopped.
            checkTime       = 0.0f;

            long    pid     = 0;
            if (partySelectIndex >= 0 && partySelectIndex < battleData.party_list.Count)
            {
                pid = battleData.party_list[partySelectIndex].pid;
            }

            // Without a valid party the pid stays 0 and no request is made.
            if (pid != 0)
            {
                ProtocolService.DefaultService service = new ProtocolService.DefaultService();
                service.url = "freebattle/room/battle/";
                service.onRecieveResponse += OnReceiveProtocol;
                service.request.param.Add("no", roomData.no.ToString());
                // Sends the local ready flag as 1 or 0 with the room number and party id; the
                // response goes through the same handler as joining.
                service.request.param.Add("ready_flg", isReady() ? "1" : "0");
                service.request.param.Add("pid", pid.ToString());
                service.isLoading = false;
                ProtocolManager.Request(service);

                if (isLoading)
                {
                    SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
                }
            }
        }

        private void Update()
        {
            // Polls only when a time is scheduled and has passed. For example, a redraw at
            // Time.time 12.0 schedules 17.0, and the first frame after that sends one request.
            if (checkTime > 0.0f && Time.time > checkTime)
            {
                CheckBattleStatus(false);
            }
        }

        private UserData GetSelfData()
        {
            // Returns the entry marked self, checking host first, or null when neither slot is the
            // local player.
            if (roomData.host_info != null && roomData.host_info.self)
            {
                return roomData.host_info;
            }
            if (roomData.chgr_info != null && roomData.chgr_info.self)
            {
                return roomData.chgr_info;
            }
            return null;
        }

        private bool isReady()
        {
            UserData data   = GetSelfData();
            // False when the local player is in neither slot.
            return data != null && data.ready ? true : false;
        }

        // リクエスト受信
        public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
        {
            // Responses arriving after the exit request, such as a late poll, are dropped so they
            // cannot rebuild roomData or reload the room.
            if (exiting)
            {
                return;
            }
            roomData = new BattleRoomData(service.responseObject.param);

            Reload();
        }

        // リロード
        private void Reload()
        {
            // Queues both present players' favorite icons and starts the load; master ids are
            // queued without a check for 0.
            loader.Clear();
            if (iconAsset == null)
            {
                iconAsset   = new CharacterIconAsset(loader);
            }
            if (roomData.host_info != null)
            {
                iconAsset.AddLoadMasterId(roomData.host_info.favorite.mid);
            }
            if (roomData.chgr_info != null)
            {
                iconAsset.AddLoadMasterId(roomData.chgr_info.favorite.mid);
            }

            loader.Load(true);
        }

        // 画像読み込み完了
        public override void OnLoadAsset()
        {
            SceneManager.instance.HideLoading(0.0f, false);

            // While the panel is visible a reload only redraws it; otherwise OnShowReady continues
            // the first showing.
            if (gameObject.activeSelf)
            {
                OnActive();
            }
            else
            {
                OnShowReady();
            }
        }

        // エラーメッセージを閉じたとき
        private void OnErrorPopupClosed(object obj)
        {
            // Dropping roomData makes the next IsReady request a fresh room instead of reloading
            // the old one.
            roomData    = null;
            SceneManager.instance.ShowFooter(true);
            SetContent(CONTENT.HOME);
        }

        // 表示タイミング
        public override void OnActive()
        {
            string  errmsg  = null;
            // Statuses 2 to 6 map to an error message; any other status, such as 0 or 1, falls
            // through to the normal display.
            switch (roomData.status)
            {
                case 2:
                    errmsg    = Localization.Get("FREE_BTL_ROOM_REMOVED");
                    break;
                case 3:
                    errmsg    = Localization.Get("FREE_BTL_ROOM_CANT_CREATE");
                    break;
                case 4:
                    errmsg    = Localization.Get("FREE_BTL_ROOM_FULL");
                    break;
                case 5:
                    errmsg    = Localization.Get("FREE_BTL_ROOM_NOT_EXIST");
                    break;
                case 6:
                    errmsg    = Localization.Get("FREE_BTL_ROOM_SERVER_ERROR");
                    break;
            }

            if (!string.IsNullOrEmpty(errmsg))
            {
                // On error both panels are cleared, the room number shows a placeholder, and the
                // battle button is disabled before the popup opens.
                SetUserParam(hostInfo, null);
                SetUserParam(chgrInfo, null);
                roomNoLabel.text    = "--";
                SetButtonState(false);

                errorPopup.Show(errmsg, OnErrorPopupClosed);
            }
            else
            {
                SceneManager.instance.HideFooter(true);
                // Zero-padded to five digits, e.g. room 42 shows 00042.
                roomNoLabel.text    = roomData.no.ToString("00000");

                SetUserParam(hostInfo, roomData.host_info);
                SetUserParam(chgrInfo, roomData.chgr_info);

                // After the player becomes ready, the button is disabled and EnableButton runs
                // three seconds later. Invoke finds it by its name string, so the two must stay in
                // step.
                if (disableButton)
                {
                    disableButton   = false;

                    SetButtonState(false);
                    Invoke("EnableButton", 3.0f);
                }
                else
                {
                    SetButtonState(true);
                }

                // Status 1 carries the battle direction and plays it with polling stopped; any
                // other non-error status schedules the next poll.
                if (roomData.status == 1)
                {
                    checkTime   = 0.0f;
                    ExecuteBattle(roomData.direct);
                }
                else
                {
                    checkTime   = Time.time + CHECKTIMEPERIOD;
                }
            }

        }

        private void EnableButton()
        {
            SetButtonState(true);
        }

        // バトル終了時
        public override void OnBattleFinished()
        {
    		// タイトルを非表示に
            SceneManager.instance.ShowHeader(false);

            // Clears the local ready flag. A nonzero result plays the win animation on the local
            // player's own panel, and zero plays it on the opponent's; e.g. a challenger with
            // result 0 lights hostInfo.
            if (roomData.host_info != null && roomData.host_info.self)
            {
                roomData.host_info.ready    = false;
                if (roomData.direct.result != 0)
                {
                    hostInfo.winAnim.gameObject.SetActive(true);
                }
                else
                {
                    chgrInfo.winAnim.gameObject.SetActive(true);
                }
            }
            else if (roomData.chgr_info != null && roomData.chgr_info.self)
            {
                roomData.chgr_info.ready    = false;
                if (roomData.direct.result != 0)
                {
                    chgrInfo.winAnim.gameObject.SetActive(true);
                }
                else
                {
                    hostInfo.winAnim.gameObject.SetActive(true);
                }
            }

            // Ready buttons and OK labels are hidden, and the next button replaces the battle
            // button until OnPressNext.
            hostInfo.button.gameObject.SetActive(false);
            chgrInfo.button.gameObject.SetActive(false);
            hostInfo.okLabel.gameObject.SetActive(false);
            chgrInfo.okLabel.gameObject.SetActive(false);

            battleButton.gameObject.SetActive(false);
            nextButton.gameObject.SetActive(true);
        }

    	// 押下可能かの表示（演出上N秒間押せないように対応）
        private void SetButtonState(bool enable)
        {
            // Sets both the enabled state and the matching sprite name, so the look follows the
            // state.
            if (enable)
            {
                battleButton.isEnabled  = true;
                battleButton.GetComponent<UISprite>().spriteName    = "tournament_btn_battlestart";
            }
            else
            {
                battleButton.isEnabled  = false;
                battleButton.GetComponent<UISprite>().spriteName    = "tournament_btn_battlestart_disable";
            }
        }

        // 取得したユーザーデータでキャラ情報を設定
        private void SetUserParam(CharaInfo info, UserData user)
        {
            if (user != null)
            {
                info.charaPanel.SetActive(true);
                info.icon.Init(user.favorite, iconAsset);
                info.icon.profile   = CharacterIconBase.PROFILE.TAP;
                info.icon.userID    = user.favorite.uid;
                info.titlePrefab.Init(user.title1, user.title2);
                info.name.text      = user.uname;
                info.level.text     = user.level.ToString();
                info.guild.text     = user.guildname;

                // Only DIAMOND, MASTER and LEGEND get their own background; every other stage uses
                // the default.
                switch (user.stage)
                {
                    case Definition.RateBattleStage.DIAMOND:
                        info.bgSprite.spriteName    = "user_data_bg2_diamond";
                        break;
                    case Definition.RateBattleStage.MASTER:
                        info.bgSprite.spriteName    = "user_data_bg2_master";
                        break;
                    case Definition.RateBattleStage.LEGEND:
                        info.bgSprite.spriteName    = "user_data_bg2_legend";
                        break;
                    default:
                        info.bgSprite.spriteName    = "user_data_bg2";
                        break;
                }

                // Party and ready controls appear only on the local player's panel. The other
                // panel hides its party panel but still shows an OK label when that user is ready.
                if (user.self)
                {
                    info.partyPanel.SetActive(true);
                    if (partySelectIndex >= 0 && partySelectIndex < battleData.party_list.Count)
                    {
                        if (string.IsNullOrEmpty(battleData.party_list[partySelectIndex].name))
                        {
                            // A nameless party shows its pid through the ordinal format. Out of
                            // range, the label falls back to the one-based index, e.g. index 0 on
                            // an empty list gives 1.
                            info.partyNo.text = Localization.Format("BTL_PARTY_ORDINAL_FORMAT", battleData.party_list[partySelectIndex].pid);
                        }
                        else
                        {
                            info.partyNo.text = battleData.party_list[partySelectIndex].name;
                        }
                    }
                    else
                    {
                        info.partyNo.text = Localization.Format("BTL_PARTY_NO_FORMAT", partySelectIndex+1);
                    }

                    // Once ready, the local party button is hidden and the battle button label
                    // switches to the cancel text.
                    if (user.ready)
                    {
                        info.button.gameObject.SetActive(false);
                        buttonLabel.text    = Localization.Get("FREE_BTL_ROOM_CANCEL_READY");
                    }
                    else
                    {
                        info.button.gameObject.SetActive(true);
                        buttonLabel.text    = Localization.Get("FREE_BTL_ROOM_MATCH");
                    }
                }
                else
                {
                    info.partyPanel.SetActive(false);
                }
                info.okLabel.gameObject.SetActive(user.ready);
            }
            else
            {
                // An empty slot hides the character, party and OK displays together.
                info.charaPanel.SetActive(false);
                info.partyPanel.SetActive(false);
                info.okLabel.gameObject.SetActive(false);
            }
        }

        // バトルボタン
        public void OnPressBattle()
        {
            if (roomData.host_info != null && roomData.host_info.self)
            {
                // Toggles the local ready flag before sending, so the poll carries the new value.
                // Becoming ready also arms disableButton, while cancelling does not.
                roomData.host_info.ready        = !roomData.host_info.ready;
                disableButton   = roomData.host_info.ready;
                CheckBattleStatus(true);
            }
            else if (roomData.chgr_info != null && roomData.chgr_info.self)
            {
                roomData.chgr_info.ready        = !roomData.chgr_info.ready;
                disableButton   = roomData.chgr_info.ready;
                CheckBattleStatus(true);
            }
        }

        // ネクストボタン
        public void OnPressNext()
        {
            hostInfo.winAnim.gameObject.SetActive(false);
            chgrInfo.winAnim.gameObject.SetActive(false);
            nextButton.gameObject.SetActive(false);
            battleButton.gameObject.SetActive(true);

            // Clears the result display and polls at once with loading shown, which restarts the
            // regular polling cycle through OnActive.
            CheckBattleStatus(true);
        }

        // パーティ選択ボタン
        public void OnPressParty(GameObject go)
        {
            // The pressed object is not used; only the local player's parties are offered.
            selectPopup.Show(battleData.dic, OnSelectPopupClosed, 0, true);
        }

        // パーティ選択ポップアップ
        public void OnSelectPopupClosed(object obj)
        {
            string  selectedIndex    = obj as string;
            if (!string.IsNullOrEmpty(selectedIndex))
            {
                // Both panels are redrawn because either slot may be the local player; the new
                // party goes out with the next poll.
                partySelectIndex  = int.Parse(selectedIndex);
                SetUserParam(hostInfo, roomData.host_info);
                SetUserParam(chgrInfo, roomData.chgr_info);
            }
        }

        // 退室ボタン
        public void OnPressExit()
        {
            exitConfirmPopup.Show(OnConfirmClosed);
        }

        // 確認ポップアップ選択
        private void OnConfirmClosed(object obj)
        {
            if (obj != null && obj.ToString() == "yes")
            {
                // Polling stops and exiting is set before the exit request, so Update sends
                // nothing more and any room response arriving meanwhile is ignored.
                checkTime                               = 0.0f;
                exiting                                 = true;
                ProtocolService.DefaultService  service = new ProtocolService.DefaultService();
                service.url                             = "freebattle/room/exit/";
                service.onRecieveResponse               += OnReceiveExitProtocol;
                service.request.param.Add("no", roomData.no.ToString());
                service.isLoading = false;
                ProtocolManager.Request(service);

                SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
            }
        }

        // 退室リクエスト受信
        public void OnReceiveExitProtocol(ProtocolService.ProtocolServiceBase service)
        {
            // Forgets the room and the party choice so the next visit joins a new room with the
            // first party, then returns home with the footer shown.
            roomData            = null;
            partySelectIndex    = 0;

            SceneManager.instance.HideLoading(0.0f, false);
            SceneManager.instance.ShowFooter(true);
            SetContent(CONTENT.HOME);
        }
    }
}
