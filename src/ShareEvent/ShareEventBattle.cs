/*
 * Drives the screen for one shared-enemy battle. It requests entry data from the server, then
 * loads the background, title art, character art, an optional sound clip and party assets through
 * one shared loader, and shows the enemy's info with an optional appearance animation. From there
 * the player can share the enemy or open the party selector and start a battle; each is a server
 * request whose response handler updates the UI. A successful battle response goes to
 * ShareEventBattlePlay, and when the battle finishes, any bonus data reuses the same loader to
 * show the result popup before the scene changes. bootParam is set in OnStartScene, and every
 * later handler reads it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace ShareEvent
{
    /// <summary>
    /// 敵共闘のバトル
    /// </summary>
    public class ShareEventBattle : MonoBehaviour
    {
        /// <summary>
        /// One loader serves three phases: entry assets, party selector assets, and later the
        /// result popup assets. Each phase clears it and replaces its onLoad handler before
        /// loading.
        /// </summary>
        [SerializeField]
        private AssetBundleLoader loader;

        [SerializeField]
        private GameObject mainPanel;
        [SerializeField]
        private GameObject maskPanel;
        [SerializeField]
        private GameObject topPanel;
        [SerializeField]
        private GameObject selectPanel;
        [SerializeField]
        private Commons.LongTap returnButton;

        [SerializeField]
        private UITexture bgTextures;
        [SerializeField]
        private UITexture titleTextures;
        [SerializeField]
        private UITexture charaTextures;
        [SerializeField]
        private UILabel titleLabel;
        [SerializeField]
        private UILabel infoLabel;
        [SerializeField]
        private ShareEventBattlePlay battlePlay;

        [SerializeField]
        private Commons.PartySelector partySelector;
        [SerializeField]
        private UILabel partyNo;
        [SerializeField]
        private PartyEditSkillPanel skillPanel;

        [SerializeField]
        private GameObject loadingPanel;
        [SerializeField]
        private SpineUtility loadingSpine;

        [SerializeField]
        private Commons.LongTap shareButton;
        [SerializeField]
        private UILabel shareButtonLabel;
        [SerializeField]
        private UIGrid buttonGrid;

        [SerializeField]
        private ShareEventResult resultPopup;

        [SerializeField]
        private GameObject remainPanel;
        [SerializeField]
        private UILabel remainLabel;
        [SerializeField]
        private UITable remainTable;

        [SerializeField]
        private UIPopup messagePopup;
        [SerializeField]
        private UILabel messageLabel;

        /// <summary>
        /// Built from the non-empty parties in OnReceiveProtocol. Its assets are queued there, but
        /// the selector only consumes them on the first press of the battle button.
        /// </summary>
        private Commons.PartySelector.Data psData;
        private Commons.PartySelector.Data.Party psPartyData;

        /// <summary>
        /// Filled by Init from the entry response with a count of 5. Only its non-empty parties are
        /// copied into psData.
        /// </summary>
        private PartyData.Parties dataparties = new PartyData.Parties();//ロードだけするやつ
        private EventDelegate.Callback onBattleFinishe;

        /// <summary>
        /// Overwritten by the entry response's seid when that key is present. A value of 0 means no
        /// clip is queued or loaded.
        /// </summary>
        private int bgmID = 530;
        /// <summary>
        /// Reset on every scene start, so the selector receives its loaded assets exactly once, on
        /// the first battle-button press.
        /// </summary>
        private bool initSelector;

        private BootParam bootParam;
        private BattleData.BattleDirection directionData;
        /// <summary>
        /// Null when the battle response has no evbonus. In that case OnBattleFinished skips the
        /// result popup and goes straight to ExitBattle.
        /// </summary>
        private ShareEventResult.Data bonusData;
        /// <summary>
        /// Non-null only if a clip was actually loaded. Both the start of the appearance animation
        /// and its completion check it to decide whether to swap music.
        /// </summary>
        private AudioClip loadingBgm;

        /// <summary>
        /// Scene argument. quest is passed to the result popup and, when true, allows the
        /// appearance animation to play.
        /// </summary>
        public class BootParam
        {
            public EnemyDetailInfo info;
            public bool quest;

            public BootParam(EnemyDetailInfo info, bool quest = false)
            {
                this.info = info;
                this.quest = quest;
            }
        }

        /// <summary>
        /// Awake
        /// </summary>
        void Awake()
        {
            // Starts with the loading panel covering the screen and the main panel hidden; both
            // stay that way until OnLoadAsset. The selector and skill panel callbacks are wired
            // once here, before any scene start.
            this.mainPanel.SetActive(false);
            this.maskPanel.SetActive(false);
            this.loadingPanel.SetActive(true);

            this.topPanel.SetActive(true);
            this.selectPanel.SetActive(false);
            this.returnButton.gameObject.SetActive(false);

            this.partySelector.onChange = this.OnChangePartyCallback;
            this.partySelector.onTapCharSkills = this.OnTapCharSkills;
            this.partySelector.onTapAccessary = this.OnTapAccessory;
            this.partySelector.onTapCharacter = this.OnTapCharacter;
            this.skillPanel.onClose = this.OnCloseSkillPanel;
        }

        /// <summary>
        /// Scene開始
        /// </summary>
        public void OnStartScene(object param)
        {
            MonoSingleton<SoundManager>.instance.StopBGM(false, 1.0f);

            this.bootParam = param as BootParam;

            // A missing or wrongly typed param falls back to an info built from null data with
            // quest true. That info has guild_flg false, so UpdateButtons never reaches its null
            // shareInfo.
            if(this.bootParam == null){
                this.bootParam = new BootParam(new EnemyDetailInfo(null, null), true);
            }

            MonoSingleton<SceneManager>.instance.HideHeader(false);
			MonoSingleton<SceneManager>.instance.HideFooter(false);

            this.initSelector = false;

            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "share/entry/";
            service.onRecieveResponse += this.OnReceiveProtocol;
            // isLoading is off because the scene shows its own connect overlay next. OnLoadAsset
            // hides it once the assets are ready.
            service.isLoading = false;

            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
            ProtocolManager.Request(service);
        }

        /// <summary>
        /// Queues every asset the screen needs before a single Load call. The paths built here must
        /// match the ones OnLoadAsset reads back; for example, bgid 3 and eid 12 queue
        /// battle_bg/battle_bg_3, cutin_char/12 and event/share/12.
        /// </summary>
        private void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
        {
            // Clears anything left from an earlier use of the shared loader.
            loader.Clear();
            loader.Add("event/battle_start1");
            loader.Add("battle_bg/battle_bg_" + this.bootParam.info.bgid.ToString());
            loader.Add("cutin_char/" + this.bootParam.info.eid.ToString());
            loader.Add("event/share/" + this.bootParam.info.eid.ToString());

            object id;
            int lastpid = 0;
            if(service.responseObject.param.TryGetValue("lastusepid", out id)) lastpid = int.Parse(id.ToString());
            // The server's seid replaces the default clip id. Any non-zero id queues se/<id>, and
            // OnLoadAsset loads the clip under the same id as its name.
            if (service.responseObject.param.TryGetValue("seid", out id)) this.bgmID = int.Parse(id.ToString());
            if (this.bgmID != 0) loader.Add("se/" + this.bgmID.ToString());

            // Init is given the same loader, so party data joins this batch.
            dataparties.Init(loader, service.responseObject.param, 5, null);

            this.psData = new Commons.PartySelector.Data();
            Commons.PartySelector.Data.Party dat;
            foreach (PartyData.Party par in dataparties.parties) 
            { 
                if(par.is_empty) continue;
                dat = new Commons.PartySelector.Data.Party();
                PartyEdit.SetPartySelectorPartyData(dat, par);
                this.psData.parties.Add(dat);
            }
            // Only queues the selector's assets. They are handed over later, in OnPressBattle.
            this.partySelector.AddAssets(loader, this.psData);

            // EventDelegate.Set replaces any existing onLoad handlers, so only OnLoadAsset runs
            // for this batch.
            EventDelegate.Set(loader.onLoad, OnLoadAsset);
            loader.Load();
        }
        /// <summary>
        /// Runs once the entry batch has loaded. The loading panel stays up until the appearance
        /// animation completes or, when there is no animation, until the end of this method.
        /// </summary>
        public void OnLoadAsset()
        {
            MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
            this.mainPanel.gameObject.SetActive(true);

            this.bgTextures.mainTexture = this.loader.LoadObject("battle_bg/battle_bg_" + this.bootParam.info.bgid.ToString(), "bg.png") as Texture2D;
            this.titleTextures.mainTexture = this.loader.LoadObject("event/share/" + this.bootParam.info.eid.ToString(), "name.png") as Texture2D;
            // MakePixelPerfect is only called when the texture was found, because sizing to a null
            // texture is meaningless.
            if (this.titleTextures.mainTexture != null) this.titleTextures.MakePixelPerfect();
            this.charaTextures.mainTexture = this.loader.LoadObject("cutin_char/" + this.bootParam.info.eid.ToString(), "char.png") as Texture2D;
            if (this.charaTextures.mainTexture != null) this.charaTextures.MakePixelPerfect();
            this.loadingBgm = this.bgmID == 0 ? null : loader.LoadObject("se/" + this.bgmID.ToString(), this.bgmID.ToString()) as AudioClip;

            this.titleLabel.text = this.bootParam.info.byword;
            this.infoLabel.text = this.bootParam.info.info;

            this.UpdateButtons();

            Spine.TrackEntry animEnd = null;
            // The animation plays only for quest entries, and only if the Spine object could be
            // created from the loaded bundle. If either condition fails, animEnd stays null.
            if(this.bootParam.quest && 
                this.loadingSpine.Create(new SpineUtility.SpineAssetDirect("event/battle_start1"), loader)){
                this.loadingSpine.sortingOrder = 1;
                animEnd = this.loadingSpine.SetAnimation("rareenemy");
                if (animEnd != null) {
                    // The completion handler restores music and removes the loading panel.
                    animEnd.Complete += OnCompleteTapSpineEffect;

                    // バトルBGMが取れてたら演出用BGMに切り替える
                    if (this.loadingBgm != null)
                    {
                        MonoSingleton<SoundManager>.instance.RegistBGM("shareevent", this.loadingBgm, false);
                        MonoSingleton<SoundManager>.instance.PlayBGM("shareevent", true, 2.0f);
                    }
                }
            }

            // 出現演出がなければ、出現BGMを戻す
            if (animEnd == null)
            {
                var root = GetComponentInParent<SceneRoot>();
                if (root != null)
                {
                    MonoSingleton<SoundManager>.instance.PlayBGM(root.bgmId, true, 1.0f);
                }
                this.loadingPanel.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the share button and remaining-count panel only to the discoverer of a guild
        /// enemy: guild_flg must be set and the logged-in uid must equal d_uid. For example, with
        /// remain 0 and s_flag false the button stays visible but disabled, showing the normal
        /// share label.
        /// </summary>
        private void UpdateButtons()
        {
            if (this.bootParam.info.guild_flg && MonoSingleton<DataManager>.instance.playerData != null && MonoSingleton<DataManager>.instance.playerData.uid == this.bootParam.info.d_uid)
            {
                this.shareButton.gameObject.SetActive(true);
                this.remainPanel.SetActive(true);

                this.remainLabel.text = this.bootParam.info.shareInfo.remain.ToString();
                this.remainTable.Reposition();
                // Once this enemy has been shared, the button is locked with the finished label,
                // whatever the remaining count.
                if (this.bootParam.info.s_flag)
                {
                    this.shareButton.isEnabled = false;
                    this.shareButtonLabel.text = Localization.Get("ESHARE_GUILD_SHARE_FINISH");
                }
                else
                {
                    this.shareButton.isEnabled = this.bootParam.info.shareInfo.remain > 0;
                    this.shareButtonLabel.text = Localization.Get("ESHARE_GUILD_SHARE");
                }
            }
            else
            {
                this.shareButton.gameObject.SetActive(false);
                this.remainPanel.SetActive(false);
            }
            // Repositions after visibility changes so the grid closes the gap left by a hidden
            // share button.
            this.buttonGrid.Reposition();
        }

        /// <summary>
        /// Spine completion callback for the appearance animation. Music is only touched if
        /// OnLoadAsset switched to the event clip, which happens only when loadingBgm was set.
        /// </summary>
        private void OnCompleteTapSpineEffect(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            // 演出用BGMを切って、リソースも破棄する
            if (this.loadingBgm != null)
            {
                MonoSingleton<SoundManager>.instance.StopBGM(true, 1.0f);
                MonoSingleton<SoundManager>.instance.UnRegistBGM("shareevent");
                // 出現BGMを戻す
                var root = GetComponentInParent<SceneRoot>();
                if (root != null)
                {
                    MonoSingleton<SoundManager>.instance.PlayBGM(root.bgmId, true, 1.0f);
                }
            }
            this.loadingPanel.SetActive(false);
        }

        #region ボタンアクション
        /// <summary>
        /// 戻るボタン
        /// </summary>
        public void OnPressReturn()
        {
            this.topPanel.SetActive(true);
            this.selectPanel.SetActive(false);
            this.returnButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// バトルのボタン
        /// </summary>
        public void OnPressBattle()
        {
            this.topPanel.SetActive(false);
            this.selectPanel.SetActive(true);
            this.returnButton.gameObject.SetActive(true);
            // The selector is fed the preloaded assets on the first press only; later presses just
            // toggle the panels.
            if (!this.initSelector) { this.partySelector.OnLoadAssets(loader, this.psData); this.initSelector = true; }
        }

        /// <summary>
        /// 共有するボタン
        /// </summary>
        public void OnPressShare()
        {
            // Sends the enemy id as seid and its reward index as index. The reply goes to
            // OnReceiveShareProtocol.
            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "share/share/";
            service.onRecieveResponse += this.OnReceiveShareProtocol;
            service.request.param.Add("seid", this.bootParam.info.eid.ToString());
            service.request.param.Add("index", this.bootParam.info.index.ToString());
            service.isLoading = false;

            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
            ProtocolManager.Request(service);
        }

        /// <summary>
        /// Only a status of exactly "0" counts as success. A missing status falls into the error
        /// branch.
        /// </summary>
        private void OnReceiveShareProtocol(ProtocolService.ProtocolServiceBase service)
        {
            MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

            object id;
            if(service.responseObject.param.TryGetValue("status", out id) && id.ToString() == "0"){
                // 残り共有回数の再設定
                if(service.responseObject.param.TryGetValue("remain", out id)){
                    // A remain value from the server takes precedence. Otherwise the local count
                    // is decremented but never below 0; for example, remain 2 without a remain key
                    // becomes 1.
                    this.bootParam.info.shareInfo.remain = int.Parse(id.ToString());
                }
                else if(this.bootParam.info.shareInfo.remain > 0){
                    this.bootParam.info.shareInfo.remain--;
                }
                // UpdateButtons refreshes the count label but may re-enable the button from
                // remain, so the following lines force the finished state afterwards.
                this.UpdateButtons();

                // ボタンを押せないように
                this.shareButton.isEnabled = false;
                this.shareButtonLabel.text = Localization.Get("ESHARE_GUILD_SHARE_FINISH");
            }else{
                // Re-enables the button so the player can retry after the error message.
                this.shareButton.isEnabled = true;
                this.messageLabel.text = Localization.Get("ESHARE_GUILD_SHARE_ERROR");
                this.messagePopup.Show(null);
            }
        }

        /// <summary>
        /// バトル開始のボタン
        /// </summary>
        public void OnPressBattleStart()
        {
            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "share/battle/";
            service.onRecieveResponse += this.OnReceiveBattleProtocol;
            // The pid comes from whichever party the selector currently shows.
            service.request.param.Add("pid", this.partySelector.GetCurrentPartyData().pid.ToString());
            service.request.param.Add("seid", this.bootParam.info.eid.ToString());
            service.request.param.Add("index", this.bootParam.info.index.ToString());
            service.isLoading = false;

            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
            ProtocolManager.Request(service);
        }

        /// <summary>
        /// Unlike the share handler, a missing status here defaults to 0 and counts as success. A
        /// non-zero status shows the escape message, and closing that popup leaves for the guild
        /// content.
        /// </summary>
        private void OnReceiveBattleProtocol(ProtocolService.ProtocolServiceBase service)
        {
            MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

            object id;
            int status = 0;

            if (service.responseObject.param.TryGetValue("status", out id)) status = int.Parse(id.ToString());
			if (status != 0){
				this.messageLabel.text = Localization.Format("ESHARE_ESCAPE_FORMAT", this.bootParam.info.name);
				this.messagePopup.Show(this.OnPopupClosed);
				return;
			}

            // Bonus data and battle direction are each optional. Leftover values from an earlier
            // response are cleared to null when their key is absent.
            if (service.responseObject.param.TryGetValue("evbonus", out id)) this.bonusData = new ShareEventResult.Data(id as IDictionary<string, object>);
            else this.bonusData = null;

            if (service.responseObject.param.TryGetValue("battle", out id)) this.directionData = new BattleData.BattleDirection(id as IDictionary<string, object>);
            else this.directionData = null;
           
            // With no battle data nothing further happens. The loading overlay is already hidden,
            // so the screen stays as it is.
            if(this.directionData != null) this.battlePlay.Play(this.directionData, this.OnBattleFinished);
        }

        private void OnPopupClosed(object obj)
        {
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShareEvent, ShareEventPanel.CONTENT.GUILD);
        }

        /// <summary>
        /// Reuses the shared loader for the result popup, clearing the entry assets first. Without
        /// bonus data the scene exits with the "event" key.
        /// </summary>
        private void OnBattleFinished(){
            if (this.bonusData != null){
                this.mainPanel.gameObject.SetActive(false);
                loader.Clear();
                this.resultPopup.AddAssets(loader, this.bonusData);
                EventDelegate.Set(loader.onLoad, OnLoadItemAsset);
                MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
                loader.Load();
            }else{
                this.ExitBattle("event");
            }
        }
        /// <summary>
        /// ExitBattle is passed as the popup's close callback, so the key the popup returns decides
        /// the destination scene.
        /// </summary>
        public void OnLoadItemAsset(){
            MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
            resultPopup.OnLoadAssets(this.loader, this.bonusData);
            resultPopup.Show(this.ExitBattle, this.bonusData, this.bootParam.quest);
        }

        /// <summary>
        /// "quest" goes back to the quest flow; any other key returns to the guild content of the
        /// ShareEvent scene.
        /// </summary>
        private void ExitBattle(string key)
        {
            if(key == "quest"){
                if(this.bootParam.info.qType == QuestData.QUESTTYPE.NORMAL){
                    MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestArea, new QuestData.QuestAreaBootParam(this.bootParam.info.chapterId, this.bootParam.info.areaId));
                }else{
                    EventQuestBootParam param = new EventQuestBootParam();
                    param.isSpecialQuest = false;
                    // doneStatus 0 keeps the default selection, 1 preselects chapter and area, and
                    // 2 also preselects the quest.
                    if(0 < this.bootParam.info.doneStatus){
                        param.qcidSelected = this.bootParam.info.chapterId;
                        param.qaidSelected = this.bootParam.info.areaId;
                        if(this.bootParam.info.doneStatus == 2) param.qidSelected = this.bootParam.info.questId;
                    }
                    MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventQuestSelect, param);
                }
            }else{
                MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShareEvent, ShareEventPanel.CONTENT.GUILD);
            }
        }
        #endregion

        #region パーティ編成
        /// <summary>
        /// パーティ情報が変更されたら
        /// </summary>
        public void OnChangePartyCallback(int index, Commons.PartySelector.Data.Party party)
        {
            // Shows the party's own name when it has one; otherwise the text is formatted from its
            // pid.
            if (!string.IsNullOrEmpty(party.name))
            {
                this.partyNo.text = party.name;
            }
            else
            {
                this.partyNo.text = Localization.Format("BTL_PARTY_NO_FORMAT", party.pid);
            }
        }

        /// <summary>
        /// 編成変更のボタン
        /// </summary>
        public void OnPressChange()
        {
            this.partySelector.OnTapSwitch();
        }

        /// <summary>
        /// 特性ボタンのタップで呼ばれる
        /// </summary>
        private void OnTapCharSkills(bool isDown, Commons.PartySelector.Data.Char data)
        {
            // Shows the skill panel while the press is held and hides it on release.
            if (isDown)
            {
                this.skillPanel.Show(data.abilis, data.skills);
            }
            else
            {
                this.skillPanel.Hide();
            }
        }

        /// <summary>
        /// スキル説明ポップアップを閉じたときに呼ばれる
        /// </summary>
        private void OnCloseSkillPanel()
        {
            this.partySelector.ResetSkillsSelected();
        }

        /// <summary>
        /// アクセサリーをタップ
        /// </summary>
        private void OnTapAccessory(int mid, string eid, int pid, int pos)
        {
            // An empty eid or "0" is ignored, so tapping an empty accessory slot opens nothing.
            if (!string.IsNullOrEmpty(eid) && eid != "0")
            {
                AcceDetail.BootParam param = new AcceDetail.BootParam();
                param.eid = eid;
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
            }
        }

        /// <summary>
        /// キャラをタップ
        /// </summary>
        private void OnTapCharacter(int mid, string cid)
        {
            // An empty or "0" cid is ignored in the same way.
            if (!string.IsNullOrEmpty(cid) && cid != "0")
            {
                CharacterDetailData.BootParam param = new CharacterDetailData.BootParam();
                param.mid = mid;
                param.cid = cid;
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
            }
        }

        /// <summary>
        /// スキルLvUPポップアップでのスキルLv変化でデータを書き換え
        /// </summary>
        public void OnChangeCharacterAbility(object obj)
        {
            // Other object types are ignored, and the selector is left unchanged.
            CharacterDetailData.Detail data = obj as CharacterDetailData.Detail;
            if (data != null)
            {
                this.partySelector.ChangeCharacterAbility(data);
            }
        }
        #endregion
    }
}
