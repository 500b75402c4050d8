/*
 * Confirmation popup for using a miracle. It shows the miracle, whether it can be used, and each
 * MP pool either as it stands or as it would be after paying the cost. Show copies the pools and
 * the miracle data into its own item, then reads that item's disable flag to pick the enabled or
 * disabled panel. The execute button is enabled only for a guild master. OnClose hides the popup
 * and passes the pressed button's GameObject name to the callback, which the miracle list compares
 * with "yes".
 */
using UnityEngine;
using System.Collections.Generic;

namespace GuildBattle
{
    public class GuildBattleUseMiracle : MonoBehaviour
    {

        /// <summary>終了時のdelegate</summary>
        /// <param name="obj"></param>
        public delegate void OnFinished(object obj);

        /// <summary>終了コールバック</summary>
        public OnFinished onFinished;

        /// <summary>ミラクルアイコン</summary>
        [SerializeField] MiracleItem miracleItem;

        [SerializeField] GameObject enablePanel;
        [SerializeField] GameObject disablePanel;
        
        [SerializeField] UILabel pointLabel;

        [SerializeField] Commons.LongTap execButton;

        [SerializeField] UILabel execLabel;

        [SerializeField] List<UILabel> mpLabel;

        Dictionary<int, UILabel> labelDic = null;

        /// <summary>Mainパネル</summary>
        GuildBattle mainPanel;

        /// <summary>ギルドステータス</summary>
        BattleGuild guildData;

        /// <summary>
        /// Built once from label names parsed as integers, matching the MP keys; a non-numeric name
        /// makes int.Parse throw.
        /// </summary>
        private void InitLabel()
        {
            if (this.labelDic == null)
            {
                this.labelDic = new Dictionary<int, UILabel>();
                foreach (UILabel label in this.mpLabel)
                {
                    this.labelDic[int.Parse(label.name)] = label;
                }
            }
        }

        public void Show(OnFinished callback, MiracleItem item, IDictionary<int, long> mps, GuildBattle main, BattleGuild guild)
        {
            this.onFinished = callback;
            this.mainPanel = main;
            this.guildData = guild;
                        
            this.gameObject.SetActive(true);
            this.miracleItem.mps = mps;
            this.miracleItem.data = item.data;
            // The flag is read only after the item has been given both the pools and the miracle
            // data.
            bool enable = !this.miracleItem.disable;
            if (enable)
            {
                enablePanel.gameObject.SetActive(true);
                disablePanel.gameObject.SetActive(false);

                pointLabel.text = Localization.Get("GLD_MIRACLE_AFTER_MP");
                // Non-masters see the note text and a disabled execute button.
                if (this.guildData.master)
                {
                    execLabel.text = Localization.Get("GLD_MIRACLE_CONFIRM");
                    execButton.isEnabled = true;
                }
                else
                {
                    execLabel.text = Localization.Get("GLD_MIRACLE_NOTE");
                    execButton.isEnabled = false;
                }
            }
            else
            {
                enablePanel.gameObject.SetActive(false);
                disablePanel.gameObject.SetActive(true);

                pointLabel.text = Localization.Get("GLD_MIRACLE_MP");
            }

            // Mp初期化
            InitLabel();

            long mp;
            foreach (KeyValuePair<int, UILabel> pair in this.labelDic)
            {
                long use = 0;
                // A missing cost entry leaves use at 0.
                item.data.mps.TryGetValue(pair.Key, out use);
                if (mps.TryGetValue(pair.Key, out mp))
                {
                    // When the miracle is usable, the label shows the balance after use: a pool of
                    // 500 and a cost of 120 give "380". When it is not usable, the label shows the
                    // pool unchanged.
                    pair.Value.text = enable ? (mp - use).ToString() : mp.ToString();
                }
                else
                {
                    pair.Value.text = "0";
                }

                // color
                if (mp < use)
                {
                    // A pool below the cost turns the label red. When the key is missing, mp is 0
                    // after the failed lookup, so any positive cost also shows red.
                    pair.Value.color = Color.red;
                }
                else
                {
                    pair.Value.color = Color.white;
                }
            }
        }

        public void OnClose(GameObject go)
        {
            this.gameObject.SetActive(false);
            if (this.onFinished != null)
            {
                this.onFinished(go.name);
            }
        }

    }
}
