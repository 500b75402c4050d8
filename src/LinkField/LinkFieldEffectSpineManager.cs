/*
 * Plays the Spine cut-in animations of a grid-based field screen: game start, game result, stun,
 * empty, heal and jammer cells, field change and spark strikes. AddAsset registers the bundles and
 * keeps the loader and data. OnLoadAsset builds the fixed skeletons and the sound table once
 * loading is done. Reload turns each new data snapshot into a queue of effect actions, and
 * PlayNextSpineAnimation pops and runs them one at a time. Each queued effect calls
 * PlayNextSpineAnimation again from its Spine Complete handler, or at once when no track comes
 * back, so effects play in queue order while spineMask stays up. Update polls the stun state every
 * frame after initialisation to keep the countdown current and to play the stun exit.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using UnityEngine;
using Spine;
using AnimationState = Spine.AnimationState;
using Event = Spine.Event;
using Random = UnityEngine.Random;
using System.IO;

using LinkField;

namespace LinkField
{
    public class LinkFieldEffectSpineManager : MonoBehaviour
    {
        /// <summary>
        /// Invoked when the effect queue drains, when the field-change burst begins and right after
        /// the game-end effect starts, so the owner can redraw the main view under the animations.
        /// </summary>
        internal Action onReloadMainView;
        internal Action onInitMainView;
        /// <summary>
        /// Receives each cell effect as its animation lands: a spark's centre and range cells, or
        /// the last opened cell for the stun, empty, heal and jammer effects.
        /// </summary>
        internal Action<Spark.Effect> onFinishSparkFall;
        //
        #region field
        [SerializeField] private SpineUtility spineCommonEffect;
        /// <summary>
        /// Skeleton for the trap notice, built once in OnLoadAsset from the trapinfo bundle. It is
        /// shown only during field change when status.trapping is above zero.
        /// </summary>
        [SerializeField] private SpineUtility insertStunTrapEffect;
        /// <summary>
        /// Skeleton for the second field-change stage, built once in OnLoadAsset from the
        /// fieldchange2 bundle.
        /// </summary>
        [SerializeField] private SpineUtility spineParinEffect;
        [SerializeField] private UILabel fieldChangerNameLabel;
        [SerializeField] private UILabel fieldChangePointLabel;
        /// <summary>
        /// Shown while the field-change result waits for a tap; the tap is handled by
        /// OnTapFieldChangeEffectButton.
        /// </summary>
        [SerializeField] private GameObject fieldChangeButton;
        [SerializeField] private UILabel sparkUserNameLabel;
        [SerializeField] private UILabel stunCountDownLabel;
        [SerializeField] private UILabel myGuildNameLabel;
        [SerializeField] private UILabel vsGuildNameLabel;
        [SerializeField] private GameObject okButton;
        /// <summary>
        /// Raised by Reload and lowered when the queue drains or the result screen closes, so it
        /// covers the screen for the whole effect chain.
        /// </summary>
        [SerializeField] private GameObject spineMask;
        /// <summary>
        /// Mirrors status.isUnfinishedStun on every frame through UpdateStunStatus.
        /// </summary>
        [SerializeField] private GameObject stunMask;
        /// <summary>
        /// Taken from the two field-change labels in Awake. They are played forward on the
        /// guild-point in-event and reversed on its out-event.
        /// </summary>
        private TweenPosition userPosTween;
        private TweenPosition pointPosTween;
        /// <summary>
        /// Clips keyed by the number strings in the three arrays below and filled in OnLoadAsset. A
        /// value is null when its bundle yields no AudioClip.
        /// </summary>
        private Dictionary<string,AudioClip> seList = new Dictionary<string,AudioClip>();
        /// <summary>
        /// Bundle name built from the guild's mid; for example, mid 12 gives "cutin_char/12". It
        /// reads data, so it is only valid after AddAsset.
        /// </summary>
        private string myGuildAssetName { get { return string.Format("cutin_char/{0}", data.myGuild.mid.ToString()); } }
        private string vsGuildAssetName { get { return string.Format("cutin_char/{0}", data.vsGuild.mid.ToString()); } }
        /// <summary>
        /// Sprites and attachments made from the guild cut-in textures for the start effect. The
        /// textures are destroyed in OnFinishGameStartEffect.
        /// </summary>
        private Sprite playerSprite, enemySprite;
        private RegionAttachment playerAttachment, enemyAttachment;
        /// <summary>
        /// Set by AddAsset and read by every effect method. Reload's own data parameter does not
        /// replace the stored field.
        /// </summary>
        private AssetBundleLoader loader;
        private LinkFieldData data;
        
        /// <summary>
        /// Set by OnLoadAsset; until then Update skips stun polling.
        /// </summary>
        private bool isInited;
        /// <summary>
        /// Campaign voice clips cached from the first LinkField.PlayCampaignVoice call of each
        /// kind. While a cache is null, the next effect of that kind calls PlayCampaignVoice again;
        /// once it is set, the clip is replayed through SoundManager.
        /// </summary>
        private AudioClip cpStunVoice;
        private AudioClip cpSparkVoice;
        private AudioClip cpNoEnemyVoice;
        private AudioClip cpHealVoice;
        private AudioClip cpJammerVoice;

        /// <summary>
        /// AddAsset queues an "se/{n}" bundle for each of these numbers, and OnLoadAsset loads them
        /// into seList, so "se_" events carrying these keys play a preloaded clip.
        /// </summary>
        private readonly string[] seNoArray =
            {
                "36","50","52","53","63","76","79","80","83","87","104","107","124","134","145","149","510","10002","20003"
            };
        /// <summary>
        /// Played in order by the "se" events of the heal animation: the first event plays "59",
        /// the second "60".
        /// </summary>
        private readonly string[] seNoHealArray =
            {
                "59","60"
            };
        /// <summary>
        /// Played in order by the "se" events of the jammer animation: the first event plays "46",
        /// the second "526".
        /// </summary>
        private readonly string[] seNoJammerArray =
            {
                "46","526"
            };

        /// <summary>
        /// True from the guild-point in-event until the out-animation starts. It decides whether
        /// the in-animation's Complete handler starts the out-animation on its own.
        /// </summary>
        private bool isWaitingTap;
        /// <summary>
        /// The spark list being played, either old or new sparks, together with the index of the
        /// current spark and of the current cell within its sparkRange.
        /// </summary>
        private Spark[] sparkList;
        private Spark spark;
        private int sparkIndex;
        private int sparkRangeIndex;
        /// <summary>
        /// Cleared by PlayStartStunEffect. When it is set, the stun intro with voice and cell
        /// notification plays instead of going straight to the loop.
        /// </summary>
        internal bool isJustStun;
        /// <summary>
        /// True from PlayStartStunEffect until UpdateStunStatus sees the stun end and calls
        /// PlayFinishStunEffect.
        /// </summary>
        private bool isPlayingStunEffect;
        /// <summary>
        /// FIFO of effects built by Reload; PlayNextSpineAnimation removes the head and runs it.
        /// </summary>
        private List<Action> actions = new List<Action>();
        /// <summary>
        /// Reload sets this when it queues a non-stun effect and clears it when it queues the stun.
        /// If the queue drains with the stun still running and this flag set, the stun loop is put
        /// back on screen over the finished effects.
        /// </summary>
        private bool isPlayedNoStunSpine;
        /// <summary>
        /// Positions within seNoHealArray and seNoJammerArray, reset at the start of each heal or
        /// jammer effect.
        /// </summary>
        private int seHealIndex;
        private int seJammerIndex;
        /// <summary>
        /// Makes PlayGameEndEffect play the result only once; later calls only lower spineMask.
        /// </summary>
        private bool isPlayedGameEnd;
        /// <summary>
        /// True only when myPoint is strictly greater than vsPoint.
        /// </summary>
        private bool isWinOfPlayeSide;
        #endregion
        
        #region public
        /// <summary>
        /// Second half of the field change, run from the button or automatically when the
        /// in-animation ends while still waiting. The out-animation's "linkfparin_start" event
        /// starts the parin skeleton, and that skeleton's completion calls OnFinishFieldChange,
        /// which advances the queue. Without an out track, the field change finishes at once.
        /// </summary>
        public void OnTapFieldChangeEffectButton()
        {
            MonoSingleton<SoundManager>.instance.PlaySE("149");
            // Cleared first, so the in-animation's Complete handler cannot start the out-animation
            // a second time.
            isWaitingTap = false;
            fieldChangeButton.SetActive(false);
            var track = spineCommonEffect.SetAnimation("linkfgekiha_out", false);
            if (track != null)
            {
                track.Event += delegate(AnimationState state, int trackIndex, Event e)
                {
                    // Spine events are matched by their string form, which is the event name.
                    if (e.ToString( ) == "OUT_txt_guildpoint")
                    {
                        //tweenPositionを片付ける
                        pointPosTween.PlayReverse();
                        userPosTween.PlayReverse();
                    }
                    else if (e.ToString() == "linkfparin_start")
                    {
                        // The parin skeleton was built and hidden in OnLoadAsset, so here it is
                        // only reactivated before playing.
                        spineParinEffect.gameObject.SetActive(true);
                        var track2 = spineParinEffect.SetAnimation("linkfparin", false);
                        if (track2 != null)
                        {
                            // The main view refreshes as the burst starts, so the new field is
                            // already drawn under the parin animation when it ends.
                            if (onReloadMainView != null) onReloadMainView();
                            track2.Event += delegate(AnimationState state2, int trackIndex2, Event e2)
                            {
                                // For a sound event, the text after the first "se_" is the key;
                                // for example, "se_149" gives "149". A key found in seList plays
                                // the preloaded clip, and any other key goes to SoundManager as a
                                // name.
                                if (e2.ToString().IndexOf("se_") != -1)
                                {
                                    var keyCode = e2.ToString().Substring(e2.ToString().IndexOf("se_") + 3);
                                    if (seList.ContainsKey(keyCode))
                                    {
                                        MonoSingleton<SoundManager>.instance.PlaySE(seList[keyCode]);
                                    }
                                    else
                                    {
                                        MonoSingleton<SoundManager>.instance.PlaySE(keyCode);
                                    }
                                }
                            };
                            track2.Complete += delegate(AnimationState state2, int trackIndex2, int loopCount2)
                            {
                                // Only the parin completion ends the field change; the trap notice
                                // below does not hold up the queue.
                                OnFinishFieldChange();
                            };
                        }
                        else
                        {
                            // With no parin track, the field change finishes now so the queue does
                            // not stall.
                            OnFinishFieldChange();
                        }
                        //罠の演出
                        if (data.status.trapping > 0)
                        {
                            // The trap notice plays on its own skeleton alongside parin and hides
                            // itself when complete. OnFinishFieldChange also hides it if parin
                            // ends first.
                            insertStunTrapEffect.gameObject.SetActive(true);
                            var trackTrap = insertStunTrapEffect.SetAnimation("linkftrapinfo", false);
                            if (trackTrap != null)
                            {
                                trackTrap.Complete += delegate(AnimationState state3, int trackIndex3, int loopCount3)
                                {
                                    insertStunTrapEffect.gameObject.SetActive(false);
                                };
                            }
                        }
                    }
                    
                };
            }
            else
            {
                // With no out track there is nothing to wait for, so the field change finishes
                // immediately.
                OnFinishFieldChange();
            }
        }
        
        /// <summary>
        /// Hides every field-change object, including the trap notice even if it is still running,
        /// then hands control back to the queue.
        /// </summary>
        private void OnFinishFieldChange()
        {
            fieldChangerNameLabel.gameObject.SetActive(false);
            fieldChangePointLabel.gameObject.SetActive(false);
            spineCommonEffect.gameObject.SetActive(false);
            spineParinEffect.gameObject.SetActive(false);
            insertStunTrapEffect.gameObject.SetActive(false);

            PlayNextSpineAnimation();
        }

        /// <summary>
        /// Plays the intro for sparkList[sparkIndex] and chains to the next spark when done. Once
        /// the index runs past the end, including for an empty list, it hides the skeleton and
        /// advances the queue.
        /// </summary>
        private void PlaySparkBegining()
        {
            spineCommonEffect.gameObject.SetActive(true);
            // Reset needed because PlaySparkEffect moves the shared skeleton onto grid cells.
            spineCommonEffect.transform.localPosition = new Vector3(0f, 0f, 0f);
            if (sparkList.Length <= sparkIndex)
            {
                //再生終わり
                spineCommonEffect.gameObject.SetActive(false);
                PlayNextSpineAnimation();
                return;
            }
            spark = sparkList[sparkIndex];
            sparkRangeIndex = 0;
            // The spark's centre cell is reported before its intro plays.
            if (onFinishSparkFall != null) onFinishSparkFall(spark.getCenter());
            sparkUserNameLabel.gameObject.SetActive(false);
            sparkUserNameLabel.text = spark.hitUserName;
            var bundlename = string.Empty;
            var anim = string.Empty;
            // Coloured sparks (spid below 4) all come from the common spark bundle, and the colour
            // only picks the intro animation.
            if (spark.spid < 4)
            {
                bundlename = "linkfield/spine/spark";
                switch (spark.spid)
                {
                    case 1:
                    // Any spid below 4 other than 2 and 3, including 0 or a negative value, falls
                    // through to yellow.
                    default:
                        anim = "linkfspark_in_yellow";//黄
                        break;
                    case 2:
                        anim = "linkfspark_in_blue";//青
                        break;
                    case 3:
                        anim = "linkfspark_in_red";//赤
                        break;
                }
            }
            else
            {
                if (data.collaboId > 0)
                {
                    // Bonus sparks (spid 4 and up) use a collabo bundle named by spid; for
                    // example, collaboId 7 with spid 12 gives "collabo/7/linkfield/spine/12", one
                    // of the bundles AddAsset queued from list.txt.
                    bundlename = string.Format("collabo/{0}/linkfield/spine/{1}", data.collaboId, spark.spid);
                }
                else
                {
                    bundlename = "linkfield/spine/bonusspark";
                }
                anim = "linkfspark_in_bonus";//team
            }

            // The first spark to reach this line fetches the campaign voice; later sparks replay
            // the cached clip.
            if (cpSparkVoice == null)
            {
                 cpSparkVoice = LinkField.PlayCampaignVoice(loader, "spark");
            }
            else
            {
                MonoSingleton<SoundManager>.instance.PlaySE(cpSparkVoice);
            }

            Debug.Log("asset:" + bundlename);
            Debug.Log("anim:" + anim);
            //効果
            spineCommonEffect.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect(bundlename, "motion"), loader));
            var track = spineCommonEffect.SetAnimation(anim, false);
            if (track != null)
            {
                track.Event += delegate(AnimationState state, int trackIndex, Event e)
                {
                    if (e.ToString().IndexOf("se_") != -1)
                    {
                        var keyCode = e.ToString().Substring(e.ToString().IndexOf("se_") + 3);
                        if (seList.ContainsKey(keyCode))
                        {
                            MonoSingleton<SoundManager>.instance.PlaySE(seList[keyCode]);
                        }
                        else
                        {
                            MonoSingleton<SoundManager>.instance.PlaySE(keyCode);
                        }
                    }
                    else if (e.ToString() == "IN_txt_sparkername")
                    {
                        sparkUserNameLabel.gameObject.SetActive(true);
                    }
                    else if (e.ToString() == "OUT_txt_sparkername")
                    {
                        sparkUserNameLabel.gameObject.SetActive(false);
                    }
                };
                track.Complete += delegate(AnimationState state, int trackIndex, int loopCount)
                {
                    // Coloured sparks then strike cell by cell. Bonus sparks skip the strikes,
                    // report all their cells at once and move to the next spark.
                    if (spark.spid < 4)
                    {
                        //電撃アニメーション
                        PlaySparkEffect();
                    }
                    else
                    {
                        //長いやつなので飛ばして次。
                        foreach (var eff in spark.sparkRange)
                        {
                            if (onFinishSparkFall != null) onFinishSparkFall(eff);
                        }
                        sparkIndex++;
                        PlaySparkBegining();
                    }
                };
            }
            else
            {
                // Without an intro track, the cells are reported directly and the next spark
                // starts, the same as the bonus path.
                foreach (var eff in spark.sparkRange)
                {
                    if (onFinishSparkFall != null) onFinishSparkFall(eff);
                }
                sparkIndex++;
                PlaySparkBegining();
            }
        }

        /// <summary>
        /// Recursive step over spark.sparkRange: it moves the skeleton to a cell, plays a strike
        /// and, on completion, reports the cell and takes the next one. After the last cell, or
        /// when no track is returned, it moves to the next spark through PlaySparkBegining. In the
        /// no-track case, the remaining cells of this spark get no onFinishSparkFall call.
        /// </summary>
        private void PlaySparkEffect()
        {
            if (sparkRangeIndex < spark.sparkRange.Length)
            {
                var eff = spark.sparkRange[sparkRangeIndex];
                var F = eff.gridNo % 5 - 1;
                var I = (eff.gridNo - 1) / 5;
                // A multiple of five leaves remainder 0 and so gives -1, which is the last column;
                // for example, gridNo 5 gives F = 4, I = 0.
                if (F == -1)
                {
                    F = 4;
                }
                // Column 2 sits at x 0, with 115 units between columns; row 3 sits at y 0, with
                // 100 units between rows. For example, gridNo 7 lands at (-115, 200) and gridNo 5
                // at (230, 300).
                var point = new Vector3((float)(115 * (F - 2)), (float)(100 * (3 - I)));
                spineCommonEffect.transform.localPosition = point;
                var track = spineCommonEffect.SetAnimation("linkfspark_spark", false);
                if (track != null)
                {
                    track.Event += delegate(AnimationState state, int trackIndex, Event e)
                    {
                        if (e.ToString().IndexOf("se_") != -1){
                            var keyCode = e.ToString().Substring(e.ToString().IndexOf("se_") + 3);
                            if (seList.ContainsKey(keyCode))
                            {
                                MonoSingleton<SoundManager>.instance.PlaySE(seList[keyCode]);
                            }
                            else
                            {
                                MonoSingleton<SoundManager>.instance.PlaySE(keyCode);
                            }
                        }
                    };

                    track.Complete += delegate(AnimationState state, int trackIndex, int loopCount)
                    {
                        // Each cell is reported only after its strike finishes, so the owner
                        // updates cells one by one in step with the animation.
                        if (onFinishSparkFall != null) onFinishSparkFall(eff);
                        sparkRangeIndex++;
                        PlaySparkEffect();
                    };
                }
                else
                {
                    sparkIndex++;
                    PlaySparkBegining();
                }
            }
            else
            {
                sparkIndex++;
                PlaySparkBegining();
            }
            return;
        }

        /// <summary>
        /// Entry point for each new data snapshot. It decides from the passed data which effects to
        /// queue, while the queued effects later read the data stored by AddAsset.
        /// </summary>
        internal void Reload(LinkFieldData data)
        {
            gameObject.SetActive(true);//なぜか切られることがあるので
            spineMask.SetActive(true);
            // A finished game bypasses the queue and shows the result directly; PlayGameEndEffect
            // itself guards against replaying.
            if (data.rCode == LinkFieldData.RESPONSE_CODE.FINISHED)
            {
                PlayGameEndEffect();
                if (onReloadMainView != null) onReloadMainView();
            }
            else
            {
                // The order in which items are added is the playback order: game start, last-cell
                // effect, stun, old sparks with field change, then new sparks.
                if (data.isFirstAccess)
                {
                    isPlayedNoStunSpine = true;
                    actions.Add(PlayGameStartEffect);
                }
                // Only NPC, HEAL and JAMMER cells queue an effect; any other status adds nothing
                // here.
                switch (data.status.GetLastOpenGridStatus())
                {
                    case Grid.STATUS.NPC:
                        isPlayedNoStunSpine = true;
                        actions.Add(PlayNoEnemyEffect);
                        break;
                    case Grid.STATUS.HEAL:
                        isPlayedNoStunSpine = true;
                        actions.Add(PlayHealEffect);
                        break;
                    case Grid.STATUS.JAMMER:
                        isPlayedNoStunSpine = true;
                        actions.Add(PlayJammerEffect);
                        break;
                }
                // The stun is queued only when it is not already playing, so a reload during a
                // stun does not restart its intro.
                if (data.status.isUnfinishedStun && !isPlayingStunEffect)
                {
                    isPlayedNoStunSpine = false;
                    actions.Add(PlayStartStunEffect);
                }
                if (data.status.isPlayableFieldChange)
                {
                    isPlayedNoStunSpine = true;
                    // Old sparks play before the field change. Otherwise the spark index is reset
                    // with true and the old sparks are skipped.
                    if (data.status.isPlayableOldSpark)
                    {
                        actions.Add(delegate
                        {
                            StartSparkAnimation(true);
                        });
                    }
                    else
                    {
                        data.status.ResetSparkIndex(true);
                    }
                    actions.Add(delegate
                    {
                        // The field change starts one second later through Unity's Invoke by
                        // method name, so this string must match the method name
                        // StartFieldChangeAnimation.
                        Invoke("StartFieldChangeAnimation", 1f);
                    });
                }
                if (data.status.isPlayableNewSparkEffect)
                {
                    isPlayedNoStunSpine = true;
                    actions.Add(delegate
                    {
                        StartSparkAnimation(false);
                    });
                }
                // Starts the chain; if nothing was queued, this goes straight to the drain branch,
                // which refreshes the view and lowers the mask.
                PlayNextSpineAnimation();
            }
        }
        
        /// <summary>
        /// Advances the effect queue. Every queued effect ends by calling this again, so one call
        /// from Reload plays the whole queue.
        /// </summary>
        private void PlayNextSpineAnimation()
        {
            if (actions.Count > 0)
            {
                // The stun countdown is hidden while another effect plays; the stun loop path
                // shows it again.
                if (stunCountDownLabel.gameObject.activeSelf)
                {
                    stunCountDownLabel.gameObject.SetActive(false);
                }
                var act = actions[0];
                // The head is removed before it runs, so an effect that calls back synchronously,
                // for example when it gets no track, reaches the next item and not itself.
                actions.Remove(act);
                act();
            }
            else
            {
                
                if (onReloadMainView != null) onReloadMainView();
                spineMask.SetActive(false);
                // Restores the stun loop after other effects covered it. The flag is cleared first
                // so that when PlayStartStunEffect calls back into this method, it stops here
                // instead of repeating.
                if (isPlayingStunEffect && isPlayedNoStunSpine)
                {
                    isPlayedNoStunSpine = false;
                    PlayStartStunEffect();
                }
            }
        }
        
        /// <summary>
        /// First half of the field change. It fills the labels from status.lastInfo and plays the
        /// in-animation from fieldchange1. The guild-point event shows the labels, starts their
        /// tweens and arms the tap button, and completion auto-advances if no tap came.
        /// </summary>
        internal void StartFieldChangeAnimation()
        {
            // With no lastInfo, the name is empty and the points read "0pt"; a point value of 1500
            // reads "1500pt".
            fieldChangerNameLabel.text = data.status.lastInfo == null ?
                string.Empty : data.status.lastInfo.userName;
            fieldChangePointLabel.text = string.Format("{0}pt",
                data.status.lastInfo == null ? "0" : data.status.lastInfo.point.ToString());
            isWaitingTap = false;
            spineCommonEffect.gameObject.SetActive(true);
            spineCommonEffect.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("linkfield/spine/fieldchange1", "motion"), loader));
            var track = spineCommonEffect.SetAnimation("linkfgekiha_in", false);
            if (track != null)
            {
                track.Event += delegate(AnimationState state, int trackIndex, Event e)
                {
                    if (e.ToString().IndexOf("se_") != -1)
                    {
                        var keyCode = e.ToString().Substring(e.ToString().IndexOf("se_") + 3);
                        if (seList.ContainsKey(keyCode))
                        {
                            MonoSingleton<SoundManager>.instance.PlaySE(seList[keyCode]);
                        }
                        else
                        {
                            MonoSingleton<SoundManager>.instance.PlaySE(keyCode);
                        }
                    }
                    else if (e.ToString() == "IN_txt_guildpoint")
                    {
                        fieldChangerNameLabel.gameObject.SetActive(true);
                        fieldChangePointLabel.gameObject.SetActive(true);
                        pointPosTween.ResetToBeginning();
                        userPosTween.ResetToBeginning();
                        pointPosTween.PlayForward();
                        userPosTween.PlayForward();
                        isWaitingTap = true;
                        fieldChangeButton.SetActive(true);
                    }
                };
                track.Complete += delegate(AnimationState state, int trackIndex, int loopCount)
                {
                    // Still waiting means nobody tapped during the in-animation, so the
                    // out-animation starts on its own.
                    if (isWaitingTap)
                    {
                        OnTapFieldChangeEffectButton();
                    }
                };
            }
            else
            {
                // With no in track, both halves are skipped and the queue continues.
                OnFinishFieldChange();
            }
            return;
        }

        /// <summary>
        /// The start index is read before ResetSparkIndex runs, so the reset cannot change where
        /// this run begins. The flag then picks oldSparks or sparks.
        /// </summary>
        internal void StartSparkAnimation(bool isOldSpark)
        {
            sparkIndex = data.status.nextSparkIndex;
            data.status.ResetSparkIndex(isOldSpark);
            sparkList = isOldSpark ? data.status.oldSparks : data.status.sparks;
            PlaySparkBegining();
        }

        /// <summary>
        /// Must run before loading and before any effect: it stores the loader and data used
        /// everywhere else and queues every fixed effect bundle plus the sound bundles.
        /// </summary>
        internal void AddAsset(AssetBundleLoader loader,LinkFieldData data)
        {
            this.loader = loader;
            this.data = data;
            loader.Add("linkfield/spine/gamestart");
            loader.Add("linkfield/spine/resultwin");
            loader.Add("linkfield/spine/resultlose");
            loader.Add("linkfield/spine/fieldchange1");
            loader.Add("linkfield/spine/fieldchange2");
            //電撃蜘蛛
            loader.Add("linkfield/spine/spark");
            //回復壁
            loader.Add("linkfield/spine/heal");
            //罠トラップ
            loader.Add("linkfield/spine/stuntrap");
            loader.Add("linkfield/spine/trapinfo");
            if (data.collaboId > 0)
            {
                // For a collabo field, list.txt is read from the collabo list bundle to find which
                // per-spark bundles to queue.
                var ass = loader.LoadObject(string.Format("collabo/{0}/linkfield/spine/list", data.collaboId), "list.txt") as TextAsset;
                if (ass != null)
                {
                    // The names are comma separated and empty entries are dropped; for example,
                    // "5,6," queues bundles 5 and 6.
                    foreach (var t in ass.text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        loader.Add(string.Format("collabo/{0}/linkfield/spine/{1}",data.collaboId, t));
                    }
                }
                else
                {
                    // Without a list, the default bonus spark bundle is queued instead.
                    loader.Add("linkfield/spine/bonusspark");
                }
            }
            else
            {
                loader.Add("linkfield/spine/bonusspark");
            }
            loader.Add("linkfield/spine/stun");
            //MOB無し
            loader.Add("linkfield/spine/noenemy");

            // Bundle names here must match those read in OnLoadAsset, which uses each number as
            // both bundle suffix and asset name.
            foreach (var array in new[]{
                    seNoArray,
                    seNoHealArray,
                    seNoJammerArray})
            {
                foreach (var t in array)
                {
                    loader.Add(string.Format("se/{0}", t));
                }
            }
            return;
        }

        /// <summary>
        /// Runs after the loader has finished the bundles queued by AddAsset. It builds the parin
        /// and trap skeletons once, refills seList and enables Update's stun polling.
        /// </summary>
        internal void OnLoadAsset()
        {
            spineCommonEffect.gameObject.SetActive(false);
            // Each skeleton is activated around its Create call and hidden again, so both start
            // hidden.
            spineParinEffect.gameObject.SetActive(true);
            spineParinEffect.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("linkfield/spine/fieldchange2", "motion"), loader));
            spineParinEffect.gameObject.SetActive(false);
            insertStunTrapEffect.gameObject.SetActive(true);
            insertStunTrapEffect.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("linkfield/spine/trapinfo", "motion"), loader));
            insertStunTrapEffect.gameObject.SetActive(false);
            // Cleared so a repeated call rebuilds the table instead of mixing old entries.
            seList.Clear();
            foreach (var array in new[]{
                    seNoArray,
                    seNoHealArray,
                    seNoJammerArray})
            {
                foreach (var t in array)
                {
                    // Inside each "se/{n}" bundle, the clip asset is named by the same number.
                    seList[t] = loader.LoadObject(string.Format("se/{0}", t), t) as AudioClip;
                }
            }
            isInited = true;

        }
        #endregion

        //スタンの進行状況を表示するよ
        internal void UpdateStunStatus()
        {
            //こいつがスタンかどうかの判断
            stunMask.SetActive(data.status.isUnfinishedStun);
            // The countdown shows seconds left with three decimals; for example, 12.3456 seconds
            // remaining shows "12.346".
            if (data.status.isUnfinishedStun)
            {
                stunCountDownLabel.text = ((data.status.recoverStunTime - DateTime.UtcNow).TotalMilliseconds / 1000).ToString("0.000");
            }
            else if (isPlayingStunEffect)
            {
                //finish
                PlayFinishStunEffect();
            }
        }

        /// <summary>
        /// Caches the two label tweens, then puts every overlay into its hidden starting state.
        /// </summary>
        private void Awake()
        {
            spineCommonEffect.gameObject.SetActive(true);
            insertStunTrapEffect.gameObject.SetActive(true);
            spineParinEffect.gameObject.SetActive(true);
            fieldChangeButton.SetActive(false);
            spineMask.SetActive(false);
            stunMask.SetActive(false);
            fieldChangerNameLabel.gameObject.SetActive(true);
            fieldChangePointLabel.gameObject.SetActive(true);
            // Tweens are fetched only when not already cached.
            if(userPosTween == null) userPosTween = fieldChangerNameLabel.GetComponent<TweenPosition>();
            if (pointPosTween == null) pointPosTween = fieldChangePointLabel.GetComponent<TweenPosition>();
            fieldChangerNameLabel.gameObject.SetActive(false);
            fieldChangePointLabel.gameObject.SetActive(false);
            sparkUserNameLabel.gameObject.SetActive(false);
            stunCountDownLabel.gameObject.SetActive(false);
            okButton.SetActive(false);
            
        }

        /// <summary>
        /// Stun polling needs the data and sounds set up by AddAsset and OnLoadAsset, so it waits
        /// for isInited.
        /// </summary>
        private void Update()
        {
            if (!isInited) return;

            UpdateStunStatus();
        }
        
        #region stun
        /// <summary>
        /// Loads the stun skeleton and marks the stun as playing. A fresh stun plays the intro with
        /// voice and cell report before looping; otherwise it goes straight to the loop with the
        /// countdown visible. Both paths end by advancing the queue, leaving the loop running.
        /// </summary>
        private void PlayStartStunEffect()
        {
            isPlayingStunEffect = true;
            spineCommonEffect.gameObject.SetActive(true);
            spineCommonEffect.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("linkfield/spine/stun", "motion"), loader));
            if (isJustStun)
            {
                isJustStun = false;
                // The stunned cell, status.lastGridNo, is reported to the owner.
                if (onFinishSparkFall != null) onFinishSparkFall(Spark.Effect.GetEffectData(data.status.lastGridNo,data));
                if (cpStunVoice == null)
                {
                    cpStunVoice = LinkField.PlayCampaignVoice(loader, "stun");
                }
                else
                {
                    MonoSingleton<SoundManager>.instance.PlaySE(cpStunVoice);
                }
            
                var track = spineCommonEffect.SetAnimation("linkfstun_in", false);
                if (track != null)
                {
                    track.Event += delegate(AnimationState state, int trackIndex, Event e)
                    {
                        if (e.ToString().IndexOf("se_") != -1)
                        {
                            var keyCode = e.ToString().Substring(e.ToString().IndexOf("se_") + 3);
                            if (seList.ContainsKey(keyCode))
                            {
                                MonoSingleton<SoundManager>.instance.PlaySE(seList[keyCode]);
                            }
                            else
                            {
                                MonoSingleton<SoundManager>.instance.PlaySE(keyCode);
                            }
                        }
                        else if (e.ToString() == "IN_txt_watch")
                        {
                            // The countdown label appears at a point set by the intro animation's
                            // own events.
                            stunCountDownLabel.gameObject.SetActive(true);
                        }
                    };
                    track.Complete += delegate(AnimationState state, int trackIndex, int loopCount)
                    {
                        // The loop is left running and the queue continues, so later effects
                        // replace it and the drain branch can restore it.
                        spineCommonEffect.SetAnimation("linkfstun_loop", true);
                        PlayNextSpineAnimation();
                    };
                }
                else
                {
                    // With no intro track, the skeleton is hidden and the queue continues.
                    spineCommonEffect.gameObject.SetActive(false);
                    PlayNextSpineAnimation();
                }
            }
            else
            {
                // Resume path: used when the stun was queued without isJustStun, or when
                // PlayNextSpineAnimation restores it after other effects.
                spineCommonEffect.SetAnimation("linkfstun_loop", true);
                stunCountDownLabel.gameObject.SetActive(true);
                PlayNextSpineAnimation();
            }
            return;
        }

        /// <summary>
        /// Called once when UpdateStunStatus sees the stun end; the flag is cleared first so the
        /// next frame does not trigger it again. It plays the out-animation on whatever is
        /// currently loaded in the shared skeleton and does not touch the queue.
        /// </summary>
        private void PlayFinishStunEffect()
        {
            isPlayingStunEffect = false;
            spineCommonEffect.gameObject.SetActive(true);
            var track = spineCommonEffect.SetAnimation("linkfstun_out", false);
            if (track != null)
            {
                track.Event += delegate(AnimationState state, int trackIndex, Event e)
                {
                    if (e.ToString().IndexOf("se_") != -1)
                    {
                        var keyCode = e.ToString().Substring(e.ToString().IndexOf("se_") + 3);
                        if (seList.ContainsKey(keyCode))
                        {
                            MonoSingleton<SoundManager>.instance.PlaySE(seList[keyCode]);
                        }
                        else
                        {
                            MonoSingleton<SoundManager>.instance.PlaySE(keyCode);
                        }
                    }
                    else if (e.ToString() == "OUT_txt_watch")
                    {
                        // The countdown is hidden at a point set by the out-animation's own
                        // events.
                        stunCountDownLabel.gameObject.SetActive(false);
                    }
                };
                track.Complete += delegate(AnimationState state, int trackIndex, int loopCount)
                {
                    spineCommonEffect.gameObject.SetActive(false);
                };
            }
            else
            {
                spineCommonEffect.gameObject.SetActive(false);
            }
            return;
        }
        #endregion

        #region noenemy
        /// <summary>
        /// Reports the last opened cell, plays the campaign voice, then plays the empty-cell
        /// animation and advances the queue when it ends.
        /// </summary>
        internal void PlayNoEnemyEffect()
        {
            if (onFinishSparkFall != null) onFinishSparkFall(Spark.Effect.GetEffectData(data.status.lastGridNo, data));
            if (cpNoEnemyVoice == null)
            {
                cpNoEnemyVoice = LinkField.PlayCampaignVoice(loader, "noenemy");
            }
            else
            {
                MonoSingleton<SoundManager>.instance.PlaySE(cpNoEnemyVoice);
            }
            spineCommonEffect.gameObject.SetActive(true);
            spineCommonEffect.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("linkfield/spine/noenemy", "motion"), loader));
            var track = spineCommonEffect.SetAnimation("linkfnoenemy", false);
            if (track != null)
            {
                track.Event += delegate(AnimationState state, int trackIndex, Event e)
                {
                    if (e.ToString().IndexOf("se_") != -1)
                    {
                        var keyCode = e.ToString().Substring(e.ToString().IndexOf("se_") + 3);
                        if (seList.ContainsKey(keyCode))
                        {
                            MonoSingleton<SoundManager>.instance.PlaySE(seList[keyCode]);
                        }
                        else
                        {
                            MonoSingleton<SoundManager>.instance.PlaySE(keyCode);
                        }
                    }
                };
                track.Complete += delegate(AnimationState state, int trackIndex, int loopCount)
                {
                    
                    spineCommonEffect.gameObject.SetActive(false);
                    PlayNextSpineAnimation();
                };
            }
            else
            {
                spineCommonEffect.gameObject.SetActive(false);
                PlayNextSpineAnimation();
            }
            return;
        }
        #endregion
        #region Heal
        /// <summary>
        /// Reports the last opened cell and plays the heal animation. Its "se" events step through
        /// seNoHealArray, and completion advances the queue.
        /// </summary>
        internal void PlayHealEffect()
        {
            seHealIndex = 0;
            if (onFinishSparkFall != null) onFinishSparkFall(Spark.Effect.GetEffectData(data.status.lastGridNo,data));
            if (cpHealVoice == null)
            {
                cpHealVoice = LinkField.PlayCampaignVoice(loader, "heal");
            }
            else
            {
                MonoSingleton<SoundManager>.instance.PlaySE(cpHealVoice);
            }
            spineCommonEffect.gameObject.SetActive(true);
            spineCommonEffect.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("linkfield/spine/heal", "motion"), loader));
            var track = spineCommonEffect.SetAnimation("linkfheal", false);
            if (track != null)
            {
                track.Event += delegate(AnimationState state, int trackIndex, Event e)
                {
                    if (e.ToString() == "se")
                    {
                        var keyCode = seNoHealArray[seHealIndex];
                        // Indexes seList directly, so it needs OnLoadAsset to have filled the
                        // table; a missing key would throw KeyNotFoundException.
                        MonoSingleton<SoundManager>.instance.PlaySE(seList[keyCode]);
                        seHealIndex++;
                    }
                };

                track.Complete += delegate(AnimationState state, int trackIndex, int loopCount)
                {
                
                    spineCommonEffect.gameObject.SetActive(false);
                    PlayNextSpineAnimation();
                };
            }
            else
            {
                spineCommonEffect.gameObject.SetActive(false);
                PlayNextSpineAnimation();
            }
            return;
        }
        #endregion
        #region Jammer
        /// <summary>
        /// Same flow as the heal effect, using the stuntrap bundle and seNoJammerArray for its "se"
        /// events.
        /// </summary>
        internal void PlayJammerEffect()
        {
            seJammerIndex = 0;
            if (onFinishSparkFall != null) onFinishSparkFall(Spark.Effect.GetEffectData(data.status.lastGridNo,data));
            if (cpJammerVoice == null)
            {
                cpJammerVoice = LinkField.PlayCampaignVoice(loader, "jammer");
            }
            else
            {
                MonoSingleton<SoundManager>.instance.PlaySE(cpJammerVoice);
            }
            spineCommonEffect.gameObject.SetActive(true);
            spineCommonEffect.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("linkfield/spine/stuntrap", "motion"), loader));
            var track = spineCommonEffect.SetAnimation("linkfstuntrap", false);
            if (track != null)
            {
                track.Event += delegate(AnimationState state, int trackIndex, Event e)
                {
                    if (e.ToString() == "se")
                    {
                        var keyCode = seNoJammerArray[seJammerIndex];
                        MonoSingleton<SoundManager>.instance.PlaySE(seList[keyCode]);
                        seJammerIndex++;
                    }
                };

                track.Complete += delegate(AnimationState state, int trackIndex, int loopCount)
                {
                
                    spineCommonEffect.gameObject.SetActive(false);
                    PlayNextSpineAnimation();
                };
            }
            else
            {
                spineCommonEffect.gameObject.SetActive(false);
                PlayNextSpineAnimation();
            }
            return;
        }
        #endregion

        #region start
        //開始演出
        internal void PlayGameStartEffect()
        {
            // The two guild cut-in bundles are loaded on demand. The whole effect runs from the
            // loader.onLoad callback after Load(true), and the queue waits until that callback's
            // animation completes.
            loader.Add(myGuildAssetName);
            loader.Add(vsGuildAssetName);
            loader.onLoad.Add(new EventDelegate(new EventDelegate.Callback(
                delegate()
                {
                    myGuildNameLabel.text = data.myGuild.name;
                    vsGuildNameLabel.text = data.vsGuild.name;
                    spineCommonEffect.gameObject.SetActive(true);
                    spineCommonEffect.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("linkfield/spine/gamestart", "motion"), loader));
                    // Each guild bundle holds its illustration as "char.png".
                    var playerTexture = loader.LoadObject(myGuildAssetName, "char.png") as Texture2D;
                    if (playerTexture != null)
                    {
                        // The sprite covers the whole texture with a centre pivot at one pixel per
                        // unit.
                        playerSprite = Sprite.Create(playerTexture, new Rect(0f, 0f, (float)playerTexture.width,
                            (float)playerTexture.height), new Vector2(0.5f, 0.5f), 1f, 0u, SpriteMeshType.FullRect);
                        if (playerSprite != null)
                        {
                            playerAttachment = CreateAttachment(playerSprite);
                            if (playerAttachment != null)
                            {
                                // The player illustration goes into slot "illust/illust_a" and the
                                // opponent's into "illust/illust_b". A failed texture, sprite or
                                // attachment leaves that slot as it was.
                                spineCommonEffect.skeletonAnimation.skeleton.FindSlot("illust/illust_a").Attachment = playerAttachment;
                            }
                        }
                    }
                    var enemyTexture = loader.LoadObject(vsGuildAssetName, "char.png") as Texture2D;
                    if (enemyTexture != null)
                    {
                        enemySprite = Sprite.Create(enemyTexture, new Rect(0f, 0f, (float)enemyTexture.width,
                            (float)enemyTexture.height), new Vector2(0.5f, 0.5f), 1f, 0u, SpriteMeshType.FullRect);
                        if (enemySprite != null)
                        {
                            enemyAttachment = CreateAttachment(enemySprite);
                            if (enemyAttachment != null)
                            {
                                spineCommonEffect.skeletonAnimation.skeleton.FindSlot("illust/illust_b").Attachment = enemyAttachment;
                            }
                        }
                    }

                    var track = spineCommonEffect.SetAnimation("vs_in", false);
                    if (track != null)
                    {
                        track.Event += delegate(AnimationState state, int trackIndex, Event e)
                        {
                            if (e.ToString().IndexOf("se_") != -1)
                            {
                                var keyCode = e.ToString().Substring(e.ToString().IndexOf("se_") + 3);
                                if (seList.ContainsKey(keyCode))
                                {
                                    MonoSingleton<SoundManager>.instance.PlaySE(seList[keyCode]);
                                }
                                else
                                {
                                    MonoSingleton<SoundManager>.instance.PlaySE(keyCode);
                                }
                            }
                            else if (e.ToString() == "vs_in")
                            {
                                // The guild names are shown and hidden at points set by the
                                // animation's own events.
                                myGuildNameLabel.gameObject.SetActive(true);
                                vsGuildNameLabel.gameObject.SetActive(true);
                            }
                            else if (e.ToString() == "vs_out")
                            {
                                myGuildNameLabel.gameObject.SetActive(false);
                                vsGuildNameLabel.gameObject.SetActive(false);
                            }
                        };
                        track.Complete += delegate(AnimationState state, int trackIndex, int loopCount)
                        {
                            OnFinishGameStartEffect();
                        };
                    }
                    else
                    {
                        OnFinishGameStartEffect();
                    }
                }
            )));
            loader.Load(true);
        }

        /// <summary>
        /// Wraps a sprite as a Spine region attachment using the SkeletonGhost shader. It returns
        /// null when creation throws, which the callers check before assigning a slot.
        /// </summary>
        private RegionAttachment CreateAttachment(Sprite sprite)
        {
            RegionAttachment att = null;
            try
            {
                var sal = new SpriteAttachmentLoader(sprite, Shader.Find("Spine/SkeletonGhost"));
                att = sal.NewRegionAttachment(null, sprite.name, string.Empty);
            }
            catch { }
            return att;
        }
        #endregion
        /// <summary>
        /// Hides the start effect, destroys the two cut-in textures, unloads their bundles and
        /// clears loader.onLoad, then advances the queue.
        /// </summary>
        private void OnFinishGameStartEffect()
        {
            spineCommonEffect.gameObject.SetActive(false);
            if (playerSprite != null && playerSprite.texture != null)
            {
                // DestroyImmediate with true is passed so the texture asset itself can be
                // destroyed.
                DestroyImmediate(playerSprite.texture, true);
                playerSprite = null;
            }
            if (enemySprite != null && enemySprite.texture != null)
            {
                DestroyImmediate(enemySprite.texture, true);
                enemySprite = null;
            }
            loader.Unload(myGuildAssetName);
            loader.Unload(vsGuildAssetName);
            // Clearing onLoad keeps the start callback from running again on a later load.
            loader.onLoad.Clear();
            PlayNextSpineAnimation();
        }
        #region end
        /// <summary>
        /// Shows the win or lose result once. A tie counts as a loss; for example, 10 points each
        /// gives lose. Later calls only lower spineMask.
        /// </summary>
        internal void PlayGameEndEffect()
        {
            if (isPlayedGameEnd)
            {
                spineMask.SetActive(false);
            }
            else
            {
                isPlayedGameEnd = true;
                isWinOfPlayeSide = data != null && data.status != null && data.status.myPoint > data.status.vsPoint;
                LinkField.PlayCampaignVoice(loader, isWinOfPlayeSide ? "win" : "lose");
                spineCommonEffect.gameObject.SetActive(true);
                // The bundle and the animation names are chosen by the same flag, so resultwin
                // pairs with "win04_*" and resultlose with "lose01_*".
                spineCommonEffect.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect(string.Format("linkfield/spine/result{0}", isWinOfPlayeSide ? "win" : "lose"), "motion"), loader));
                var track = spineCommonEffect.SetAnimation(isWinOfPlayeSide ? "win04_in" : "lose01_in", false);
                if (track != null)
                {
                    track.Event += delegate(AnimationState state, int trackIndex, Event e)
                    {
                        if (e.ToString().IndexOf("se_") != -1)
                        {
                            var keyCode = e.ToString().Substring(e.ToString().IndexOf("se_") + 3);
                            if (seList.ContainsKey(keyCode))
                            {
                                MonoSingleton<SoundManager>.instance.PlaySE(seList[keyCode]);
                            }
                            else
                            {
                                MonoSingleton<SoundManager>.instance.PlaySE(keyCode);
                            }
                        }
                    };
                    track.Complete += delegate(AnimationState state, int trackIndex, int loopCount)
                    {
                        // The OK button appears after the intro, and the loop keeps playing until
                        // it is tapped.
                        okButton.SetActive(true);
                        var track2 = spineCommonEffect.SetAnimation(isWinOfPlayeSide ? "win04_loop" : "lose01_loop", true);
                        if (track2 != null)
                        {
                            track2.Event += delegate(AnimationState state2, int trackIndex2, Event e2)
                            {
                                if (e2.ToString().IndexOf("se_") != -1)
                                {
                                    var keyCode = e2.ToString().Substring(e2.ToString().IndexOf("se_") + 3);
                                    if (seList.ContainsKey(keyCode))
                                    {
                                        MonoSingleton<SoundManager>.instance.PlaySE(seList[keyCode]);
                                    }
                                    else
                                    {
                                        MonoSingleton<SoundManager>.instance.PlaySE(keyCode);
                                    }
                                }
                            };
                        }
                        else
                        {
                            // With no loop track, the result closes at once instead of leaving a
                            // still frame.
                            OnTapResultOkButton();
                        }
                    };
                }
                else
                {
                    OnTapResultOkButton();
                }
            }
        }
        /// <summary>
        /// Closes the result by hiding the mask, the skeleton and the button; it neither advances
        /// the queue nor refreshes the view.
        /// </summary>
        public void OnTapResultOkButton()
        {
            spineMask.SetActive(false);
            spineCommonEffect.gameObject.SetActive(false);
            okButton.SetActive(false);
        }
        #endregion
    }
}
