/*
 * Shows a single bonus reward panel with its icon, count, name, comment, a looping back-light
 * effect and an optional sound. The calls follow the loader's cycle. AddAssets parses the data and
 * registers the bundles before the loader runs. OnLoadAssets fills the widgets and takes the
 * effect and the sound from the loaded bundles. Show then displays the panel and reveals the touch
 * sprite after the configured delay. OnPressClose hides the panel and calls the callback given to
 * Show.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GuildBattle
{
    /// <summary>
    /// ボーナスパネル
    /// </summary>
    public class GuildBattleSlotBonus : MonoBehaviour
    {
        public delegate void OnFinishedCallback();

        public class Data
        {
            public BonusData.Item bonus = new BonusData.Item();
            public float delayTime = 0f;
            public string seid;

            /// <summary>
            /// Parses the bonus, delay and seid keys. A null dictionary or a missing key leaves the
            /// defaults: an empty bonus item, zero delay and no sound id.
            /// </summary>
            public Data(IDictionary<string, object> data)
            {
                if(data==null)
                {
                    return;
                }

                object obj;

                if(data.TryGetValue("bonus",out obj))
                {
                    bonus = new BonusData.Item(null, obj as IDictionary<string, object>);
                }

                if(data.TryGetValue("delay",out obj))
                {
                    // The delay is read from the value's string form, so a value of 1.5 gives a
                    // 1.5 second wait in Show.
                    delayTime = float.Parse(obj.ToString());
                }

                if (data.TryGetValue("seid", out obj))
                {
                    seid = obj.ToString();
                }
            }
        }

        /// <summary>
        /// 報酬情報
        /// </summary>
        [SerializeField] MultiTypeIcon icon;
 

                /// <summary>個数</summary>
        [SerializeField] UILabel numLabel;

        /// <summary>名称</summary>
        [SerializeField] UILabel bonusNameLabel;

        /// <summary>コメント</summary>
        [SerializeField] UILabel commentLabel;

        /// <summary>背景演出</summary>
        [SerializeField] SpineUtility spineBackLight;

        /// <summary>演出終了後に表示されるスプライト</summary>
        [SerializeField] UISprite touchSprite;
        

        /// <summary>報酬アセット</summary>
        private BonusData.Loaders loaders;

        /// <summary> クローズコールバック </summary>
        private OnFinishedCallback onFinished;

        private AudioClip seClip;

        private Data bonusData;

        public void AddAssets(AssetBundleLoader loader, IDictionary<string, object>data)
        {
            // The reward loader wrapper is created once, around the first loader passed in, and
            // reused after that.
            if (loaders == null)
            {
                loaders = new BonusData.Loaders(loader);
            }

            this.bonusData = new Data(data);

            this.bonusData.bonus.AddAssets(this.loaders);
            loader.Add("quest/result/first_bonus");
            if (!string.IsNullOrEmpty(this.bonusData.seid))
            {
                // The sound bundle path is "se/" plus the id; OnLoadAssets loads the clip from
                // that bundle with the id as the asset name.
                loader.Add("se/" + this.bonusData.seid);
            }

        }

        public void OnLoadAssets(AssetBundleLoader loader)
        {
            this.icon.Init(this.loaders, this.bonusData.bonus, false);
            this.numLabel.text = Localization.Format("CMN_NO_NAME_COUNT_FORMAT", this.bonusData.bonus.num);
            this.bonusNameLabel.text = Localization.Format("CMN_ITEMS_FORMAT", this.bonusData.bonus.name, this.bonusData.bonus.num);
            this.commentLabel.text = this.bonusData.bonus.comment;

            // 演出生成
            SpineUtility.SpineAssetDirect assetDirect = new SpineUtility.SpineAssetDirect("quest/result/first_bonus", "radiation");
            SpineUtility.SpineAsset asset = SpineUtility.Load(assetDirect, loader);
            this.spineBackLight.Create(
                asset,
                string.Empty,
                null,
                -1);

            // Sorting order 1 is set on the back-light right after it is built, before Show starts
            // its animation.
            this.spineBackLight.sortingOrder = 1;

            if (!string.IsNullOrEmpty(this.bonusData.seid))
            {
                // seClip stays null when no sound id was given, and then Show plays nothing.
                this.seClip = loader.LoadObject("se/" + this.bonusData.seid, this.bonusData.seid) as AudioClip;
            }
           
        }

        /// <summary>
        /// パネル表示
        /// </summary>
        /// <param name="callback"></param>
        public void Show(OnFinishedCallback callback)
        {
            this.onFinished = callback;
            this.gameObject.SetActive(true);

            this.spineBackLight.SetAnimation("radiation", true);

            // A positive delay defers the touch sprite; a zero or negative delay shows it at once.
            if (0 < this.bonusData.delayTime)
            {
                // Invoke finds the method by its name string, so renaming ShowTouch breaks this
                // call without a compile error.
                this.Invoke("ShowTouch", this.bonusData.delayTime);
            }
            else
            {
                ShowTouch();
            }

            if(this.seClip!=null)
            {
                MonoSingleton<SoundManager>.instance.PlaySE(this.seClip);
            }
        }

        private void ShowTouch()
        {
            this.touchSprite.gameObject.SetActive(true);
        }

        /// <summary>
        /// ×押下
        /// </summary>
        public void OnPressClose()
        {
            this.gameObject.SetActive(false);
            if (this.onFinished != null)
            {
                this.onFinished();
            }
        }

    }
}
