/*
 * Drives a guild-versus-guild free battle screen through three panels: an entry panel when the
 * player has no guild, a select panel showing the guild's details, and a battle panel pairing the
 * local host with a chosen guild member. Choosing a member sends a user lookup. Its response fills
 * guildUserData and loads both players' icons on battleLoader, after which OnLoadAsset fills the
 * two CharaInfo blocks. Each side's party choice is an index into its own list: the host's into
 * battleData.party_list and the challenger's into guildUserData.party_list. Methods that read
 * guildUserData expect that lookup to have completed, since IsReady resets it to null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FreeBattle
{
    public class FreeBattleGuild : BattlePanel
    {
        /// <summary>
        /// Records which side the party popup was opened for, so OnPartySelectPopupClosed updates
        /// the matching index and panel.
        /// </summary>
        private enum USERTYPE
        {
            HOST,
            CHGR
        }

        [SerializeField]
        private AssetBundleLoader guildLoader;
        [SerializeField]
        private AssetBundleLoader battleLoader;

        [SerializeField]
        private GameObject entryPanel;
        [SerializeField]
        private GameObject selectPanel;
        [SerializeField]
        private GameObject battlePanel;

        [SerializeField]
        private SelectGuildMember selectMemberPopup;
        [SerializeField]
        private FreeBattleSelect selectPartyPopup;
        [SerializeField]
        private ErrorPopup       errorPopup;

        [Serializable]
        public class GuildInfo
        {
            public CharacterIconBase    icon;
            public UILabel  name;
            public UILabel  level;
            public UILabel  average;
            public UILabel  policy;
            public UILabel  master;
        }
        [SerializeField]
        private GuildInfo   guildInfo;

        [Serializable]
        private class CharaInfo
        {
            public GameObject           charaPanel;
            public CharacterIconBase    icon;
            [SerializeField]
            internal Commons.UserTitlePrefab   titlePrefab;

            public UILabel              name;
            public UILabel              level;
            public UILabel              partyNo;
        }
        [SerializeField]
        private CharaInfo hostInfo;
        [SerializeField]
        private CharaInfo chgrInfo;

        /// <summary>
        /// Created lazily in IsReady and reused afterwards; guildIconAsset queues the guild card's
        /// icon on guildLoader, and battleIconAsset queues the two players' favorites on
        /// battleLoader.
        /// </summary>
        private CharacterIconAsset  guildIconAsset;
        private CharacterIconAsset  battleIconAsset;

        private GuildUserData   guildUserData;

        /// <summary>
        /// Indices into the host's and challenger's party lists. Both are reset to 0 on each
        /// IsReady, and SetUserParam and OnPressBattle tolerate an out-of-range value.
        /// </summary>
        private int hostSelctIndex;
        private int chgrSelctIndex;

        private USERTYPE	userType;

        /// <summary>
        /// Resets per-visit state, then branches. A player without a guild gets the entry panel and
        /// true at once. Otherwise it starts loading the guild card icon and returns false, so
        /// display waits until OnGuildLoadAsset calls OnShowReady. A master id of 0 is not queued,
        /// so the loader then starts with nothing queued.
        /// </summary>
        public override bool IsReady()
        {
            if (guildIconAsset == null)
            {
                guildIconAsset = new CharacterIconAsset(guildLoader);
            }
            if (battleIconAsset == null)
            {
                battleIconAsset = new CharacterIconAsset(battleLoader);
            }

            userType            = USERTYPE.HOST;

            guildUserData       = null;
            hostSelctIndex      = 0;
            chgrSelctIndex      = 0;

            battlePanel.SetActive(false);

            if (battleData.guild == null)
            {
                selectPanel.SetActive(false);
                entryPanel.SetActive(true);
                return true;
            }

            selectPanel.SetActive(true);
            entryPanel.SetActive(false);

            guildLoader.Clear();
            if (battleData.guild.mcard.mid != 0)
            {
                guildIconAsset.AddLoadMasterId(battleData.guild.mcard.mid);
            }

            SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
            guildLoader.Load(true);
            return false;
        }

        /// <summary>
        /// Hides the loading indicator opened by IsReady and lets the base panel continue showing.
        /// </summary>
        public void OnGuildLoadAsset()
        {
            SceneManager.instance.HideLoading(0.0f, false);

            OnShowReady();
        }

        public override void OnActive()
        {
            // Without a guild there is nothing to fill, since IsReady has already switched to the
            // entry panel.
            if (battleData.guild == null)
            {
                return;
            }

            guildInfo.icon.Init(battleData.guild.mcard, guildIconAsset);
            guildInfo.icon.profile  = CharacterIconBase.PROFILE.TAP;
            guildInfo.icon.userID = battleData.guild.mcard.uid;
            guildInfo.name.text     = battleData.guild.gname;
            guildInfo.level.text    = battleData.guild.glv.ToString();
            guildInfo.average.text  = battleData.guild.avglv.ToString();
            guildInfo.policy.text   = battleData.guild.policy;
            guildInfo.master.text   = battleData.guild.mname;
        }

        /// <summary>
        /// Swaps the select panel for the battle panel once the players' icons are in. It
        /// dereferences guildUserData, so it depends on OnReceiveUserProtocol having built it.
        /// </summary>
        public override void OnLoadAsset()
        {
            SceneManager.instance.HideLoading(0.0f, false);
            
            battlePanel.SetActive(true);
            selectPanel.SetActive(false);

            SetUserParam(hostInfo, guildUserData.hostUser, hostSelctIndex, battleData.party_list);
            SetUserParam(chgrInfo, guildUserData.chgrUser, chgrSelctIndex, guildUserData.party_list);
        }

        // 取得したユーザーデータでキャラ情報を設定
        private void SetUserParam(CharaInfo info, UserData data, int index, List<BattlePartyData> party_list)
        {
            // A null user hides the whole panel; otherwise the icon, titles, name and level are
            // filled and the party label is chosen below.
            if (data != null)
            {
                info.charaPanel.SetActive(true);
                info.icon.Init(data.favorite, battleIconAsset);
                info.icon.profile   = CharacterIconBase.PROFILE.TAP;
                info.icon.userID  = data.favorite.uid;
                info.titlePrefab.Init(data.title1, data.title2);
                info.name.text      = data.uname;
                info.level.text     = data.level.ToString();

                // An in-range party shows its name, or the formatted pid when the name is empty.
                if (index >= 0 && index < party_list.Count)
                {
                    if (string.IsNullOrEmpty(party_list[index].name))
                    {
                        info.partyNo.text = Localization.Format("BTL_PARTY_NO_FORMAT", party_list[index].pid);
                    }
                    else
                    {
                        info.partyNo.text = party_list[index].name;
                    }
                }
                else
                {
                    // Out of range falls back to a one-based number from the index alone, e.g.
                    // index 0 with an empty list shows the format with 1.
                    info.partyNo.text = Localization.Format("BTL_PARTY_NO_FORMAT", index+1);
                }
            }
            else
            {
                info.charaPanel.SetActive(false);
            }
        }

        // バトルボタン
        public void OnPressBattle()
        {
            // The request needs the host's party id, the challenger's favorite uid and the
            // challenger's party id. Any one missing leaves its string empty, and the check below
            // then sends nothing.
            string  pid1    = string.Empty;
            string  uid2    = string.Empty;
            string  pid2    = string.Empty;
            if (hostSelctIndex >= 0 && hostSelctIndex < battleData.party_list.Count)
            {
                pid1  = battleData.party_list[hostSelctIndex].pid.ToString();
            }
            // Assumes a member lookup has already run. A missing chgrUser leaves uid2 empty, so
            // no request is sent.
            uid2 = guildUserData.chgrUser != null ? guildUserData.chgrUser.favorite.uid : string.Empty;
            if (chgrSelctIndex >= 0 && chgrSelctIndex < guildUserData.party_list.Count)
            {
                pid2  = guildUserData.party_list[chgrSelctIndex].pid.ToString();
            }

            if (!string.IsNullOrEmpty(pid1) && !string.IsNullOrEmpty(uid2) && !string.IsNullOrEmpty(pid2))
            {
                ProtocolService.DefaultService  service = new ProtocolService.DefaultService();
                service.url                             = "freebattle/guild/battle/";
                service.onRecieveResponse               += OnReceiveBattleProtocol;
                service.request.param.Add("pid1", pid1);
                service.request.param.Add("uid2", uid2);
                service.request.param.Add("pid2", pid2);
                service.isLoading = false;
                ProtocolManager.Request(service);

                SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
            }
        }

        // バトルプロトコル受信
        public void OnReceiveBattleProtocol(ProtocolService.ProtocolServiceBase service)
        {
            object  obj;
            // A response without a status key is ignored entirely; int.Parse throws if the value
            // is not numeric text.
            if (service.responseObject.param.TryGetValue("status", out obj))
            {
                int status  = int.Parse(obj.ToString());
                // Status 3 hides the loading indicator and reports a missing user, status 0 starts
                // the battle from the battle entry, and any other status throws.
                switch (status)
                {
                    case 3: // ユーザーが非存在
                        SceneManager.instance.HideLoading(0.0f, false);
                        errorPopup.Show(Localization.Get("BTL_USER_NOT_EXISTS"), OnErrorPopupClosed);
                        break;
                    case 0: // 正常
                        if (service.responseObject.param.TryGetValue("battle", out obj))
                        {
                            // A battle value that is not a string-keyed dictionary becomes null
                            // through the as cast before it reaches BattleDirection.
                            ExecuteBattle(new BattleData.BattleDirection(obj as IDictionary<string,object>));
                        }
                        break;
                    default:
                        throw new Exception("不正なパラメータ");
                }
            }
        }

        // エラーメッセージを閉じたとき
        private void OnErrorPopupClosed(object obj)
        {
        }

        public override void OnBattleFinished()
        {
            // バトル関係を非表示に
            SceneManager.instance.ShowHeader(false);
            SceneManager.instance.ShowFooter(false);
        }

        // パーティ選択ボタン
        public void OnPressParty(GameObject go)
        {
            // Only a button named exactly chgr selects the challenger; every other name opens the
            // host's parties. The side is stored before the popup opens because the shared close
            // callback reads it.
            if (go.name == "chgr")
            {
                userType    = USERTYPE.CHGR;
                selectPartyPopup.Show(guildUserData.dic, OnPartySelectPopupClosed, 0, true);
            }
            else
            {
                userType    = USERTYPE.HOST;
                selectPartyPopup.Show(battleData.dic, OnPartySelectPopupClosed, 0, true);
            }
        }

        // パーティ選択ポップアップ
        private void OnPartySelectPopupClosed(object obj)
        {
            // The popup hands back the chosen index as a string. Null or empty means nothing was
            // chosen and changes nothing, while non-numeric text makes int.Parse throw.
            string  selectedIndex    = obj as string;
            if (!string.IsNullOrEmpty(selectedIndex))
            {
                // Only the touched side is redrawn, each against its own party list.
                if (userType == USERTYPE.CHGR)
                {
                    chgrSelctIndex  = int.Parse(selectedIndex);
                    SetUserParam(chgrInfo, guildUserData.chgrUser, chgrSelctIndex, guildUserData.party_list);
                }
                else
                {
                    hostSelctIndex  = int.Parse(selectedIndex);
                    SetUserParam(hostInfo, guildUserData.hostUser, hostSelctIndex, battleData.party_list);
                }
            }
        }

        // トップボタン
        public void OnPressTop()
        {
            // Returns to the select panel without clearing guildUserData or the selected indices;
            // only IsReady resets them.
            battlePanel.SetActive(false);
            selectPanel.SetActive(true);
        }

        private void OnMemberSelectPopupClosed(object go)
        {
            // A null or empty uid means the popup closed without a member, so no lookup is sent
            // and the select panel stays up.
            string  uid1    = go as string;
            if (!string.IsNullOrEmpty(uid1))
            {
                ProtocolService.DefaultService  service = new ProtocolService.DefaultService();
                service.url                             = "freebattle/guild/user/";
                service.onRecieveResponse               += OnReceiveUserProtocol;
                service.request.param.Add("uid", uid1);
                service.isLoading = false;
                ProtocolManager.Request(service);

                SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);

                // The select panel is hidden while the lookup runs; OnLoadAsset later brings up
                // the battle panel.
                selectPanel.SetActive(false);
            }
        }
        
        public void OnReceiveUserProtocol(ProtocolService.ProtocolServiceBase service)
        {
            // The response replaces any earlier member data, and a nonzero status throws before
            // any icon load starts.
            guildUserData   = new GuildUserData(service.responseObject.param);

            if (guildUserData.status != 0)
            {
                throw new Exception("不正なパラメータ");
            }

            // Clears previously queued icons, then queues each present player's favorite unless
            // its master id is 0, before starting battleLoader.
            battleLoader.Clear();
            if (guildUserData.hostUser != null && guildUserData.hostUser.favorite.mid != 0)
            {
                battleIconAsset.AddLoadMasterId(guildUserData.hostUser.favorite.mid);
            }
            if (guildUserData.chgrUser != null && guildUserData.chgrUser.favorite.mid != 0)
            {
                battleIconAsset.AddLoadMasterId(guildUserData.chgrUser.favorite.mid);
            }

            battleLoader.Load(true);
        }

        // 対戦するメンバー選択ボタン
        public void OnPressSelect()
        {
            // Reads battleData.guild, so it expects the select-panel state where a guild exists.
            // The chosen member's uid comes back to OnMemberSelectPopupClosed.
            selectMemberPopup.Show(battleData.guild.gname, OnMemberSelectPopupClosed);
        }

        // ギルドページ遷移ボタン
        public void OnPressGuild()
        {
            SceneManager.instance.ChangeScene(SceneId.GuildEntry);
        }
    }
}
