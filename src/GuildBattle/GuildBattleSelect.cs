/*
 * Runs the party selection screen before a guild battle or a chain attack. Awake wires the party
 * selector and skill panel callbacks once. Show stores the mode, the two guild icons and the
 * callback, then requests the party list. OnReceiveParty converts the non-empty parties for the
 * selector and registers icon and effect bundles. OnLoadAsset then draws both guild icons, the
 * versus effect and the selector. While the selected party has a matching PartyInfo, Update keeps
 * the start button and the cooldown slider in step with its remaining time. OnPressButton closes
 * the screen with "battle", "chain" or the pressed button's name.
 */
using System;
using UnityEngine;
using Commons;

namespace GuildBattle
{
    /// <summary>
    /// パーティ選択画面
    /// </summary>
    public class GuildBattleSelect : MonoBehaviour
    {
        /// <summary>コールバック</summary>
        public delegate void Callback(object param);

        /// <summary>
        /// The mode sets the start button's text and the string sent on confirm.
        /// </summary>
        public enum MODE
        {
            BATTLE,

            CHAIN,
        }

        /// <summary>終了コールバック</summary>
        private Callback onClose;
        
        /// <summary>アセットローダー</summary>
        [SerializeField] AssetBundleLoader loader = null;
        
        /// <summary>パーティ選択UI</summary>
        [SerializeField] Commons.PartySelector partySelector = null;

        /// <summary>技表示</summary>
        [SerializeField] PartyEditSkillPanel skillPanel = null;

        /// <summary>サークルエフェクト</summary>
        [SerializeField] SpineUtility spineEffect = null;

        /// <summary>左ギルド</summary>
        [SerializeField] GuildIcon leftGuild = null;

        /// <summary>右ギルド</summary>
        [SerializeField] GuildIcon rightGuild = null;

        /// <summary>バトル開始ボタン</summary>
        [SerializeField] Commons.LongTap battleButton;

        /// <summary>ボタンラベル</summary>
        [SerializeField] UILabel buttonLabel = null;

        /// <summary>クールタイム</summary>
        [SerializeField] UISlider slider = null;

        /// <summary>選択完了時のパーティID保存用</summary>
        [HideInInspector]
        public int selectPid;
        
        /// <summary>表示用パーティデータ</summary>
        private Commons.PartySelector.Data psData;

        /// <summary>表示用パーティデータ</summary>
        private Commons.PartySelector.Data.Party psPartyData;

        /// <summary> 表示用キャラアイコンアセット </summary>
        private CharacterIconAsset iconAsset;

        /// <summary>
        /// The parsed party list is reused between opens, and Init is called on it with each
        /// response.
        /// </summary>
        private PartyData.Parties dataparties = new PartyData.Parties();
        GuildBattle parent = null;

        /// <summary>
        /// The party currently shown by the selector; it is null until OnChangePartyCallback runs.
        /// </summary>
        Commons.PartySelector.Data.Party currentParty = null;

        /// <summary>
        /// The server-side state of the current party, matched by pid; while it is null, Update
        /// does nothing.
        /// </summary>
        PartyInfo currentPartyInfo = null;

        private GuildIcon leftIcon;

        private GuildIcon rightIcon;

        MODE selectMode = MODE.BATTLE;

        /// <summary>
        /// The last fifth-of-a-second tick that Update processed.
        /// </summary>
        private long lastUpdateCTime;

        private void Awake()
        {
            skillPanel.onClose = this.OnCloseSkillPanel;

            partySelector.activeOnly = true;

            partySelector.onChange = OnChangePartyCallback;
            partySelector.onTapCharSkills = OnTapCharSkills;
            partySelector.onTapAccessary = OnTapAccessory;
            partySelector.onTapCharacter = OnTapCharacter;
        }

        /// <summary>
        /// 表示
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="callback"></param>
        /// <param name="parent"></param>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public void Show(MODE mode, Callback callback, GuildBattle parent, GuildIcon left, GuildIcon right)
        {
            this.onClose = callback;
            this.parent = parent;
            this.leftIcon = left;
            this.rightIcon = right;
            this.selectMode = mode;
            // Cleared so that Update ignores any party from a previous open until the selector
            // reports one.
            this.currentParty = null;
            this.currentPartyInfo = null;
            // The cooldown slider starts hidden, and Update shows it only while time remains.
            this.slider.gameObject.SetActive(false);
          
            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "guildbattle/party/";
            service.onRecieveResponse += this.OnReceiveParty;
            service.isLoading = false;
            ProtocolManager.Request(service);

            // Unlike the other panels, this one sends the request before showing the loading
            // indicator.
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        }

        public void OnReceiveParty(ProtocolService.ProtocolServiceBase service)
        {
            if (this.iconAsset == null)
            {
                this.iconAsset = new CharacterIconAsset(this.loader);
            }

            this.loader.Clear();
            this.dataparties.Init(this.loader, service.responseObject.param, 5);

            this.psData = new Commons.PartySelector.Data();

            // Empty parties are left out of the selector data, so its indices count only filled
            // parties.
            foreach (PartyData.Party p in this.dataparties.parties)
            {
                if (!p.is_empty)
                {
                    Commons.PartySelector.Data.Party part = new PartySelector.Data.Party();

                    PartyEdit.SetPartySelectorPartyData(part, p);

                    this.psData.parties.Add(part);

                    foreach (PartyData.Char c in p.chars)
                    {
                        // Master id 0 is an empty slot and needs no icon.
                        if (c.mid != 0)
                        {
                            this.iconAsset.AddLoadMasterId(c.mid);
                        }
                    }
                }
            }
            this.partySelector.AddAssets(this.loader, psData);

            // 前線演出
            this.loader.Add("guild/battle/vs");
            // The versus effect bundle loads together with the party assets in one pass.
            this.loader.Load(true);
        }

        public void OnLoadAsset()
        {
            MonoSingleton<SceneManager>.instance.HideLoading();

            this.gameObject.SetActive(true);

            this.buttonLabel.text = Localization.Get(this.selectMode == MODE.BATTLE ? "GLD_BATTLE_START" : "GLD_DO_CHAIN");

            // Each side is rebuilt from the icon passed to Show, copying its name, rank and
            // animation index.
            this.leftGuild.Init(this.loader, leftIcon.asset, leftIcon.animPrefix);
            this.rightGuild.Init(this.loader, rightIcon.asset, rightIcon.animPrefix);

            this.leftGuild.name = leftIcon.name;
            this.leftGuild.rank = leftIcon.rank;
            this.leftGuild.SetAnimation(leftIcon.animIndex);

            this.rightGuild.name = rightIcon.name;
            this.rightGuild.rank = rightIcon.rank;
            this.rightGuild.SetAnimation(rightIcon.animIndex);

            this.spineEffect.Create(
                SpineUtility.Load(new SpineUtility.SpineAssetDirect("guild/battle/vs", "skeleton"), this.loader),
                "random",
                null,
                -1);

            this.partySelector.OnLoadAssets(loader, this.psData);
            
        }

        public void OnPressButton(GameObject go)
        {
            this.gameObject.SetActive(false);

            if (go.name == "battle")
            {
                // The pid is stored before the callback runs, so the receiver can read selectPid.
                this.selectPid = this.partySelector.GetCurrentPartyData().pid;
                if (this.onClose != null)
                {
                    this.onClose(this.selectMode == MODE.BATTLE ? "battle" : "chain");
                }
            }
            else
            {
                // Any other button clears selectPid and forwards its GameObject name as the
                // result.
                this.selectPid = 0;
                if (this.onClose != null)
                {
                    this.onClose(go.name);
                }
            }
        }

        public void OnChangePartyCallback(int index, Commons.PartySelector.Data.Party party)
        {
            this.currentParty = party;
            this.currentPartyInfo = null;

            // A linear search by pid. With no match, currentPartyInfo stays null and Update leaves
            // the button and slider as they are.
            foreach(PartyInfo info in this.parent.guildStatus.party)
            {
                if (info.pid == this.currentParty.pid)
                {
                    this.currentPartyInfo = info;
                    break;
                }
            }
            // Called directly so the button state can update at once. The tick check in Update may
            // still skip it when the previous update ran in the same fifth of a second.
            Update();
        }

        private void Update()
        {
            if (this.currentPartyInfo == null)
            {
                return;
            }

            // Time.time times five, truncated, gives a tick that changes five times a second:
            // 12.47 s gives 62. The body below runs at most once per tick.
            int sec = (int)(Time.time * 5);
            if (this.lastUpdateCTime == sec)
            {
                return;
            }

            this.lastUpdateCTime = sec;
            float remainSec = this.currentPartyInfo.GetRemain();
            // While time remains, the start button is disabled and the slider shows the party's
            // cooltime value. At zero or below, the button is enabled and the slider hidden.
            if (remainSec > 0)
            {
                this.battleButton.isEnabled = false;

                if (!this.slider.gameObject.activeSelf) // 有効フラグが切れている場合
                {
                    this.slider.gameObject.SetActive(true);
                }
                this.slider.value = this.currentPartyInfo.cooltime;
            }
            else
            {
                this.battleButton.isEnabled = true;

                if (this.slider.gameObject.activeSelf) // 有効フラグが立っている場合
                {
                    this.slider.gameObject.SetActive(false);
                }
            }
        }

        public void OnPressChange()
        {
            this.partySelector.OnTapSwitch();
        }

        /// <summary>
        /// スキル欄をタップ(押下／解除)
        /// </summary>
        /// <param name="isDown"></param>
        /// <param name="data"></param>
        private void OnTapCharSkills(bool isDown, PartySelector.Data.Char data)
        {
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
        /// スキルパネルが閉じられた時
        /// </summary>
        private void OnCloseSkillPanel()
        {
            this.partySelector.ResetSkillsSelected();
        }

        private void OnTapAccessory(int mid, string eid, int pid, int pos)
        {
            // Only a non-empty id other than "0" opens the accessory detail scene; other taps do
            // nothing.
            if (string.IsNullOrEmpty(eid) == false && eid != "0")
            {
                AcceDetail.BootParam param = new AcceDetail.BootParam();
                param.eid = eid;
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
            }
        }

        /// <summary>
        /// キャラをタップ
        /// </summary>
        /// <param name="mid"></param>
        /// <param name="cid"></param>
        private void OnTapCharacter(int mid, string cid)
        {
            // The same rule applies to characters: an empty or "0" cid is ignored.
            if (string.IsNullOrEmpty(cid) == false && cid != "0")
            {
                // CharacterDetailに遷移
                CharacterDetailData.BootParam param = new CharacterDetailData.BootParam();
                param.mid = mid;
                param.cid = cid;
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
            }
        }

        /// <summary>
        /// キャラ育成結果での能力変化後のパーティアイコンを更新する
        /// </summary>
        public void OnChangeCharacterAbility(object obj)
        {
            // Objects of any other type are ignored.
            CharacterDetailData.Detail detail = obj as CharacterDetailData.Detail;
            if (detail != null)
            {
                this.partySelector.ChangeCharacterAbility(detail);
            }
        }
    }
}
