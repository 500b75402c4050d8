/*
 * Drives the Link field top screen: the field background, a status panel, and the entry,
 * member-setting, result, prize and ranking buttons. AddAsset stores the loader and TopData,
 * queues the background bundle and fills the status panel through Reload. OnLoadAsset must run
 * after the loader holds that bundle, because it reads the texture under the same assetName. Show
 * and Hide toggle the scene header and footer only after the first Show, which sets isInited.
 * UpdateNextBattleTimeLabel is polled to refresh the countdown and report when the stored next
 * battle time has passed, while the tap handlers open scenes or popups with the shared loader.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Commons;

namespace LinkField
{
    /// <summary>
    /// Linkフィールド芯の遷移クラス
    /// </summary>
	public class LinkFieldFirstView : MonoBehaviour
	{
        /// <summary>
        /// Result popup opened by OnTapResultButton; the first tap initialises it with the shared
        /// loader, and later taps only show it.
        /// </summary>
        [SerializeField]
        private LinkFieldResultPopup resultView = null;
        [SerializeField]
        private LinkFieldMemberSettingPopup memberSettingview = null;
        [SerializeField]
        private UITexture bgTexture = null;

        /// <summary>
        /// Groups the status panel widgets so they can be wired in the Inspector as one block; Init
        /// chooses one of several layouts from a TopData.
        /// </summary>
        [Serializable]
        private class LinkFieldStatusShowUI
        {
            [SerializeField]
            private GameObject baseObject = null;
            [SerializeField]
            private GameObject nextTimeObject = null;
            [SerializeField]
            private UITable table = null;
            [SerializeField]
            private UILabel descLabel = null;
            [SerializeField]
            private UILabel remainingTimeLabel = null;
            [SerializeField]
            private GameObject afterDescLabel = null;
            [SerializeField]
            private GameObject otherDescObject = null;
            [SerializeField]
            private UILabel otherDescLabel = null;
            [SerializeField]
            private GameObject prizeButton = null;
            [SerializeField]
            private GameObject rankingButton = null;
            [SerializeField]
            private LongTap entryButton = null;
            [SerializeField]
            private UILabel entryButtonLabel = null;
            [SerializeField]
            private LongTap memberSettingButton = null;
            [SerializeField]
            private UILabel memberSettingButtonLabel = null;
            /// <summary>
            /// Holds the last countdown text written, so repeated polls with an unchanged string
            /// skip touching the label; it starts empty, so the first non-empty text is always
            /// written.
            /// </summary>
            private string lastText = string.Empty;

            /// <summary>
            /// Conditions are checked in priority order: FINISHED, DISABLE, no guild (guildId 0),
            /// not entered, and only then the status code itself. An earlier match wins, so a
            /// finished event shows the finished message even when the player has no guild.
            /// </summary>
            internal void Init(TopData data)
            {
                if (data.statusCode == TopData.STATUS_CODE.FINISHED)
                {
                    nextTimeObject.SetActive(false);
                    otherDescObject.SetActive(true);
                    baseObject.SetActive(true);
                    otherDescLabel.text = Localization.Get("LF_MSG_FINISHED");
                    entryButton.isEnabled = false;
                    memberSettingButton.isEnabled = false;
                }
                else if (data.statusCode == TopData.STATUS_CODE.DISABLE)
                {
                    nextTimeObject.SetActive(false);
                    otherDescObject.SetActive(true);
                    baseObject.SetActive(true);
                    otherDescLabel.text = Localization.Get("LF_MSG_DISABLE");
                    entryButton.isEnabled = false;
                    memberSettingButton.isEnabled = false;
                }
                else if (data.guildId == 0)
                {
                    nextTimeObject.SetActive(false);
                    otherDescObject.SetActive(true);
                    baseObject.SetActive(true);
                    // Without a guild, debug mode still enables the entry button, while the member
                    // setting stays disabled.
                    if (data.isDebugMode)
                    {
                        otherDescLabel.text = Localization.Get("LF_MSG_DEBUGMODE");
                        entryButton.isEnabled = true;
                        memberSettingButton.isEnabled = false;
                    }
                    else
                    {
                        otherDescLabel.text = Localization.Get("LF_MSG_GUILD_NONE");
                        entryButton.isEnabled = false;
                        memberSettingButton.isEnabled = false;
                    }
                }
                else if (!data.isEntried)
                {
                    nextTimeObject.SetActive(false);
                    otherDescObject.SetActive(true);
                    baseObject.SetActive(true);
                    otherDescLabel.text = Localization.Get("LF_MSG_ENTRY_MASTER_ONLY");
                    // Before entry, only a guild master can press the entry button; other members
                    // see it disabled.
                    entryButton.isEnabled = data.isGuildMaster;
                    memberSettingButton.isEnabled = false;
                }
                else
                {
                    switch (data.statusCode)
                    {
                        case TopData.STATUS_CODE.ENTRY_ONLY:
                            nextTimeObject.SetActive(false);
                            otherDescObject.SetActive(true);
                            baseObject.SetActive(true);
                            otherDescLabel.text = Localization.Get("LF_MSG_ENTRIED");
                            entryButton.isEnabled = false;
                            memberSettingButton.isEnabled = true;
                            break;

                        case TopData.STATUS_CODE.BREAK_TIME:
                            nextTimeObject.SetActive(true);
                            otherDescObject.SetActive(false);
                            baseObject.SetActive(true);
                            // With no absolute time string, the relative countdown is shown
                            // together with the trailing text, and the wording switches to the
                            // matching message while the cron is still running. Otherwise the
                            // absolute start time is shown and the trailing text is hidden.
                            if (string.IsNullOrEmpty(data.absoluteNextBattleTime))
                            {
                                descLabel.text = Localization.Get(!data.isWaitingToFinishCron ? "LF_BREAK_TIME_NEXT" : "LF_BREAK_TIME_MATCHING");
                                remainingTimeLabel.text = data.relativeNextBattleTime;
                                afterDescLabel.SetActive(true);
                            }
                            else
                            {
                                descLabel.text = Localization.Get("LF_BATTLE_START_TIME");
                                remainingTimeLabel.text = data.absoluteNextBattleTime;
                                afterDescLabel.SetActive(false);
                            }
                            // The table is laid out again because the label texts and the
                            // visibility of afterDescLabel just changed.
                            table.Reposition();
                            entryButton.isEnabled = false;
                            memberSettingButton.isEnabled = true;
                            break;

                        case TopData.STATUS_CODE.IN_SESSION:
                        // IN_SESSION and any status code not handled above hide the whole panel
                        // and enable both buttons.
                        default:
                            baseObject.SetActive(false);
                            entryButton.isEnabled = true;
                            memberSettingButton.isEnabled = true;
                            break;
                    }
                }

                // Runs after every branch so each label is dimmed to half alpha exactly when its
                // button ended up disabled.
                entryButtonLabel.alpha = !entryButton.isEnabled ? 0.5f : 1f;
                memberSettingButtonLabel.alpha = !memberSettingButton.isEnabled ? 0.5f : 1f;
                // The prize button needs a URL and the ranking button a positive eventId, the same
                // conditions that OnTapPrizeButton and OnTapRankingButton check before acting.
                prizeButton.SetActive(!string.IsNullOrEmpty(data.prizeAnnonceUrl));
                rankingButton.SetActive(data.eventId > 0);
            }

            internal void UpdateNextBattleTimeLabel(string text)
            {
                if (lastText == text)
                {
                    return;
                }

                remainingTimeLabel.text = lastText = text;
            }
        }

        [SerializeField]
        private LinkFieldStatusShowUI statusShowUI = null;
        /// <summary>
        /// Both stay null until AddAsset. The prize and ranking handlers read data without a null
        /// check.
        /// </summary>
        private AssetBundleLoader loader = null;
        private TopData data = null;
        /// <summary>
        /// False until the first Show, so the first Show and any earlier Hide leave the header and
        /// footer alone.
        /// </summary>
        private bool isInited = false;

        /// <summary>
        /// Builds the bundle path from data. For example, collaboId 3 with bgid 7 gives
        /// "collabo/3/linkfield/bg/7", and collaboId 0 with bgid 7 gives "linkfield/bg/7". With no
        /// data it falls back to the common background.
        /// </summary>
        private string assetName
        {
            get
            {
                if (data != null)
                {
                    if (data.collaboId > 0)
                    {
                        return string.Format("collabo/{0}/linkfield/bg/{1}", (object)data.collaboId, (object)data.bgid);
                    }

                    return string.Format("linkfield/bg/{0}", (object)data.bgid);
                }

                return "common_bg/common_bg_19";
            }
        }

        /// <summary>
        /// The first call only activates the view and marks it initialised; every later call also
        /// shows the header and footer.
        /// </summary>
        internal void Show()
        {
            if (this.isInited)
            {
                MonoSingleton<SceneManager>.instance.ShowHeader(true);
                MonoSingleton<SceneManager>.instance.ShowFooter(true);
            }

            this.gameObject.SetActive(true);
            this.isInited = true;
        }

        internal void Hide()
        {
            if (this.isInited)
            {
                MonoSingleton<SceneManager>.instance.HideHeader(true);
                MonoSingleton<SceneManager>.instance.HideFooter(true);
            }

            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// data is assigned before loader.Add because assetName reads it; a null data queues the
        /// common background instead.
        /// </summary>
        internal void AddAsset(AssetBundleLoader loader, TopData data)
        {
            this.loader = loader;
            this.data = data;
            this.loader.Add(this.assetName);
            this.Reload(data);
        }

        internal void OnLoadAsset()
        {
            // The file name inside the bundle follows the same choice as assetName: "top.png" for
            // a field background and "bg.png" for the common one.
            this.bgTexture.mainTexture = this.loader.LoadObject(this.assetName, this.data == null ? "bg.png" : "top.png") as Texture2D;
        }

        /// <summary>
        /// Only the status panel is redrawn; this.data is not replaced, so the countdown, assetName
        /// and tap handlers keep using the TopData given to AddAsset.
        /// </summary>
        internal void Reload(TopData data)
        {
            this.statusShowUI.Init(data);
        }

        /// <summary>
        /// Returns false without touching the label when there is no data yet or Show has never
        /// run.
        /// </summary>
        internal bool UpdateNextBattleTimeLabel()
        {
            if (this.data == null || !this.isInited)
            {
                return false;
            }
            this.statusShowUI.UpdateNextBattleTimeLabel(this.data.relativeNextBattleTime);
            // 次のバトル開始時間を過ぎていればtrueを返す
            return this.data.nextBattleTimeOnDevice <= DateTime.UtcNow;
        }

        //Animation経由
        public void OnTapRuleButton()
        {
            // Opens the tips scene on the Link field content.
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.Tips, new Tips.BootParam(Tips.CONTENT.LINKFIELD, null, false));
        }

        //Animation経由
        public void OnTapResultButton()
        {
            // The popup is initialised on the first tap, with the loader from AddAsset, and is
            // only shown on later taps.
            if (this.resultView.isInited)
            {
                this.resultView.Show();
            }
            else
            {
                this.resultView.Init(this.loader);
            }
        }

        //Animation経由
        public void OnTapPrizeButton()
        {
            // Same guard as the prize button's visibility in the status panel.
            if (string.IsNullOrEmpty(this.data.prizeAnnonceUrl))
            {
                return;
            }

            SceneManager instance = MonoSingleton<SceneManager>.instance;
            AnnounceWebView.BootParam param = new AnnounceWebView.BootParam();
            param.url = this.data.prizeAnnonceUrl;
            instance.AddScene(SceneId.AnnounceWebView, param);
        }

        //Animation経由
        public void OnTapRankingButton()
        {
            // Event ids below 1 are ignored, matching the ranking button being hidden for them.
            if (this.data.eventId < 1)
            {
                return;
            }

            SceneManager instance = MonoSingleton<SceneManager>.instance;
            // Opens the guild event ranking for this event id, passed as a string and with no day
            // data.
            Ranking.CommonRanking.Param param = new Ranking.CommonRanking.Param(Ranking.AddSceneParam.EVENT_GUILD, 4, this.data.eventId.ToString(), (List<Ranking.DayInfoData>)null);
            instance.AddScene(SceneId.RankingCommon, param);
        }

        //Animation経由
        public void OnTapMemberSettingButton()
        {
            // Same first-tap initialise, later-tap show pattern as the result popup.
            if (this.memberSettingview.isInited)
            {
                this.memberSettingview.Show();
            }
            else
            {
                this.memberSettingview.Init(this.loader);
            }
        }

        public void OnBackKey()
        {
            // The back key always leaves for MyPage.
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage, null);
        }
	}
}
