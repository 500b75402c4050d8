/*
 * Operator screen that picks two users, one as host and one as challenger, and runs a battle
 * between chosen parties of theirs. A side is picked either by typing a 15-digit user ID on the
 * keypad or from a list popup; GetUserData fetches that user's SelectUserData, and Reload queues
 * the favourite characters' icons. OnLoadAsset and OnActive then redraw both sides and enable the
 * battle button only when both are filled. userType records which side a pending request or popup
 * belongs to and is shared by all of these steps. OnPressBattle sends both users and parties,
 * ExecuteBattle plays the returned battle, and afterwards one side's win marker is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FreeBattle
{
    public class FreeBattleAdmin : BattlePanel
    {
        /// <summary>
        /// Widgets for one side; SetUserParam fills them from a SelectUserData, or hides charaPanel
        /// when there is none.
        /// </summary>
        [Serializable]
        private class CharaInfo
        {
            public GameObject charaPanel;
            public CharacterIconBase icon;
            [SerializeField]
            internal Commons.UserTitlePrefab titlePrefab;
            public UILabel name;
            public UILabel level;
            public UILabel guild;
            public UILabel partyNo;
            public GameObject winAnim;
            public UISprite bgSprite;
        }


        [SerializeField]
        private AssetBundleLoader loader;
        [SerializeField]
        private GameObject mainPanel;
        [SerializeField]
        private GameObject selectPanel;
        [SerializeField]
        private Commons.LongTap battleButton;
        [SerializeField]
        private ErrorPopup errorPopup;
        [SerializeField]
        private Commons.LongTap okButton;
        [SerializeField]
        private UILabel titleLabel;
        [SerializeField]
        private UILabel numbers;
        [SerializeField]
        private FreeBattleSelect selectPopup;
        [SerializeField]
        private SelectList selectUserPopup;
        [SerializeField]
        private CharaInfo hostInfo;
        [SerializeField]
        private CharaInfo chgrInfo;

        private CharacterIconAsset iconAsset;

        /// <summary>
        /// Zero-based positions in each side's party_list; they are shown plus one and become a
        /// party id only when in range.
        /// </summary>
        private int hostSelctIndex;
        private int chgrSelctIndex;
        private SelectUserData hostData;
        private SelectUserData chgrData;

        private enum USERTYPE
        {
            HOST,
            CHGR,
        }

        /// <summary>
        /// Set by every selection button; a response or popup result is stored for whichever side
        /// this holds when the result arrives.
        /// </summary>
        private USERTYPE userType;
        private BattleData.BattleDirection direction;

        /// <summary>
        /// The keypad accepts at most this many digits and enables OK only at exactly this count; a
        /// 15-digit number fits in a long.
        /// </summary>
        private int NUMLIMIT = 15;
        private string numstr = string.Empty;



        /// <summary>
        /// Resets to the host side, hides both win markers and calls OnLoadAsset directly instead
        /// of loading anything, so the panel opens at once with the sides kept from the last visit;
        /// because the panel is normally still inactive here, that call already runs OnShowReady
        /// before Show does.
        /// </summary>
        public override bool IsReady()
        {
            userType = USERTYPE.HOST;
            hostInfo.winAnim.gameObject.SetActive(false);
            chgrInfo.winAnim.gameObject.SetActive(false);
            OnLoadAsset();
            return true;
        }



        public void OnPressSelect(GameObject go)
        {
            // Dispatches on the pressed object's name: host or chgr open the keypad with an empty
            // entry, and the list variants open the user list popup.
            switch(go.name)
            {
            case "host":
            case "chgr":
                userType = (go.name == "chgr") ? USERTYPE.CHGR : USERTYPE.HOST;
                mainPanel.gameObject.SetActive(false);
                selectPanel.gameObject.SetActive(true);
                titleLabel.text = Localization.Get("BTL_USER_SELECT");
                numstr = string.Empty;
                UpdateNumber();
                break;
                
            case "hostlist":
            case "chgrlist":
                userType = (go.name == "chgrlist") ? USERTYPE.CHGR : USERTYPE.HOST;
                selectUserPopup.Show(string.Empty, OnSelectUser);
                break;
            }
        }

        public void OnSelectUser(object obj)
        {
            string uid = obj as string;

            // An empty result is ignored; any other value must parse as a long, or Parse throws.
            if(!string.IsNullOrEmpty(uid))
            {
                GetUserData(long.Parse(uid));
            }
        }


        public void OnPressParty(GameObject go)
        {
            // Any name other than chgr means host; that side's data must already be loaded, since
            // its dic is read.
            if(go.name == "chgr")
            {
                userType = USERTYPE.CHGR;
                selectPopup.Show(chgrData.dic, OnSelectPopupClosed);
            }
            else
            {
                userType = USERTYPE.HOST;
                selectPopup.Show(hostData.dic, OnSelectPopupClosed);
            }
        }

        public void OnSelectPopupClosed(object obj)
        {
            var select = obj as string;
            
            // A chosen party clears both win markers, because the last result no longer matches,
            // and redraws only the selected side.
            if(!string.IsNullOrEmpty(select))
            {
                hostInfo.winAnim.gameObject.SetActive(false);
                chgrInfo.winAnim.gameObject.SetActive(false);
                
                if(userType == USERTYPE.CHGR)
                {
                    chgrSelctIndex = int.Parse(select);
                    SetUserParam(chgrInfo, chgrData, chgrSelctIndex);
                }
                else
                {
                    hostSelctIndex = int.Parse(select);
                    SetUserParam(hostInfo, hostData, hostSelctIndex);
                }
            }
        }

        private void GetUserData(long uid)
        {
            hostInfo.winAnim.gameObject.SetActive(false);
            chgrInfo.winAnim.gameObject.SetActive(false);

            var service = new ProtocolService.DefaultService();
            service.url = "freebattle/select/user/";
            // OnReceiveProtocol stores the answer for the side that userType names.
            service.onRecieveResponse += OnReceiveProtocol;
            service.request.param.Add("uid", uid.ToString());
            service.isLoading = false;
            ProtocolManager.Request(service);

            MonoSingleton<SceneManager>.instance.ShowLoading(true);
        }

        public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
        {
            // Data is stored whatever its status, and the party index goes back to the first
            // party; OnActive later drops a side whose status is not 0.
            var data = new SelectUserData(service.responseObject.param);
            
            if(userType == USERTYPE.CHGR)
            {
                chgrData = data;
                chgrSelctIndex = 0;
            }
            else
            {
                hostData = data;
                hostSelctIndex = 0;
            }

            Reload();
        }


        private void Reload()
        {
            loader.Clear();
            
            if(iconAsset == null)
            {
                iconAsset = new CharacterIconAsset(loader);
            }
            // Both sides are queued on every reload, so the unchanged side's icon is requested
            // again; failed lookups add nothing.
            if(hostData != null && hostData.status == 0)
            {
                iconAsset.AddLoadMasterId(hostData.user.favorite.mid);
            }
            if(chgrData != null && chgrData.status == 0)
            {
                iconAsset.AddLoadMasterId(chgrData.user.favorite.mid);
            }
            
            loader.Load();
        }
        


        public override void OnLoadAsset()
        {
            MonoSingleton<SceneManager>.instance.HideLoading();

            // If the panel is already showing, it only redraws; otherwise this is the first open
            // from IsReady, and it goes through the panel transition.
            if(gameObject.activeSelf)
            {
                OnActive();
            }
            else
            {
                OnShowReady();
            }
        }

        public override void OnActive()
        {
            string errmsg = null;
            
            // Status 1 throws, status 2 sets the user-missing message, and any other nonzero
            // status drops the side silently; for example, a host with status 2 is cleared and the
            // popup appears while the challenger stays shown.
            if(hostData != null && hostData.status != 0)
            {
                if(hostData.status == 1)
                {
                    throw new Exception("不正なパラメータ");
                }
                if(hostData.status == 2)
                {
                    errmsg = Localization.Get("BTL_USER_NOT_EXISTS");
                }
                
                hostData = null;
                hostSelctIndex = 0;
            }
            if(chgrData != null && chgrData.status != 0)
            {
                if(chgrData.status == 1)
                {
                    throw new Exception("不正なパラメータ");
                }
                if(chgrData.status == 2)
                {
                    errmsg = Localization.Get("BTL_USER_NOT_EXISTS");
                }
                
                chgrData = null;
                chgrSelctIndex = 0;
            }

            // On error the keypad or main view stays as it is; both sides are redrawn and the
            // battle button is disabled before the popup shows.
            if(!string.IsNullOrEmpty(errmsg))
            {
                SetUserParam(hostInfo, hostData, hostSelctIndex);
                SetUserParam(chgrInfo, chgrData, chgrSelctIndex);
                SetButtonState(false);
                errorPopup.Show(errmsg, null);
                return;
            }
            
            mainPanel.gameObject.SetActive(true);
            selectPanel.gameObject.SetActive(false);
            titleLabel.text = Localization.Get("BTL_DESIGNATED_BATTLE");
            SetUserParam(hostInfo, hostData, hostSelctIndex);
            SetUserParam(chgrInfo, chgrData, chgrSelctIndex);
            // A battle needs both sides present.
            SetButtonState((hostData != null && chgrData != null));
        }

        private void SetButtonState(bool enable)
        {
            if(enable)
            {
                battleButton.isEnabled = true;
                battleButton.GetComponent<UISprite>().spriteName = "tournament_btn_battlestart";
            }
            else
            {
                battleButton.isEnabled = false;
                battleButton.GetComponent<UISprite>().spriteName = "tournament_btn_battlestart_disable";
            }
        }

        private void SetUserParam(CharaInfo info, SelectUserData data, int index)
        {
            if(data != null)
            {
                info.charaPanel.SetActive(true);
                info.icon.Init(data.user.favorite, iconAsset, null);
                info.icon.profile = CharacterIconBase.PROFILE.TAP;
                info.icon.userID = data.user.favorite.uid;
                info.titlePrefab.Init(data.user.title1, data.user.title2);
                info.name.text = data.user.uname;
                info.level.text = data.user.level.ToString();
                info.guild.text = data.user.guildname;

                // Only the three highest stages get their own background; every other stage uses
                // the plain one.
                switch(data.user.stage)
                {
                case Definition.RateBattleStage.DIAMOND:
                    info.bgSprite.spriteName = "user_data_bg2_diamond";
                    break;
                case Definition.RateBattleStage.MASTER:
                    info.bgSprite.spriteName = "user_data_bg2_master";
                    break;
                case Definition.RateBattleStage.LEGEND:
                    info.bgSprite.spriteName = "user_data_bg2_legend";
                    break;
                default:
                    info.bgSprite.spriteName = "user_data_bg2";
                    break;
                }
               
                // Index 0 is shown as party 1.
                info.partyNo.text = Localization.Format("BTL_PARTY_NO_FORMAT", index + 1);
            }
            else
            {
                info.charaPanel.SetActive(false);
            }
        }

        public void OnPressBattle()
        {
            string uid1 = "";
            string pno1 = "";
            string uid2 = "";
            string pno2 = "";
            
            if(hostData != null)
            {
                uid1 = hostData.user.favorite.uid;

                // An index outside party_list leaves the party empty, and then no request is sent;
                // for example, index 2 with two parties.
                if(hostSelctIndex >= 0 && hostSelctIndex < hostData.party_list.Count)
                {
                    pno1 = hostData.party_list[hostSelctIndex].pid.ToString();
                }
            }
            if(chgrData != null)
            {
                uid2 = chgrData.user.favorite.uid;
                
                if(chgrSelctIndex >= 0 && chgrSelctIndex < chgrData.party_list.Count)
                {
                    pno2 = chgrData.party_list[chgrSelctIndex].pid.ToString();
                }
            }

            if(!string.IsNullOrEmpty(uid1) && !string.IsNullOrEmpty(pno1) && !string.IsNullOrEmpty(uid2) && !string.IsNullOrEmpty(pno2))
            {
                var service = new ProtocolService.DefaultService();
                service.url = "freebattle/select/battle/";
                service.onRecieveResponse += OnReceiveExecProtocol;
                service.request.param.Add("uid1", uid1);
                service.request.param.Add("pid1", pno1);
                service.request.param.Add("uid2", uid2);
                service.request.param.Add("pid2", pno2);
                service.isLoading = false;
                ProtocolManager.Request(service);
                
                MonoSingleton<SceneManager>.instance.ShowLoading(true);
            }
        }

        public void OnReceiveExecProtocol(ProtocolService.ProtocolServiceBase service)
        {
            // Cleared first, so OnBattleFinished shows no winner unless this response carried a
            // battle.
            direction = null;
            object obj;
            
            if(service.responseObject.param.TryGetValue("status", out obj))
            {
                var status = int.Parse(obj.ToString());
                
                // Status 2 means the party is gone and shows a popup; any other nonzero status
                // throws, and status 0 without a battle entry does nothing.
                if(status == 2)
                {
                    MonoSingleton<SceneManager>.instance.HideLoading();
                    errorPopup.Show(Localization.Get("BTL_PARTY_NOT_EXISTS"), OnErrorPopupClosed);
                }
                else if(status != 0)
                {
                    throw new Exception("不正なパラメータ");
                }
                else if(service.responseObject.param.TryGetValue("battle", out obj))
                {
                    // バトルデータのパース
                    direction = new BattleData.BattleDirection(obj as IDictionary<string, object>);
                    ExecuteBattle(direction);
                }
            }
        }

        private void OnErrorPopupClosed(object obj)
        {
        }


        public override void OnBattleFinished()
        {
            MonoSingleton<SceneManager>.instance.ShowHeader(false);
            MonoSingleton<SceneManager>.instance.ShowFooter(false);
            
            if(direction != null)
            {
                // A nonzero trueResult marks the host as winner; zero marks the challenger.
                if(direction.trueResult != 0)
                {
                    hostInfo.winAnim.gameObject.SetActive(true);
                    chgrInfo.winAnim.gameObject.SetActive(false);
                }
                else
                {
                    hostInfo.winAnim.gameObject.SetActive(false);
                    chgrInfo.winAnim.gameObject.SetActive(true);
                }
            }
        }

        private void ClearData()
        {
            hostData = null;
            chgrData = null;
            hostSelctIndex = 0;
            chgrSelctIndex = 0;
        }



        public void OnPressExit()
        {
            // Clearing both sides makes the next open start empty.
            ClearData();
            SetContent(CONTENT.HOME);
        }



        private void UpdateNumber()
        {
            string str = string.Empty;
            
            // Copies at most NUMLIMIT characters into the display text.
            for(int i = 0; i < NUMLIMIT; ++i)
            {
                if(i < numstr.Length)
                {
                    str += numstr[i];
                }
            }
            
            numbers.text = str;
            // OK is enabled only for a full-length entry whose value is above zero; fifteen zeros
            // stay disabled.
            okButton.isEnabled = (numstr.Length >= NUMLIMIT && long.Parse(numstr) > 0);
        }

        public void OnPressNumber(GameObject go)
        {
            switch(go.name)
            {
            case "0":
            case "1":
            case "2":
            case "3":
            case "4":
            case "5":
            case "6":
            case "7":
            case "8":
            case "9":
                // Digits beyond the limit are dropped without a redraw.
                if(numstr.Length < NUMLIMIT)
                {
                    numstr += go.name;
                    UpdateNumber();
                }
                break;
            case "bs":
                if(numstr.Length > 0)
                {
                    numstr = numstr.Substring(0, numstr.Length - 1);
                    UpdateNumber();
                }
                break;
            case "clear":
                if(numstr.Length > 0)
                {
                    numstr = string.Empty;
                    UpdateNumber();
                }
                break;
            }
        }

        public void OnPressOk(GameObject go)
        {
            mainPanel.gameObject.SetActive(true);
            selectPanel.gameObject.SetActive(false);
            titleLabel.text = Localization.Get("BTL_DESIGNATED_BATTLE");
            
            if(go.name == "ok")
            {
                // Any button returns to the main view; only ok sends a request, relying on OK
                // being enabled only for a full nonzero entry.
                GetUserData(long.Parse(numstr));
            }
        }

        public void OnPressHistory()
        {
            SetContent(CONTENT.ADMINHISTORY);
        }
    }
}
