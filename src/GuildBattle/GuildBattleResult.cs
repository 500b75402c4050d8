/*
 * Shows the outcome screen of a guild battle: a win or lose Spine effect, the opponent's profile,
 * the point breakdown, the chain bonus and a navigator character. Show picks the effect asset and
 * animation from the battle data and registers every bundle on the loader. OnLoadAsset fills the
 * panels and starts the effects. Playback then chains: the end of the popup animation calls
 * OnPopupAnimFinished, which plays the navigator's popup and then its action. The button press
 * hides the screen, resets the effect and calls onClose.
 */
using System;
using UnityEngine;

namespace GuildBattle
{
    public class GuildBattleResult : MonoBehaviour
    {
        /// <summary>終了時のdelegate</summary>
        public delegate void OnClose();

        /// <summary>終了コールバック</summary>
        public OnClose onClose;

        /// <summary>
        /// Inspector-assigned widgets for the opponent panel, grouped so they serialize as one
        /// block.
        /// </summary>
        [Serializable]
        class EnemyInfo
        {
            public GameObject panel;
            public CharacterIconBase icon;
            public UILabel name;
            public UILabel rank;
            public UILabel cls;
            public UISprite clsbg;
            public UILabel title;
            public UILabel guild;
            public UILabel power;
            public UISprite friendmark;
        }

        /// <summary>
        /// Inspector-assigned labels for the point breakdown.
        /// </summary>
        [Serializable]
        class ResultInfo
        {
            public UILabel total;
            public UILabel win;
            public UILabel winLabel;
            public UILabel remain;
            public UILabel hp;
            public UILabel turn;
            public UILabel chain;
        }

        /// <summary>アセットローダー</summary>
        [SerializeField] AssetBundleLoader loader = null;

        [SerializeField] UITexture bgTexture;
        [SerializeField] GameObject mainPanel;
        [SerializeField] SpineUtility spineEffect;
        [SerializeField] UIAnimation popupAnim;

        [SerializeField] ColosseumNavi naviChar;

        [SerializeField] EnemyInfo enemyInfo;
        [SerializeField] ResultInfo resultInfo;

        [SerializeField] GameObject chainContainer;
        [SerializeField] UILabel chainLabel;

        /// <summary>演出用アセットパス</summary>
        string assetName = string.Empty;
        /// <summary>
        /// Base animation name; OnLoadAsset appends "_loop" to it.
        /// </summary>
        string animName = string.Empty;

        /// <summary>バトルデータ</summary>
        BattleExecute battleData;

        /// <summary>相手ユーザーデータ</summary>
        BattleData.UserInfo enemyData;

        /// <summary>アセット</summary>
        CharacterIconAsset charAsset;
        
        /// <summary>背景マスタデータ</summary>
        int backgroundID = Colosseum.defaultBackgroundID;
        
        /// <summary>
        /// 表示
        /// </summary>
        /// <param name="data"></param>
        /// <param name="callback"></param>
        public void Show(BattleExecute data, OnClose callback)
        {
            this.onClose = callback;
            this.battleData = data;
            this.enemyData = data.direct.enemyInfo;
            this.gameObject.SetActive(true);
            this.mainPanel.SetActive(false);

            // Clearing first keeps bundles from a previous result out of this load.
            this.loader.Clear();

            // 勝敗
            if(battleData.direct.result != 0)
            {
                // Any nonzero result counts as a win. resultType is zero-padded to two digits, so
                // a resultType of 3 selects "win03", which plays as "win03_loop".
                assetName = "battle/result/win_2";
                animName = string.Format("win{0:00}", battleData.direct.resultType);
            }
            else
            {
                assetName = "battle/result/lose_2";
                // A loss always uses "lose01", which plays as "lose01_loop".
                animName = "lose01";
            }

            // アセット登録
            this.loader.Add(assetName);
            // The navigator's bundles depend on the navi id and action list sent with the result.
            this.naviChar.AddAssets(this.loader, battleData.result.navi_id, battleData.result.naviActions);
            this.loader.Add("common_bg/common_bg_" + this.backgroundID);
            
            // キャラアイコン   
            if(this.charAsset == null)
            {
                // Created once and reused across shows with the same loader.
                this.charAsset = new CharacterIconAsset(this.loader);
            }
            
            // The opponent leader's icon is loaded only when enemy data exists and the leader slot
            // is not empty. SetEnemyInfo hides the opponent panel when enemyData is null.
            if(this.enemyData != null && this.enemyData.leader_data.mid != 0)
            {
                this.charAsset.AddLoadMasterId(this.enemyData.leader_data.mid);
            }

            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
            this.loader.Load(true);
        }

        public void OnLoadAsset()
        {
            MonoSingleton<SceneManager>.instance.HideLoading();
            this.mainPanel.SetActive(true);

            // The texture is taken from the background bundle that Show registered under the same
            // path.
            this.bgTexture.mainTexture = this.loader.LoadObject("common_bg/common_bg_" + this.backgroundID, "bg.png") as Texture2D;

            SetEnemyInfo();
            SetResultInfo();

            // チェインの場合
            if (battleData.result.chain != 0)
            {
                // The chain banner appears only for a nonzero chain count; a chain of 4 reads
                // "4CHAIN!".
                this.chainContainer.gameObject.SetActive(true);
                this.chainLabel.text = string.Format("{0}CHAIN!", battleData.result.chain);
            }
            else
            {
                this.chainContainer.gameObject.SetActive(false);
            }

            // ナビキャラ
            if (battleData.direct.result != 0)
            {
                // The navigator motion id follows the same win check used in Show.
                this.naviChar.LoadAssets(this.loader, "001");
            }
            else
            {
                this.naviChar.LoadAssets(this.loader, "003");
            }
            // Sorting order 3 draws the navigator above the effect skeleton, which is set to 1
            // below.
            naviChar.spine.sortingOrder = 3;

            // Spine
            spineEffect.Create(
                    SpineUtility.Load(new SpineUtility.SpineAssetDirect(assetName, "skeleton"), this.loader),
                    string.Empty,
                    null,
                    -1);

            this.spineEffect.sortingOrder = 1;

            // Looping is on, so the effect keeps playing until the button resets it.
            this.spineEffect.SetAnimation(animName + "_loop", true);

            // ポップアップアニメ再生
            this.popupAnim.Play(true);
        }

        private void SetResultInfo()  
        {
            // Each breakdown entry shows "-- pt" when it is zero or negative. Otherwise the bonus
            // rows get NGUI color markup: hppt 120 shows "[ffff00]+120[-] pt", while a total of
            // 850 shows plainly as "850 pt".
            this.resultInfo.total.text = battleData.result.point <= 0 ? "-- pt" : string.Format("{0} pt", battleData.result.point);
            // Only the EXCELENT result type switches the label to the perfect-win text.
            this.resultInfo.winLabel.text = Localization.Get(battleData.result.restype == RESULTTYPE.EXCELENT ? "CMN_PERFECT_WIN" : "CMN_WIN");
            this.resultInfo.win.text = battleData.result.restypept <= 0 ? "-- pt" : string.Format("[ffff00]+{0}[-] pt", battleData.result.restypept);
            this.resultInfo.remain.text = battleData.result.remainpt <= 0 ? "-- pt" : string.Format("[ffff00]+{0}[-] pt", battleData.result.remainpt);
            this.resultInfo.hp.text = battleData.result.hppt <= 0 ? "-- pt" : string.Format("[ffff00]+{0}[-] pt", battleData.result.hppt);
            this.resultInfo.turn.text = battleData.result.turnpt <= 0 ? "-- pt" : string.Format("[ffff00]+{0}[-] pt", battleData.result.turnpt);

            // The chain bonus row appears only for a positive chain count and shows chainbonus
            // through a localized format.
            if(battleData.result.chain > 0)
            {
                this.resultInfo.chain.gameObject.SetActive(true);
                this.resultInfo.chain.text = Localization.Format("CMN_XSCALE2_FORMAT", battleData.result.chainbonus);
            }
            else
            {
                this.resultInfo.chain.gameObject.SetActive(false);
            }
            
        }

        private void SetEnemyInfo()       
        {
            // The panel's visibility follows whether opponent data exists; with no opponent,
            // nothing below runs.
            this.enemyInfo.panel.gameObject.SetActive(this.enemyData != null);
            if (this.enemyData == null)
            {
                return;
            }
            this.enemyInfo.name.text = enemyData.name;
            this.enemyInfo.rank.text = enemyData.rank;
            // user_title
            TitleData titleData = TitleData.GetTitle(enemyData.title1, enemyData.title2);
            this.enemyInfo.title.text = titleData.name;

            this.enemyInfo.cls.text = titleData.rank.ToString();

            this.enemyInfo.guild.text = enemyData.guildName;
            this.enemyInfo.power.text = enemyData.bpt;

            // The icon uses the same asset wrapper that registered the leader's master id in Show.
            this.enemyInfo.icon.Init(enemyData.leader_data, this.charAsset);
            this.enemyInfo.icon.profile = CharacterIconBase.PROFILE.TAP;
            this.enemyInfo.icon.userID = enemyData.uid;
            this.enemyInfo.icon.enbableCollider = false;

            // Friend states 1 and 2 select different sprites; any other value hides the mark.
            switch (enemyData.friend)
            {
                case 1:
                    this.enemyInfo.friendmark.spriteName = "user_data_friend_on_light";
                    this.enemyInfo.friendmark.gameObject.SetActive(true);
                    break;

                case 2: // friends
                    this.enemyInfo.friendmark.spriteName = "user_data_friend_on";
                    this.enemyInfo.friendmark.gameObject.SetActive(true);
                    break;

                default:
                    this.enemyInfo.friendmark.gameObject.SetActive(false);
                    break;
            }
        }

        public void OnPopupAnimFinished()
        {
            // Continues the sequence started by popupAnim.Play: the navigator's popup plays first,
            // then OnNaviPopupFinished plays its action.
            this.naviChar.PlayPopup(OnNaviPopupFinished);
        }

        private void OnNaviPopupFinished()
        {
            this.naviChar.PlayAction();
        }

        public void OnPressButton(GameObject go)
        {
            this.gameObject.SetActive(false);
            // Resetting stops the looping skeleton; the next OnLoadAsset creates it again.
            this.spineEffect.Reset();

            if (this.onClose != null)
            {
                this.onClose();
            }
        }

    }
}
