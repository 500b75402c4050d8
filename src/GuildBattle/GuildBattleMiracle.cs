/*
 * Shows the guild's miracle list with its current MP pools and lets the player pick one to use
 * through a confirmation popup. Show stores the callback, the main panel and the guild data, then
 * requests the effect list. OnReceiveMiracle either exits early on a nonzero result code or fills
 * the MP labels and a recycled scroll list. Pressing an item records it in useItem and opens the
 * popup, and a "yes" answer closes this panel. onFinished therefore receives "exit" on a server
 * error, the chosen miracle's efid as a string on use, or an empty string on a plain close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GuildBattle
{
    public class GuildBattleMiracle : MonoBehaviour
    {
        /// <summary>終了時のdelegate</summary>
        /// <param name="obj"></param>
        public delegate void OnFinished(object obj);

        /// <summary>終了コールバック</summary>
        public OnFinished onFinished;

        /// <summary>スクロールビュー</summary>
        [SerializeField] UIScrollView scrollView;

        /// <summary>スクロールバー</summary>
        [SerializeField] UIScrollBar slider;

        /// <summary>ミラクルのプレハブ</summary>
        [SerializeField] GameObject itemPrefab;

        /// <summary>MP表記ラベル</summary>
        [SerializeField] List<UILabel> mpLabel;

        /// <summary>使用確認ポップアップ</summary>
        [SerializeField] GuildBattleUseMiracle usePopup;

        /// <summary>ミラクルデータ</summary>
        BattleEffect effectData;

        /// <summary>使用するアイテム</summary>
        MiracleItem useItem;

        /// <summary>MPラベル辞書</summary>
        Dictionary<int, UILabel> labelDic = null;

        /// <summary>Mainパネル</summary>
        GuildBattle mainPanel;

        /// <summary>ギルドステータス</summary>
        BattleGuild guildData;

        /// <summary>コンテンツオブジェクト</summary>
        List<EffectInfo> contents = new List<EffectInfo>(); 

        /// <summary>
        /// Builds the map from MP key to label once, on first use, from the labels' GameObject
        /// names. Each label in mpLabel must be named with an integer such as "2", or int.Parse
        /// throws; when two labels share a name, only the later one stays in the map.
        /// </summary>
        private void InitLabel()
        {
            if(this.labelDic == null)
            {
                this.labelDic = new Dictionary<int, UILabel>();
                foreach (UILabel label in this.mpLabel)
                {
                    this.labelDic[int.Parse(label.name)] = label;
                }
            }
        }

        /// <summary>
        /// 表示
        /// </summary>
        /// <param name="callback"></param>
        public void Show(OnFinished callback, GuildBattle main, BattleGuild guild)
        {
            this.onFinished = callback;
            this.mainPanel = main;
            this.guildData = guild;
            // Cleared so that a choice from an earlier open cannot be reported.
            this.useItem = null;

            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "guildbattle/effect/";
            service.onRecieveResponse += this.OnReceiveMiracle;
            service.isLoading = false;

            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
            ProtocolManager.Request(service);

        }

        private void OnReceiveMiracle(ProtocolService.ProtocolServiceBase service)
        {
            // The indicator is hidden before the result code is checked, so it also closes on the
            // error path.
            MonoSingleton<SceneManager>.instance.HideLoading();

            this.effectData = new BattleEffect(service.responseObject.param);

            // Any nonzero result code ends the flow: the panel is not activated and the caller
            // receives "exit".
            if(this.effectData.rcode != 0)
            {
                if(this.onFinished != null)
                {
                    onFinished("exit");
                }

                return;
            }

            this.contents = effectData.effects;

            this.gameObject.SetActive(true);

            // Mp初期化
            InitLabel();

            long mp;
            foreach (KeyValuePair<int, UILabel> pair in this.labelDic)
            {
                // A key missing from the response shows "0": labels named 1 and 2 with mps holding
                // only {1: 300} display "300" and "0".
                if(effectData.mps.TryGetValue(pair.Key, out mp))
                {
                    pair.Value.text = mp.ToString();
                }
                else
                {
                    pair.Value.text = "0";
                }
                
            }

            UIScrollContent scrollContent = this.scrollView.GetComponent<UIScrollContent>();
            scrollContent.ResetAll();
            this.scrollView.restrictWithinPanel = true;
            scrollContent.onInitializeItem = OnInitializeItem;
            scrollContent.minIndex = 0;
            scrollContent.maxIndex = this.contents.Count - 1;

            // As in the member list, at most 16 row objects are created, and the other rows are
            // reached through OnInitializeItem.
            int initializeNum = Math.Min(this.contents.Count, 16);

            for (int i = 0; i < initializeNum; i++)
            {
                GameObject obj = NGUITools.AddChild(this.scrollView.gameObject, this.itemPrefab);
                MiracleItem item = obj.GetComponent<MiracleItem>();
                // Each row gets the whole MP pool dictionary alongside its own miracle data.
                item.mps = effectData.mps;
                item.onPress = OnPressButton;

                OnInitializeItem(obj, 0, i);
            }

            scrollContent.SortBasedOnScrollMovement();
            this.scrollView.ResetPosition();
            this.slider.value = 0;

        }

        public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
        {
            MiracleItem item = obj.GetComponent<MiracleItem>();
            item.data = contents[realIdx];
        }

        private void OnPressButton(MiracleItem item)
        {
            this.useItem = item;
            // The popup receives the same MP pools so it can show the balance after use.
            this.usePopup.Show(OnCloseUsePopup, item, this.effectData.mps, mainPanel, guildData);
        }

        private void OnCloseUsePopup(object obj)
        {
            // Any other answer leaves this list open so the player can choose again.
            if(obj.ToString() == "yes")
            {
                this.gameObject.SetActive(false);

                if (this.onFinished != null)
                {
                    this.onFinished(this.useItem.data.efid.ToString());
                }
            }
        }

        public void OnClose()
        {
            this.gameObject.SetActive(false);

            if (this.onFinished != null)
            {
                this.onFinished(string.Empty);
            }
        }

	}
}
