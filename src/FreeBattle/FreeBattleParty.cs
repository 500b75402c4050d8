/*
 * Shows two party selectors over the player's own party list and starts a free battle between the
 * two chosen parties. IsReady queues icons for every character with a nonzero master id across all
 * parties and always returns false, so display waits for the loader. OnActive then hands the list,
 * the icons and a separate group id to each selector.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FreeBattle
{
    public class FreeBattleParty : BattlePanel
    {
        /// <summary>
        /// Fixed group ids, one per selector, passed straight through to PartySelector.Init.
        /// </summary>
        private static int FIRSTGRPID   = 55;
        private static int SECONDGRPID  = 56;

        [SerializeField]
        private AssetBundleLoader loader;

        [SerializeField]
        private PartySelector     firstSelecter;
        [SerializeField]
        private PartySelector     secondSelecter;

        private CharacterIconAsset  iconAsset;

        public override bool IsReady()
        {
            if (iconAsset == null)
            {
                iconAsset   = new CharacterIconAsset(loader);
            }

            loader.Clear();
            foreach (BattlePartyData data in battleData.party_list)
            {
                foreach (CharaData cdata in data.charas)
                {
                    if (cdata.mid != 0)
                    {
                        iconAsset.AddLoadMasterId(cdata.mid);
                    }
                }
            }

            loader.Load(true);
            return false;
        }

        public override void OnActive()
        {
            firstSelecter.Init(battleData.party_list, iconAsset, FIRSTGRPID);
            secondSelecter.Init(battleData.party_list, iconAsset, SECONDGRPID);
        }

        // バトルボタン
        public void OnPressBattle()
        {
            // A party id of 0 from either selector means no choice, and nothing is sent.
            long    pid1    = firstSelecter.GetPartyID();
            long    pid2    = secondSelecter.GetPartyID();

            if (pid1 != 0 && pid2 !=0)
            {
                ProtocolService.DefaultService  service = new ProtocolService.DefaultService();
                service.url                             = "freebattle/party/battle/";
                service.onRecieveResponse               += OnReceiveProtocol;
                service.request.param.Add("pid1", pid1.ToString());
                service.request.param.Add("pid2", pid2.ToString());
                service.isLoading = false;
                ProtocolManager.Request(service);

                SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
            }
        }

        // リクエストレスポンス
        public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
        {
            SceneManager.instance.HideLoading(0.0f, false);

            object  obj;
            // The loading indicator is hidden first, so a response with a missing or null battle
            // entry simply leaves the selectors on screen.
            if (service.responseObject.param.TryGetValue("battle", out obj) && obj != null)
            {
                ExecuteBattle(new BattleData.BattleDirection(obj as IDictionary<string,object>));
            }
        }

        // バトル終了時
        public override void OnBattleFinished()
        {
            // バトル関係を非表示に
            SceneManager.instance.ShowHeader(false);
            SceneManager.instance.ShowFooter(false);
        }
    }
}
