/*
 * Plays the multi-battle sequence for a room, from the server result up to the result screen.
 * IsReady requests the result, OnReceiveResult stores it and loads the opening effect, and
 * OnActive plays that opening while loading everything else; both must finish before the panels
 * appear. Each active panel then plays its ability cut-in one after another, all panels battle
 * together, and the screen fades out for ExecuteBattle. It fades back in for staggered end
 * animations, and a win or lose animation leads to Result. battleCount serves as the counter for
 * each of these phases.
 */
using Spine;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace MultiBattle
{
    public class MultiBattleBattlePlay : MultiBattlePanel
    {
        [SerializeField]
        private AssetBundleLoader loader;

        [SerializeField]
        private UITexture bgTexture;

        [SerializeField]
        private SpineUtility spine;

        [SerializeField]
        private TweenAlpha tween;

        [SerializeField]
        private GameObject skipMask;

        [SerializeField]
        private GameObject upperMask;

        [SerializeField]
        private UILabel nameLabel;

        [SerializeField]
        private UILabel skillLabel;

        [SerializeField]
        private UILabel infoLabel;

        /// <summary>
        /// Panels placed in the scene; per battle, only the first resultData.results.Count of them
        /// are shown and used.
        /// </summary>
        [SerializeField]
        private List<BattlePanel> panels = new List<BattlePanel>();

        /// <summary>
        /// Panels in use for this battle, in the same order as resultData.results, so an index into
        /// one is valid for the other.
        /// </summary>
        private List<BattlePanel> activePanel = new List<BattlePanel>();

        /// <summary>
        /// Shared phase counter. It is first the current cut-in index, then the number of panels
        /// that finished battling, then the number that finished their end animation. Each phase
        /// resets it to 0 before it starts.
        /// </summary>
        private int battleCount;

        private string animName = string.Empty;

        /// <summary>
        /// Index of the next start SE, advanced by each Spine event of the opening animation.
        /// </summary>
        private int seIndex;

        /// <summary>
        /// Callback of the fade in progress. FadeOut and FadeIn both store into it, so starting one
        /// replaces the other's callback.
        /// </summary>
        private EventDelegate.Callback fadeCallback;

        /// <summary>
        /// Static, so every instance of this panel shares the loaded cut-in skeleton.
        /// OnBattleStartReady builds it and OnInActive drops it.
        /// </summary>
        private static SpineUtility.SpineAsset cutinAsset = null;

        /// <summary>
        /// Cut-in sprite per leader id, also static. OnActive registers keys with null values so
        /// OnBattleStartReady knows which bundles to read. A leader whose texture does not load
        /// keeps null, and its cut-in plays without an illustration.
        /// </summary>
        private static Dictionary<long, Sprite> cutinSprites = new Dictionary<long, Sprite>();

        /// <summary>
        /// Voice clip per key "leader_voice", where the voice is padded to three digits: leader
        /// 1201 with voice 5 gives "1201_005". It is filled the same placeholder way as
        /// cutinSprites.
        /// </summary>
        private Dictionary<string, AudioClip> voiceList = new Dictionary<string, AudioClip>();

        private List<AudioClip> start_se = new List<AudioClip>();

        /// <summary>
        /// loadDone and animDone are the two conditions OnBattleStartReady waits for, because the
        /// main asset load and the opening animation can finish in either order.
        /// </summary>
        private bool loadDone;

        private bool animDone;

        private List<AudioClip> skill_se = new List<AudioClip>();

        private int skillSeIndex;

        public override bool IsFooter()
        {
            return false;
        }

        public override bool IsReady()
        {
            this.spine.gameObject.SetActive(false);
            this.tween.gameObject.SetActive(false);
            this.skipMask.SetActive(false);
            this.upperMask.SetActive(false);
            this.nameLabel.gameObject.SetActive(false);
            this.skillLabel.gameObject.SetActive(false);
            this.infoLabel.gameObject.SetActive(false);
            skill_se.Clear();
            loadDone = false;
            animDone = false;
            this.bgTexture.mainTexture = null;
            if (chatUI != null)
            {
                chatUI.HideBattleUI();
            }
            // The result request carries the room id, and OnReceiveResult continues the flow when
            // the response arrives.
            ProtocolService.DefaultService obj = new ProtocolService.DefaultService();
            obj.url = "multibattle/result/";
            obj.onRecieveResponse += OnReceiveResult;
            obj.request.param.Add("roomid", roomStatus.roomid.ToString());
            obj.isLoading = false;
            ProtocolManager.Request(obj);
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
            // Returning false keeps the panel hidden until OnLoadAnimationAsset leads to
            // OnShowReady.
            return false;
        }

        public void OnReceiveResult(ProtocolService.ProtocolServiceBase service)
        {
            // The parsed result also replaces the battle data's tickets, and OnActive queues
            // assets for them.
            resultData = new MultiResultData(service.responseObject.param, this.ticketAsset);
            this.battleData.tickets = resultData.tickets;
            LoadAnimationAsset();
        }

        private void LoadAnimationAsset()
        {
            upperMask.SetActive(true);
            StartCheck();
            loader.Clear();
            // start_se is emptied here and refilled in OnActive from the bundles queued below.
            start_se.Clear();
            loader.Add("multibattle/effect/start");
            foreach (int item in battleData.start_se)
            {
                loader.Add("se/" + item.ToString());
            }
            if (resultData.bgm != 0)
            {
                loader.Add(SoundManager.BgmAssetName(resultData.bgm.ToString()));
            }
            if (resultData.s_voice != 0)
            {
                // Navigator voice name, e.g. naviid 3 with s_voice 12 gives "3_012". OnActive
                // builds the same name to read the clip.
                string objectName = $"{resultData.naviid}_{resultData.s_voice:000}";
                loader.Add("voice/" + objectName);
            }
            // EventDelegate.Set replaces any earlier onLoad handler, so this load reports only to
            // OnLoadAnimationAsset. OnActive later swaps the handler to OnLoadMainAsset.
            EventDelegate.Set(loader.onLoad, OnLoadAnimationAsset);
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
            loader.Load(true);
        }

        private void OnLoadAnimationAsset()
        {
            // Defers OnShowReady by one frame through UniRx instead of running it inside the
            // loader callback.
            Observable.NextFrame().Subscribe(delegate
            {
                OnShowReady();
            });
        }

        public override void OnActive()
        {
            MonoSingleton<SceneManager>.instance.HideLoading();
            MonoSingleton<SceneManager>.instance.HideHeader();
            foreach (int item in this.battleData.start_se)
            {
                // Start SE clips are read in the order of battleData.start_se, which is the order
                // OnSpineEvent plays them.
                this.start_se.Add(this.loader.LoadObject("se/" + item.ToString(), item.ToString()) as AudioClip);
            }
            if (resultData.bgm != 0)
            {
                MonoSingleton<SoundManager>.instance.RegistLoadedBGM(this.loader, resultData.bgm.ToString());
                MonoSingleton<SoundManager>.instance.PlayBGM(resultData.bgm.ToString());
            }
            this.spine.gameObject.SetActive(true);
            this.spine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("multibattle/effect/start", "motion"), this.loader));
            this.spine.sortingOrder = 1;
            // Without a track entry, no event or completion will fire, so the else branch finishes
            // the opening immediately.
            TrackEntry trackEntry = this.spine.SetAnimation("multi_battlestart", loop: false);
            if (trackEntry != null)
            {
                trackEntry.Event += OnSpineEvent;
                trackEntry.Complete += OnSpineFinished;
                if (resultData.s_voice != 0)
                {
                    string name = $"{resultData.naviid}_{resultData.s_voice:000}";
                    AudioClip audioClip = this.loader.LoadObject("voice/" + name, name) as AudioClip;
                    if (audioClip != null)
                    {
                        MonoSingleton<SoundManager>.instance.PlayMultiVoice(audioClip);
                    }
                }
            }
            else
            {
                OnSpineFinished(null, 0, 0);
            }
            // The main assets are queued on the same loader after the opening has begun, so they
            // load while the opening plays.
            loader.Add("battle_bg/battle_bg_" + resultData.background);
            // The win or lose skeleton is loaded now so that BattleEnd can read it later without
            // another load.
            loader.Add((!resultData.win) ? "battle/result/lose_2" : "battle/result/win_2");
            loader.Add("cutin_motion/2");
            activePanel.Clear();
            voiceList.Clear();
            cutinSprites.Clear();
            // Every panel is hidden first. Only panels with a matching result get assets and join
            // activePanel, which keeps activePanel[i] paired with results[i].
            for (int i = 0; i < panels.Count; i++)
            {
                panels[i].gameObject.SetActive(false);
                if (i >= resultData.results.Count)
                {
                    continue;
                }
                ResultData result2 = resultData.results[i];
                if (result2.user.master != null)
                {
                    // A null placeholder marks this leader for a cut-in sprite; OnBattleStartReady
                    // fills it once the bundle is loaded.
                    cutinSprites[result2.user.leader] = null;
                    loader.Add($"cutin_char/{result2.user.leader}");
                }
                foreach (int item2 in result2.user.skill_se)
                {
                    loader.Add("se/" + item2.ToString());
                }
                panels[i].SetAsset(loader, result2.user, result2.npc);
                activePanel.Add(panels[i]);
                // Voices are queued only when both leader and voice are nonzero. StartBattle
                // checks the same condition when it looks them up.
                if (result2.user.leader != 0 && result2.user.voice != 0)
                {
                    string key = $"{result2.user.leader}_{result2.user.voice:000}";
                    voiceList[key] = null;
                    loader.Add("voice/" + key);
                }
                if (result2.npc.leader != 0 && result2.npc.voice != 0)
                {
                    string key2 = $"{result2.npc.leader}_{result2.npc.voice:000}";
                    voiceList[key2] = null;
                    loader.Add("voice/" + key2);
                }
            }
            foreach (TicketData ticket in this.battleData.tickets)
            {
                this.ticketAsset.AddAsset(loader, ticket.mid);
            }
            // Replaces the onLoad handler so that completion of this second load goes to
            // OnLoadMainAsset.
            EventDelegate.Set(loader.onLoad, OnLoadMainAsset);
            loader.Load(true);
        }

        private void OnLoadMainAsset()
        {
            loadDone = true;
            OnBattleStartReady();
        }

        private void OnSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
        {
            // Spine events beyond the number of loaded start SEs play nothing.
            if (seIndex < start_se.Count)
            {
                MonoSingleton<SoundManager>.instance.PlaySE(start_se[seIndex]);
                seIndex++;
            }
        }

        private void OnSpineFinished(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            // Switches the opening to its looping animation so it stays visible while loading
            // continues.
            spine.SetAnimation("multi_battlestart_loop", loop: true);
            animDone = true;
            OnBattleStartReady();
        }

        private void OnBattleStartReady()
        {
            // Runs only once both the main load and the opening animation are done. Whichever
            // finishes first calls in here and does nothing.
            if (loadDone && animDone)
            {
                // Keys are copied to an array because the loop writes dictionary values while
                // iterating.
                string[] array = this.voiceList.Keys.ToArray();
                foreach (string text in array)
                {
                    this.voiceList[text] = (this.loader.LoadObject("voice/" + text, text) as AudioClip);
                }
                ticketAsset.LoadAsset(loader);
                // The cut-in skeleton is loaded once from "cutin_motion/2" and reused by every
                // cut-in in OnAbility.
                cutinAsset = new SpineUtility.SpineAssetDirect("cutin_motion/2", "motion");
                cutinAsset = SpineUtility.Load(cutinAsset, loader);
                List<long> list = new List<long>(cutinSprites.Keys);
                string name;
                foreach (long item in list)
                {
                    name = "cutin_char/" + item;
                    Texture2D texture2D = loader.LoadObject(name, "char.png") as Texture2D;
                    if (texture2D != null)
                    {
                        // The sprite covers the whole texture, with a centred pivot and 1 pixel
                        // per unit.
                        cutinSprites[item] = Sprite.Create(texture2D, new Rect(0f, 0f, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f), 1f, 0u, SpriteMeshType.Tight);
                    }
                }
                this.spine.gameObject.SetActive(false);
                battleCount = 0;
                seIndex = 0;
                upperMask.SetActive(false);
                SetBackground(resultData.background.ToString());
                // Each shown panel gets values 10 higher than the previous one: panel 0 gets 10
                // and 100, and panel 1 gets 20 and 110.
                int num = 10;
                int num2 = 100;
                for (int j = 0; j < activePanel.Count; j++)
                {
                    if (j < resultData.results.Count)
                    {
                        activePanel[j].gameObject.SetActive(true);
                        activePanel[j].Init(loader, num, num2);
                        num += 10;
                        num2 += 10;
                    }
                }
                // With no active panels, the cut-ins and the battle are skipped and the win or
                // lose animation starts. Invoke looks methods up by name, so renaming StartCutin,
                // StartBattle, BattleEnd, OnBattleFinished or Result would stop these delayed
                // calls.
                if (activePanel.Count > 0)
                {
                    Invoke("StartCutin", 1f);
                }
                else
                {
                    Invoke("BattleEnd", 1f);
                }
            }
        }

        private void StartCutin()
        {
            // Steps through the panels one at a time. Each cut-in ends in OnCompleteCutin, which
            // increments battleCount and calls back here; after the last panel, the battle starts
            // one second later.
            if (battleCount < activePanel.Count)
            {
                activePanel[battleCount].StartAbility(OnAbility);
            }
            else
            {
                Invoke("StartBattle", 1f);
            }
        }

        private void OnAbility()
        {
            // Panels with no player data or no master skip straight to OnCompleteCutin, so the
            // cut-in chain still advances.
            MemberData pData = activePanel[battleCount].p_data;
            if (pData != null && pData.master != null)
            {
                skill_se.Clear();
                skillSeIndex = 0;
                foreach (int item in pData.skill_se)
                {
                    skill_se.Add(loader.LoadObject("se/" + item.ToString(), item.ToString()) as AudioClip);
                }
                this.spine.gameObject.SetActive(true);
                this.spine.Create(cutinAsset);
                this.spine.sortingOrder = 1;
                Sprite value = null;
                cutinSprites.TryGetValue(pData.leader, out value);
                if (value != null)
                {
                    // The leader's sprite becomes the attachment of both the "illust" and
                    // "illust_add" slots of the cut-in skeleton.
                    SpriteAttachmentLoader spriteAttachmentLoader = new SpriteAttachmentLoader(value, Shader.Find("Spine/SkeletonGhost"));
                    Spine.RegionAttachment attachment = spriteAttachmentLoader.NewRegionAttachment(null, value.name, string.Empty);
                    this.spine.skeletonAnimation.skeleton.FindSlot("illust").Attachment = attachment;
                    this.spine.skeletonAnimation.skeleton.FindSlot("illust_add").Attachment = attachment;
                }
                // The animation name comes from the player data. If no track entry results, the
                // cut-in ends at once.
                TrackEntry trackEntry = this.spine.SetAnimation(pData.anime, loop: false);
                if (trackEntry != null)
                {
                    trackEntry.Event += OnEventCutin;
                    trackEntry.Complete += OnCompleteCutin;
                }
                else
                {
                    OnCompleteCutin(null, 0, 0);
                }
            }
            else
            {
                OnCompleteCutin(null, 0, 0);
            }
        }

        private void OnEventCutin(Spine.AnimationState state, int trackIndex, Spine.Event e)
        {
            // Ignores events that arrive after the last cut-in has completed.
            if (battleCount >= activePanel.Count)
            {
                return;
            }
            MemberData pData = activePanel[battleCount].p_data;
            if (pData != null)
            {
                // Event names drive the overlay: "se" plays the next skill SE, and the IN and OUT
                // pairs show and hide the user name and the ability labels.
                switch (e.ToString())
                {
                    case "se":
                        if (skillSeIndex < skill_se.Count)
                        {
                            MonoSingleton<SoundManager>.instance.PlaySE(this.skill_se[skillSeIndex]);
                            skillSeIndex++;
                        }
                        break;
                    case "IN_txt_username":
                        this.nameLabel.gameObject.SetActive(true);
                        this.nameLabel.text = pData.uname;
                        break;
                    case "OUT_txt_username":
                        this.nameLabel.gameObject.SetActive(false);
                        break;
                    case "IN_txt_ability":
                        this.skillLabel.gameObject.SetActive(true);
                        this.infoLabel.gameObject.SetActive(true);
                        if (pData.master != null)
                        {
                            this.skillLabel.text = pData.master.name;
                            this.infoLabel.text = pData.master.info;
                        }
                        else
                        {
                            this.skillLabel.text = string.Empty;
                            this.infoLabel.text = string.Empty;
                        }
                        break;
                    case "OUT_txt_ability":
                        this.skillLabel.gameObject.SetActive(false);
                        this.infoLabel.gameObject.SetActive(false);
                        break;
                }
            }
        }

        private void OnCompleteCutin(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            this.spine.gameObject.SetActive(false);
            this.nameLabel.gameObject.SetActive(false);
            this.skillLabel.gameObject.SetActive(false);
            this.infoLabel.gameObject.SetActive(false);
            // The cursor is hidden on the current panel before battleCount moves on to the next
            // one.
            activePanel[battleCount].HideCursor();
            battleCount++;
            StartCutin();
        }

        private void StartBattle()
        {
            battleCount = 0;
            for (int i = 0; i < activePanel.Count; i++)
            {
                // This local resultData hides the field of the same name; results[i] pairs with
                // activePanel[i].
                ResultData resultData = this.resultData.results[i];
                AudioClip value = null;
                AudioClip value2 = null;
                if (resultData.user.leader != 0 && resultData.user.voice != 0)
                {
                    // Uses the same key format as OnActive, so only voices that were queued there
                    // are found.
                    voiceList.TryGetValue($"{resultData.user.leader}_{resultData.user.voice:000}", out value);
                }
                if (resultData.npc.leader != 0 && resultData.npc.voice != 0)
                {
                    voiceList.TryGetValue($"{resultData.npc.leader}_{resultData.npc.voice:000}", out value2);
                }
                // All panels battle at once, and each one reports completion through OnReady.
                activePanel[i].StartBattle(resultData.win, value, value2, OnReady);
            }
        }

        private void OnReady()
        {
            battleCount++;
            if (battleCount >= activePanel.Count)
            {
                // Fades out only after every active panel has reported ready.
                FadeOut(1f, 1f, OnFadeOut);
            }
        }

        private void OnFadeOut()
        {
            foreach (BattlePanel item in activePanel)
            {
                item.IdleBattle();
            }
            BattleData.BattleDirection battleDirection = null;
            string uid = MonoSingleton<DataManager>.instance.playerData.uid;
            // The local player's direction comes from the first result whose user uid matches.
            // Without a match, ExecuteBattle is skipped and OnBattleFinished runs one second
            // later.
            foreach (ResultData result in resultData.results)
            {
                if (result.user.uid == uid)
                {
                    battleDirection = result.direct;
                    break;
                }
            }
            if (battleDirection != null)
            {
                ExecuteBattle(battleDirection);
            }
            else
            {
                Invoke("OnBattleFinished", 1f);
            }
        }

        public override void OnBattleFinished()
        {
            FadeIn(1f, 1f, OnFadeIn);
        }

        private void OnFadeIn()
        {
            battleCount = 0;
            float num = 0f;
            foreach (BattlePanel item in activePanel)
            {
                // End animations are staggered by 0.2 seconds: the first three panels start at 0,
                // 0.2 and 0.4. Each panel reports through OnDead.
                item.EndBattle(num, OnDead);
                num += 0.2f;
            }
        }

        private void OnDead()
        {
            battleCount++;
            if (battleCount >= activePanel.Count)
            {
                Invoke("BattleEnd", 0.4f);
            }
        }

        private void BattleEnd()
        {
            skipMask.SetActive(true);
            string bundleFileName;
            if (resultData.win)
            {
                bundleFileName = "battle/result/win_2";
                // win{4:00} formats to "win04", so a win plays "win04_in" and then "win04_loop"; a
                // loss plays "lose01_in" and then "lose01_loop".
                animName = $"win{4:00}";
            }
            else
            {
                bundleFileName = "battle/result/lose_2";
                animName = "lose01";
            }
            this.spine.gameObject.SetActive(true);
            this.spine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect(bundleFileName, "skeleton"), this.loader));
            this.spine.sortingOrder = 1;
            TrackEntry trackEntry = this.spine.SetAnimation(animName + "_in", loop: false);
            if (trackEntry != null)
            {
                trackEntry.Complete += OnResultSpineFinished;
            }
            else
            {
                OnResultSpineFinished(null, 0, 0);
            }
        }

        private void OnResultSpineFinished(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            this.spine.SetAnimation(animName + "_loop", loop: true);
            // Result runs two seconds into the loop, unless OnPressSkip cancels that delay and
            // calls Result at once.
            Invoke("Result", 2f);
        }

        public void OnPressSkip()
        {
            CancelInvoke("Result");
            Result();
        }

        private void Result()
        {
            // Cut-in sprites and their textures are destroyed first. The dictionary is cleared
            // last because the key loop below still needs the leader ids to unload their bundles.
            foreach (Sprite value in cutinSprites.Values)
            {
                if (value != null)
                {
                    if (value.texture != null)
                    {
                        UnityEngine.Object.DestroyImmediate(value.texture, true);
                    }
                    UnityEngine.Object.DestroyImmediate(value);
                }
            }
            foreach (long key in cutinSprites.Keys)
            {
                loader.Unload("cutin_char/" + key);
            }
            cutinSprites.Clear();
            this.skipMask.SetActive(false);
            if (resultData.bgm != 0)
            {
                MonoSingleton<SoundManager>.instance.UnRegistBGM(resultData.bgm.ToString());
            }
            // Restores the header hidden in OnActive before switching to the result content.
            MonoSingleton<SceneManager>.instance.ShowHeader();
            SetContent(CONTENT.BATTLERESULT, null);
        }

        public void SetBackground(string id)
        {
            // The widget takes the background texture's size. basescale.txt in the same bundle
            // sets a uniform scale clamped to 0.5–4, so a value of 6 gives a scale of 4.
            bgTexture.mainTexture = (loader.LoadObject("battle_bg/battle_bg_" + id, "bg.png") as Texture2D);
            if (bgTexture.mainTexture != null)
            {
                bgTexture.width = bgTexture.mainTexture.width;
                bgTexture.height = bgTexture.mainTexture.height;
            }
            TextAsset textAsset = loader.LoadObject("battle_bg/battle_bg_" + id, "basescale.txt") as TextAsset;
            if (textAsset != null)
            {
                float num = Mathf.Clamp(float.Parse(textAsset.text), 0.5f, 4f);
                bgTexture.transform.localScale = new Vector3(num, num, 1f);
            }
        }

        private void FadeOut(float fade, float alpha = 1f, EventDelegate.Callback callback = null)
        {
            // FadeOut runs only while the overlay is hidden, and FadeIn only while it is shown. A
            // call made in the wrong state does nothing, and its callback is never called.
            if (!this.tween.gameObject.activeSelf)
            {
                fadeCallback = callback;
                this.tween.gameObject.SetActive(true);
                // A zero or negative duration sets the alpha at once and calls the callback
                // synchronously.
                if (fade > 0f)
                {
                    this.tween.duration = fade;
                    this.tween.from = 0f;
                    this.tween.to = alpha;
                    EventDelegate.Set(this.tween.onFinished, OnFadeOutFinished);
                    this.tween.ResetToBeginning();
                    this.tween.PlayForward();
                }
                else
                {
                    this.tween.value = alpha;
                    OnFadeOutFinished();
                }
            }
        }

        private void OnFadeOutFinished()
        {
            if (fadeCallback != null)
            {
                fadeCallback();
            }
        }

        private void FadeIn(float fade, float alpha = 1f, EventDelegate.Callback callback = null)
        {
            if (this.tween.gameObject.activeSelf)
            {
                fadeCallback = callback;
                if (fade > 0f)
                {
                    this.tween.duration = fade;
                    this.tween.from = alpha;
                    this.tween.to = 0f;
                    EventDelegate.Set(this.tween.onFinished, OnFadeInFinished);
                    this.tween.ResetToBeginning();
                    this.tween.PlayForward();
                }
                else
                {
                    this.tween.value = 0f;
                    OnFadeInFinished();
                }
            }
        }

        private void OnFadeInFinished()
        {
            // Hiding the overlay after fading in lets the next FadeOut start.
            this.tween.gameObject.SetActive(false);
            if (fadeCallback != null)
            {
                fadeCallback();
            }
        }

        public override void OnInActive()
        {
            // Releases the per-battle clips, the static cut-in skeleton and the cut-in textures,
            // resets the spine object if one was created, and resets each panel used in this
            // battle.
            this.voiceList.Clear();
            this.start_se.Clear();
            this.skill_se.Clear();
            cutinAsset = null;
            foreach (Sprite value in cutinSprites.Values)
            {
                if (value != null && value.texture != null)
                {
                    UnityEngine.Object.DestroyImmediate(value.texture, true);
                }
            }
            cutinSprites.Clear();
            if (this.spine.created)
            {
                this.spine.Reset();
            }
            foreach (var panel in this.activePanel)
            {
                panel.Reset();
            }
            this.activePanel.Clear();
        }
    }
}
