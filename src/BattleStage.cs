using System;
using System.Collections;
using System.Collections.Generic;

public class BattleStage : UnityEngine.MonoBehaviour
{
    public delegate void InvokeDelegate();

    /// <summary>
    /// Waits are in seconds, measured on scaled time through Invoke.
    /// </summary>
    private static float TARGETCURSORWAIT = 0.3f;

    private static float SKILLWAIT = 0.2f;

    private static float ARIAWAIT = 0.5f;

    private static float ZOOMOUTWAIT = 0.7f;

    private static float NEXTACTIONWAIT = 0.2f;

    private static int AREASORTORDER = 500;

    private BattleAnimation battle;

    private BattleData.BattleParam battleparam;

    private BattleData.BattleAction currentaction;

    private BattleData.BattleAction nextaction;

    private int stageEffect;

    private int areaAnim;

    private int areaEffect;

    private int actionIndex;

    private int areaSeIndex;

    private int swapSeIndex;

    private bool enableSkip;

    private bool enableSkipTurn;

    private bool sourceAction;

    private bool targetAction;

    private bool is_aria;

    private bool is_attack;

    private bool is_shaked;

    private bool is_dying;

    private bool is_finwait;

    private bool is_whiteout;

    private BattleCharacter current;

    private bool showText;

    private bool changeColor;

    public FlashEffect flashEffect;

    public bool isSkip;

    public float skipDelay;

    private static readonly UnityEngine.Color charColor = new UnityEngine.Color(0.4f, 0.4f, 0.4f, 1f);

    private static readonly UnityEngine.Color auraColor = new UnityEngine.Color(0.2f, 0.2f, 0.2f, 0.5f);

    private float currentScale = 1f;

    public void Setup()
    {
        this.currentScale = 1f;
    }

    public bool Init()
    {
        this.actionIndex = 0;
        this.enableSkip = true;
        this.enableSkipTurn = true;
        this.isSkip = false;
        this.skipDelay = 0f;
        this.currentaction = this.battle.curret_action;
        if (this.currentaction != null)
        {
            this.battleparam = this.currentaction.prms[this.actionIndex];
            this.nextaction = this.battle.NextAction();
            // Init returns false when there is no current action, and OnStateEnter then does
            // nothing.
            this.current = (!this.currentaction.is_player) ? this.battle.enemies[this.currentaction.index] : this.battle.players[this.currentaction.index];
            return true;
        }
        return false;
    }

    public void OnStateEnter(BattleAnimation _battle)
    {
        this.battle = _battle;
        if (!this.Init())
        {
            return;
        }
        this.is_aria = false;
        this.is_attack = false;
        this.is_dying = false;
        this.is_finwait = false;
        this.is_whiteout = false;
        this.changeColor = false;
        this.stageEffect = this.currentaction.stageEffect;
        this.areaAnim = this.currentaction.areaAnim;
        this.areaEffect = this.currentaction.areaEffect;
        using (Dictionary<int, BattleCharacter>.ValueCollection.Enumerator enumerator = this.battle.players.Values.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                BattleCharacter current = enumerator.Current;
                // Blend time is cleared for everyone, so motion changes snap until a handler sets
                // a mix again.
                current.defaultMix = 0f;
            }
        }
        using (Dictionary<int, BattleCharacter>.ValueCollection.Enumerator enumerator2 = this.battle.enemies.Values.GetEnumerator())
        {
            while (enumerator2.MoveNext())
            {
                BattleCharacter current2 = enumerator2.Current;
                current2.defaultMix = 0f;
            }
        }
        this.ShowTitle(this.currentaction.phase);
    }

    private void ShowTitle(int id)
    {
        // When no title plays, the flow continues at once without the start sound.
        if (this.battle.titleEffect.Play(id, new BattleTitleEffect.TitleEffectFinished(this.TitleEffectFinished)))
        {
            this.battle.PlaySE(BattleAnimation.SEID.BATTLE_START);
        }
        else
        {
            this.TitleEffectFinished(id);
        }
    }

    public void TitleEffectFinished(int id)
    {
        this.current.is_cursor = true;
        this.current.SetMotion(CHRANIM.AIM, false, new BattleCharacter.EvtDelegate(this.OnAriaStartEvent), null, false);
        this.current.AddMotion(CHRANIM.AIM_LOOP, true, 0f, null, null);
        this.current.Step(true);
        this.invoke(new BattleStage.InvokeDelegate(this.ActiveCursorWait), 0.2f);
    }

    private void ActiveCursorWait()
    {
        // A dead, suspended actor is put back into WAIT before acting.
        if (this.current.is_die && this.current.is_suspend)
        {
            this.DelayWakeup(this.current);
        }
        // A swap effect plays first, and the roulette follows when it completes.
        if (this.currentaction.swap != null)
        {
            this.swapSeIndex = 0;
            this.current.PlayUpperEffect(BattleData.ATTACKTYPE.DEBUFF, this.currentaction.swap, new BattleCharacter.EvtDelegate(this.OnSlotEffectEvent), new BattleCharacter.CmpDelegate(this.OnSlotEffectComplete), null);
        }
        else
        {
            this.PlaySlot();
        }
    }

    private void OnSlotEffectEvent(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param, Spine.Event e)
    {
        string text = e.ToString();
        if (text != null)
        {
            switch (text)
            {
                case "se":
                    // Swap sounds are used in list order, one per "se" event. A zero entry is
                    // silent but still advances, and extra events past the list are ignored.
                    if (this.swapSeIndex < this.currentaction.swap_se.Count)
                    {
                        int id = this.currentaction.swap_se[this.swapSeIndex];
                        if (id != 0)
                        {
                            this.battle.PlaySE(id);
                        }
                        this.swapSeIndex++;
                    }
                    break;
            }
        }
    }

    private void OnSlotEffectComplete(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param)
    {
        this.PlaySlot();
    }

    private void PlaySlot()
    {
        // The roulette runs only when enabled and slotID is non-negative. Otherwise the flow
        // continues at once.
        if (this.battle.enableSlot && this.currentaction.slotID >= 0)
        {
            this.SetColor();
            List<int> list = this.current.Data.slot;
            if (this.currentaction.slot != null)
            {
                // The action's own slot list, when given, replaces the character's default.
                list = this.currentaction.slot;
            }
            List<BattleSlot.SkillData> list2 = new List<BattleSlot.SkillData>();
            using (List<int>.Enumerator enumerator = list.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    int current = enumerator.Current;
                    MasterData.Skill2 skill = MonoSingleton<DataManager>.instance.GetSkill2(current);
                    if (skill != null)
                    {
                        list2.Add(new BattleSlot.SkillData(skill));
                    }
                    else
                    {
                        // null stays in the list so positions still line up with slotID.
                        list2.Add(null);
                    }
                }
            }
            this.battle.slot.StartSlot(this.battle, new BattleSlot.SlotDelegate(this.OnSlotFinished), list2, this.currentaction.slotID, this.current);
        }
        else
        {
            this.OnSlotFinished();
        }
    }

    private void OnSlotFinished()
    {
        this.current.ShowAbilityEffect(this.currentaction.actType, new BattleAbility.OnFinished(this.PlayEffect), 0f);
    }

    private void PlayEffect()
    {
        // stageEffect 1 zooms in and dims others, 2 plays a cut-in, and any other value goes
        // straight to the skill. Each calls PlaySkill when done.
        if (this.stageEffect == 1)
        {
            this.battle.stageEffect.ZoomIn(new StageEffect.ZoomInDelegate(this.PlaySkill), this.current, 0.2f, 0f);
            this.SetColor();
        }
        else if (this.stageEffect == 2)
        {
            this.battle.StartCutin(new BattleCutin.CutinDelegate(this.PlaySkill), this.current, this.currentaction.cutin);
            this.ClearColor();
        }
        else
        {
            this.PlaySkill();
            this.ClearColor();
        }
    }

    private void SetColor()
    {
        // Dimming applies once per action. changeColor keeps repeated calls from re-fading the
        // stage.
        if (!this.changeColor)
        {
            using (Dictionary<int, BattleCharacter>.ValueCollection.Enumerator enumerator = this.battle.players.Values.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    BattleCharacter current = enumerator.Current;
                    if (current == this.current)
                    {
                        current.SetColor(UnityEngine.Color.white, UnityEngine.Color.white, 1f, 0.1f, 0f);
                    }
                    else
                    {
                        // Everyone but the actor is darkened and the aura is faded, which puts the
                        // actor in focus.
                        current.SetColor(BattleStage.charColor, BattleStage.auraColor, 0.25f, 0.1f, 0f);
                    }
                }
            }
            using (Dictionary<int, BattleCharacter>.ValueCollection.Enumerator enumerator2 = this.battle.enemies.Values.GetEnumerator())
            {
                while (enumerator2.MoveNext())
                {
                    BattleCharacter current2 = enumerator2.Current;
                    if (current2 == this.current)
                    {
                        current2.SetColor(UnityEngine.Color.white, UnityEngine.Color.white, 1f, 0.1f, 0f);
                    }
                    else
                    {
                        current2.SetColor(BattleStage.charColor, BattleStage.auraColor, 0.25f, 0.1f, 0f);
                    }
                }
            }
            this.battle.stageEffect.Fade(false, 0.1f);
            this.changeColor = true;
        }
    }

    private void ClearColor()
    {
        if (this.changeColor)
        {
            using (Dictionary<int, BattleCharacter>.ValueCollection.Enumerator enumerator = this.battle.players.Values.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    BattleCharacter current = enumerator.Current;
                    // Dead characters go back to the dead tint, not white.
                    current.SetColor((!current.is_die) ? UnityEngine.Color.white : BattleCharacter.deadColor, UnityEngine.Color.white, 1f, 0.1f, 0f);
                }
            }
            using (Dictionary<int, BattleCharacter>.ValueCollection.Enumerator enumerator2 = this.battle.enemies.Values.GetEnumerator())
            {
                while (enumerator2.MoveNext())
                {
                    BattleCharacter current2 = enumerator2.Current;
                    current2.SetColor((!current2.is_die) ? UnityEngine.Color.white : BattleCharacter.deadColor, UnityEngine.Color.white, 1f, 0.1f, 0f);
                }
            }
            this.battle.stageEffect.Fade(true, 0.1f);
            this.changeColor = false;
        }
    }

    private void PlaySkill()
    {
        if (this.currentaction.skillID > 0)
        {
            BattleSkillInfo battleSkillInfo = (!this.current.is_player) ? this.battle.enemy_skill : this.battle.player_skill;
            battleSkillInfo.SetSkill(this.currentaction, this.current, this.battle.popupPanel);
            if (this.currentaction.success)
            {
                this.battle.PlaySE(BattleAnimation.SEID.SKILLSUCCESS);
            }
            if (this.currentaction.cancel)
            {
                this.battle.PlaySE(BattleAnimation.SEID.SKILLCANCEL);
            }
            // When already zoomed in, no extra pause is added before casting.
            if (this.battle.stageEffect.is_zoomin)
            {
                this.SkillWait();
            }
            else
            {
                this.invoke(new BattleStage.InvokeDelegate(this.SkillWait), BattleStage.SKILLWAIT);
            }
        }
        else
        {
            // A normal attack marks is_attack so CheckFinish waits for OnAttackComplete.
            this.is_attack = true;
            if (this.currentaction.voice != 0)
            {
                this.battle.PlayVoice(this.current.Data.mid, this.currentaction.voice);
            }
            this.SetTargetCursor(true);
            this.invoke(new BattleStage.InvokeDelegate(this.TargetCursorWait), BattleStage.TARGETCURSORWAIT);
        }
    }

    private void SkillWait()
    {
        this.sourceAction = true;
        this.current.SetMotion(CHRANIM.ARIA_IN, false, new BattleCharacter.EvtDelegate(this.OnAriaStartEvent), null, false);
        this.current.AddMotion(CHRANIM.ARIA_LOOP, true, 0f, null, null);
        // The plain casting sound plays only when neither the success nor the cancel sound played.
        if (!this.currentaction.success && !this.currentaction.cancel)
        {
            this.battle.PlaySE(BattleAnimation.SEID.ARIA);
        }
        if (this.currentaction.voice != 0)
        {
            this.battle.PlayVoice(this.current.Data.mid, this.currentaction.voice);
        }
        this.invoke(new BattleStage.InvokeDelegate(this.AriaWait), BattleStage.ARIAWAIT);
    }

    private void AriaWait()
    {
        this.OnAriaStartComplete(this.current, BattleCharacter.ANIMTYPE.CHARACTER, null);
    }

    private void OnAriaStartEvent(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param, Spine.Event e)
    {
        string text = e.ToString();
        if (text != null)
        {
            switch (text)
            {
                // The skill's source effect starts only on the first "source" event after casting
                // begins.
                case "source":
                    if (this.sourceAction)
                    {
                        this.current.StartSkillEffect(this.currentaction.effect);
                        this.sourceAction = false;
                    }
                    break;
            }
        }
    }

    private void OnAriaStartUnderEffectEvent(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param, Spine.Event e)
    {
        e.ToString();
    }

    private void OnAriaStartComplete(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param)
    {
        // The zoom mode holds the zoomed shot briefly before zooming out.
        if (this.stageEffect == 1)
        {
            this.invoke(new BattleStage.InvokeDelegate(this.OnZoomOutWait), BattleStage.ZOOMOUTWAIT);
        }
        else
        {
            this.OnZoomOut();
        }
    }

    private void OnZoomOutWait()
    {
        this.battle.stageEffect.ZoomOut(new StageEffect.ZoomInDelegate(this.OnZoomOut), 0.07f, 0f);
    }

    private void OnZoomOut()
    {
        this.ClearColor();
        this.sourceAction = true;
        this.targetAction = true;
        // These predictions run only on the last action of the turn. Each opposing character stays
        // alive unless already dead, and any target whose hp minus value is zero or less counts as
        // dying. For example, hp 30 hit for 30 gives 0, so is_alive becomes false.
        if (this.nextaction == null)
        {
            Dictionary<int, BattleCharacter> dictionary = (!this.current.is_player) ? this.battle.players : this.battle.enemies;
            using (Dictionary<int, BattleCharacter>.ValueCollection.Enumerator enumerator = dictionary.Values.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    BattleCharacter current = enumerator.Current;
                    current.is_alive = !current.is_die;
                }
            }
            foreach (BattleData.BattleTarget current2 in this.battleparam.target)
            {
                BattleCharacter battleCharacter = (!current2.is_player) ? this.battle.enemies[current2.index] : this.battle.players[current2.index];
                if (battleCharacter.Data.hp - current2.value <= 0)
                {
                    battleCharacter.is_alive = false;
                }
            }
        }
        this.is_aria = true;
        if (this.areaEffect == 0)
        {
            this.SetTargetCursor(true);
        }
        this.invoke(new BattleStage.InvokeDelegate(this.TargetCursorWait), BattleStage.TARGETCURSORWAIT);
    }

    private void TargetCursorWait()
    {
        if (this.currentaction.skillID > 0)
        {
            // An actor that is already dead plays its cast and then falls again, instead of taking
            // the normal cast path.
            if (this.current.is_die)
            {
                this.current.SetMotion(CHRANIM.ARIA, false, new BattleCharacter.EvtDelegate(this.OnAriaEvent), new BattleCharacter.CmpDelegate(this.OnAriaComplete), false);
                this.current.AddMotion(CHRANIM.DEAD, false, 0f, new BattleCharacter.EvtDelegate(this.OnDeadMotionEventDefault), new BattleCharacter.CmpDelegate(this.OnDeadMotionCompleteDefault));
                this.current.died = true;
            }
            else
            {
                this.AriaTarget();
            }
        }
        else
        {
            // If the first target can't be resolved (an empty list or a missing index), the
            // exception drops through to an attack in place without moving.
            try
            {
                if (this.currentaction.motion.move == 1)
                {
                    BattleData.BattleTarget battleTarget = this.battleparam.target[0];
                    BattleCharacter battleCharacter = (!battleTarget.is_player) ? this.battle.enemies[battleTarget.index] : this.battle.players[battleTarget.index];
                    // Draw-order changes during the approach are undone in CheckFinish whenever
                    // motion.move is 1.
                    this.battle.sortOrder = true;
                    // Move returns the time the approach takes, and the attack motion starts only
                    // after it.
                    this.invoke(new BattleStage.InvokeDelegate(this.AttackTarget), this.current.Move(battleCharacter));
                }
                else
                {
                    this.AttackTarget();
                }
            }
            catch (Exception)
            {
                this.AttackTarget();
            }
        }
    }

    private void AttackTarget()
    {
        this.sourceAction = true;
        this.targetAction = true;
        this.current.SetMotion(CHRANIM.ATTACK, false, new BattleCharacter.EvtDelegate(this.OnAttackEvent), new BattleCharacter.CmpDelegate(this.OnAttackComplete), true);
        this.current.AddMotion(CHRANIM.WAIT, true, 0f, null, null);
    }

    private void OnAttackEvent(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param, Spine.Event e)
    {
        string text = e.ToString();
        if (text != null)
        {
            bool flag;
            switch (text)
            {
                case "source":
                    if (this.sourceAction)
                    {
                        this.sourceAction = false;
                    }
                    break;
                case "target":
                    if (this.targetAction)
                    {
                        flag = false;
                        using (List<BattleData.BattleTarget>.Enumerator enumerator = this.battleparam.target.GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                BattleData.BattleTarget current = enumerator.Current;
                                BattleCharacter battleCharacter = (!current.is_player) ? this.battle.enemies[current.index] : this.battle.players[current.index];
                                // If the attacker is among its own targets, the effect isn't
                                // started on the "target" event. targetAction stays set, so
                                // OnAttackComplete starts it after the motion ends.
                                if (battleCharacter == this.current)
                                {
                                    flag = true;
                                    break;
                                }
                            }
                        }
                        if (!flag)
                        {
                            this.StartTargetEffect();
                            this.targetAction = false;
                        }
                    }
                    break;
            }
        }
    }

    private void OnAttackComplete(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param)
    {
        this.current.OnCompleteEvent();
        this.is_attack = false;
        if (this.targetAction)
        {
            this.StartTargetEffect();
            this.targetAction = false;
        }
        if (this.currentaction.motion.move == 1)
        {
            // The actor returns to its place, or steps back, before completion is checked. The
            // returned duration is the wait.
            this.invoke(new BattleStage.InvokeDelegate(this.CheckFinish), this.current.Move(null));
        }
        else
        {
            this.invoke(new BattleStage.InvokeDelegate(this.CheckFinish), this.current.Step(false));
        }
    }

    private void AriaTarget()
    {
        this.sourceAction = true;
        this.targetAction = true;
        // SKIP needs no motion and goes straight to the completion handling.
        if (this.currentaction.motion.type == BattleData.MOTIONTYPE.SKIP)
        {
            this.OnAriaComplete(this.current, BattleCharacter.ANIMTYPE.CHARACTER, null);
        }
        else if (this.currentaction.motion.type == BattleData.MOTIONTYPE.MAGIC)
        {
            this.current.SetMotion(CHRANIM.ARIA, false, new BattleCharacter.EvtDelegate(this.OnAriaEvent), new BattleCharacter.CmpDelegate(this.OnAriaComplete), true);
            this.current.AddMotion(CHRANIM.WAIT, true, 0f, null, null);
            this.battle.PlaySE(BattleAnimation.SEID.SKILL);
        }
        else
        {
            this.current.SetMotion(CHRANIM.ATTACK, false, new BattleCharacter.EvtDelegate(this.OnAriaEvent), new BattleCharacter.CmpDelegate(this.OnAriaComplete), true);
            this.current.AddMotion(CHRANIM.WAIT, true, 0f, null, null);
        }
    }

    private void OnAriaEvent(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param, Spine.Event e)
    {
        string text = e.ToString();
        if (text != null)
        {
            bool flag;
            switch (text)
            {
                case "source_out":
                    if (this.sourceAction)
                    {
                        // The source effect ends at "source_out", or on completion if that event
                        // never fires.
                        character.EndSkillEffect(this.currentaction.effect);
                        this.sourceAction = false;
                    }
                    break;
                case "target":
                    // With an area effect the targets are hit after the area animation, not at
                    // this event, so this waits for OnAreaComplete.
                    if (this.targetAction && this.areaEffect == 0)
                    {
                        flag = false;
                        using (List<BattleData.BattleTarget>.Enumerator enumerator = this.battleparam.target.GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                BattleData.BattleTarget current = enumerator.Current;
                                BattleCharacter battleCharacter = (!current.is_player) ? this.battle.enemies[current.index] : this.battle.players[current.index];
                                // A self-targeting cast defers the target effect until
                                // OnAriaComplete, so the caster's own motion isn't interrupted.
                                if (battleCharacter == this.current)
                                {
                                    flag = true;
                                    break;
                                }
                            }
                        }
                        if (!flag)
                        {
                            this.StartTargetEffect();
                            this.targetAction = false;
                        }
                    }
                    break;
            }
        }
    }

    private void OnAriaComplete(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param)
    {
        this.current.OnCompleteEvent();
        if (this.sourceAction)
        {
            character.EndSkillEffect(this.currentaction.effect);
            this.sourceAction = false;
        }
        if (this.targetAction)
        {
            if (this.areaEffect == 0)
            {
                this.StartTargetEffect();
            }
            this.targetAction = false;
        }
        this.invoke(new BattleStage.InvokeDelegate(this.AriaFinish), this.current.Step(false));
    }

    private void AriaFinish()
    {
        this.is_aria = false;
        if (this.targetAction)
        {
            // Without a zoom or area effect, a target effect not yet started is started here.
            if (this.stageEffect == 0 && this.areaEffect == 0)
            {
                this.StartTargetEffect();
            }
            this.targetAction = false;
        }
        // Time scale goes back to the battle's value once casting ends.
        UnityEngine.Time.timeScale = this.battle.timeScale;
        if (this.areaEffect != 0)
        {
            this.battle.areaEffectAnim.sortingOrder = BattleStage.AREASORTORDER;
            this.areaSeIndex = 0;
            // The effect number is formatted as two digits, so 3 becomes "03".
            Spine.TrackEntry trackEntry = this.battle.areaEffectAnim.SetArea(false, this.areaAnim, 0, this.areaEffect.ToString("00"), false);
            if (trackEntry != null)
            {
                trackEntry.Event += new Spine.AnimationState.EventDelegate(this.OnAreaEvent);
                trackEntry.Complete += new Spine.AnimationState.CompleteDelegate(this.OnAreaComplete);
            }
            else
            {
                // Without a track entry, nothing would ever call completion, so the target phase
                // starts at once.
                this.OnAreaComplete(null, 0, 0);
            }
        }
        else if (this.stageEffect != 0)
        {
            // The zoom mode waits for the cursor delay before hitting. The cut-in mode hits at
            // once.
            if (this.stageEffect == 1)
            {
                this.invoke(new BattleStage.InvokeDelegate(this.StartTargetEffect), BattleStage.TARGETCURSORWAIT);
            }
            else
            {
                this.StartTargetEffect();
            }
        }
        else
        {
            this.CheckFinish();
        }
    }

    private void OnAreaEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        string text = e.ToString();
        if (text != null)
        {
            switch (text)
            {
                case "se":
                    // Area sounds follow the same rule: one entry per "se" event, zero plays
                    // nothing but still advances, and extras are ignored.
                    if (this.areaSeIndex < this.currentaction.area_se.Count)
                    {
                        int id = this.currentaction.area_se[this.areaSeIndex];
                        if (id != 0)
                        {
                            this.battle.PlaySE(id);
                        }
                        this.areaSeIndex++;
                    }
                    break;
            }
        }
    }

    public void OnAreaComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        this.SetTargetCursor(true);
        this.invoke(new BattleStage.InvokeDelegate(this.StartTargetEffect), BattleStage.TARGETCURSORWAIT);
    }

    /// <summary>
    /// The first call in an action plays the target effects and clears enableSkip. Later calls from
    /// other paths (attack event, motion complete, area complete, AriaFinish) only re-check
    /// completion, so effects never play twice. Init sets enableSkip back to true.
    /// </summary>
    private void StartTargetEffect()
    {
        if (!this.enableSkip)
        {
            this.CheckFinish();
            return;
        }
        this.enableSkip = false;
        this.PlayTargetEffect();
    }

    private void PlayTargetEffect()
    {
        this.is_shaked = false;
        this.showText = false;
        this.is_finwait = false;
        this.is_whiteout = false;
        this.battleparam.fire = true;
        if (this.currentaction.skillID > 0)
        {
            BattleSkillInfo battleSkillInfo = (!this.current.is_player) ? this.battle.enemy_skill : this.battle.player_skill;
            battleSkillInfo.UpdateSkillInfo(this.battleparam);
        }
        if (this.battleparam.target.Count > 0)
        {
            foreach (BattleData.BattleTarget current in this.battleparam.target)
            {
                BattleCharacter battleCharacter = (!current.is_player) ? this.battle.enemies[current.index] : this.battle.players[current.index];
                // Per-target state is cleared before the new parameter is attached, so values from
                // an earlier set don't leak in.
                battleCharacter.param = null;
                battleCharacter.is_target = false;
                battleCharacter.effectfinish = false;
                battleCharacter.critical = current.critical;
                battleCharacter.endflg = current.endflg;
                battleCharacter.dmg_se = current.dmg_se;
                battleCharacter.dmg_se_index = 0;
                battleCharacter.dmg_voice = current.dmg_voice;
                battleCharacter.tra_se = null;
                battleCharacter.tra_se_index = 0;
                battleCharacter.tra_voice = 0;
                battleCharacter.transforming = false;
                battleCharacter.se_enable = false;
                battleCharacter.voice_enable = false;
                battleCharacter.param = current;
                if (current.type == BattleData.ATTACKTYPE.TRANS)
                {
                    battleCharacter.transforming = true;
                    battleCharacter.se_enable = true;
                    battleCharacter.voice_enable = true;
                    battleCharacter.tra_se = current.tra_in_se;
                    battleCharacter.tra_voice = current.tra_in_voice;
                    battleCharacter.SetTransEffect(current, new BattleCharacter.EvtDelegate(this.OnTransEvent), new BattleCharacter.CmpDelegate(this.OnTransInComplete));
                }
                else if (this.currentaction.skillID > 0)
                {
                    battleCharacter.SetSkillDamageEffect(current, new BattleCharacter.EvtDelegate(this.OnUpperEffectEvent), new BattleCharacter.CmpDelegate(this.OnUpperEffectComplete));
                }
                else
                {
                    battleCharacter.SetAttackDamageEffect(current, new BattleCharacter.EvtDelegate(this.OnUpperEffectEvent), new BattleCharacter.CmpDelegate(this.OnUpperEffectComplete));
                }
                if (battleCharacter.IsShowText())
                {
                    this.showText = true;
                }
            }
        }
        else
        {
            // With no targets, the actor shows a miss and the turn checks completion at once.
            this.current.critical = BattleData.ATTACKSTATE.MISS;
            this.current.ShowText();
            this.CheckFinish();
        }
    }

    private void OnUpperEffectEvent(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param, Spine.Event e)
    {
        string text = e.ToString();
        if (text != null)
        {
            switch (text)
            {
                case "se":
                    // Hit sounds advance per "se" event. The damage voice plays on every "se"
                    // event, not only the first.
                    if (character.dmg_se != null && character.dmg_se_index < character.dmg_se.Count)
                    {
                        int id = character.dmg_se[character.dmg_se_index];
                        if (id != 0)
                        {
                            this.battle.PlaySE(id);
                        }
                        character.dmg_se_index++;
                    }
                    if (character.dmg_voice != 0)
                    {
                        this.battle.PlayVoice(character.Data.mid, character.dmg_voice);
                    }
                    break;
                case "noentry":
                case "dmg":
                    if (character.is_die)
                    {
                        if (character.is_revive)
                        {
                            // A revived character jumps to the last frame of DEAD and then blends
                            // into WAIT over 0.1 s, which shows it getting up without replaying
                            // the fall.
                            Spine.TrackEntry trackEntry = character.SetMotion(CHRANIM.DEAD, false, new BattleCharacter.EvtDelegate(this.OnDeadMotionEventDefault), new BattleCharacter.CmpDelegate(this.OnDeadMotionCompleteDefault), false);
                            if (trackEntry != null)
                            {
                                trackEntry.time = trackEntry.endTime;
                            }
                            character.defaultMix = 0.1f;
                            character.AddMotion(CHRANIM.WAIT, true, 0f, null, null);
                            character.is_revive = false;
                            character.is_die = false;
                            character.died = false;
                        }
                        else if (!character.died)
                        {
                            // is_dying is set only on the last action, so the turn waits for the
                            // death motion only when nothing follows.
                            if (this.nextaction == null)
                            {
                                this.is_dying = true;
                            }
                            bool flag = false;
                            if (character.param != null)
                            {
                                BattleData.ATTACKTYPE type2 = character.param.type;
                                // Only damaging, control and DOT hits that land play the hurt
                                // motion before falling. Misses, evasions, no-damage hits and
                                // other types fall straight away.
                                if (type2 == BattleData.ATTACKTYPE.DAMAGE || type2 == BattleData.ATTACKTYPE.CTRL || type2 == BattleData.ATTACKTYPE.DOT)
                                {
                                    switch (character.critical)
                                    {
                                        case BattleData.ATTACKSTATE.EVADE:
                                        case BattleData.ATTACKSTATE.MISS:
                                        case BattleData.ATTACKSTATE.NODMG:
                                            break;
                                        default:
                                            character.SetMotion(CHRANIM.DAMAGE, false, null, null, false);
                                            character.AddMotion(CHRANIM.DEAD, false, 0f, new BattleCharacter.EvtDelegate(this.OnDeadMotionEvent), new BattleCharacter.CmpDelegate(this.OnDeadMotionComplete));
                                            flag = true;
                                            break;
                                    }
                                }
                            }
                            if (!flag)
                            {
                                character.SetMotion(CHRANIM.DEAD, false, new BattleCharacter.EvtDelegate(this.OnDeadMotionEvent), new BattleCharacter.CmpDelegate(this.OnDeadMotionComplete), false);
                            }
                            character.died = true;
                        }
                        else
                        {
                            character.ShowText();
                        }
                    }
                    else if (!character.died && character.param != null)
                    {
                        BattleData.ATTACKTYPE type2 = character.param.type;
                        if (type2 == BattleData.ATTACKTYPE.DAMAGE || type2 == BattleData.ATTACKTYPE.CTRL || type2 == BattleData.ATTACKTYPE.DOT)
                        {
                            switch (character.critical)
                            {
                                case BattleData.ATTACKSTATE.EVADE:
                                case BattleData.ATTACKSTATE.MISS:
                                case BattleData.ATTACKSTATE.NODMG:
                                    break;
                                default:
                                    character.SetMotion(CHRANIM.DAMAGE, false, null, null, false);
                                    character.AddMotion(CHRANIM.WAIT, true, 0f, null, null);
                                    break;
                            }
                        }
                    }
                    // Shake plays once per parameter set, however many targets report damage.
                    if (!this.is_shaked && this.battleparam.shake != 0)
                    {
                        this.is_shaked = true;
                        this.battle.stageEffect.Shake(0f);
                    }
                    break;
                case "num":
                    character.UpdateHPBar(-1f, 0f);
                    character.ShowText();
                    break;
            }
        }
    }

    private void OnTransEvent(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param, Spine.Event e)
    {
        string text = e.ToString();
        if (text != null)
        {
            switch (text)
            {
                case "se":
                    // se_enable and voice_enable allow one sound and one voice per transform
                    // phase. Each phase (in, loop, out) turns them back on along with its own
                    // lists.
                    if (character.se_enable)
                    {
                        character.se_enable = false;
                        if (character.tra_se != null && character.tra_se_index < character.tra_se.Count)
                        {
                            int id = character.tra_se[character.tra_se_index];
                            if (id != 0)
                            {
                                this.battle.PlaySE(id);
                            }
                            character.tra_se_index++;
                        }
                    }
                    break;
                case "voice":
                    if (character.voice_enable)
                    {
                        character.voice_enable = false;
                        if (character.tra_voice != 0)
                        {
                            this.battle.PlayVoice(character.Data.mid, character.tra_voice);
                        }
                    }
                    break;
            }
        }
    }

    private void OnTransInComplete(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param)
    {
        character.se_enable = true;
        character.voice_enable = true;
        character.tra_se = character.param.tra_loop_se;
        character.tra_voice = character.param.tra_loop_voice;
        character.SetMotion(CHRANIM.TRANS_LOOP, true, new BattleCharacter.EvtDelegate(this.OnTransEvent), null, false);
        // All transforming targets share one whiteout. Only the first to finish its in-phase
        // starts the fade.
        if (!this.is_whiteout)
        {
            this.is_whiteout = true;
            this.flashEffect.PlayFadeOut(0.4f, 1f, new Action(this.OnFadeOut));
        }
    }

    private void OnFadeOut()
    {
        this.invoke(new BattleStage.InvokeDelegate(this.OnWhiteOuntEnd), 1f);
    }

    /// <summary>
    /// Stage, background, music, scale and position changes are applied while the screen is white,
    /// which hides the jump, and then the screen fades back in.
    /// </summary>
    private void OnWhiteOuntEnd()
    {
        foreach (BattleData.BattleTarget current in this.battleparam.target)
        {
            BattleCharacter battleCharacter = (!current.is_player) ? this.battle.enemies[current.index] : this.battle.players[current.index];
            if (current.type == BattleData.ATTACKTYPE.TRANS)
            {
                battleCharacter.se_enable = true;
                battleCharacter.voice_enable = true;
                battleCharacter.tra_se = battleCharacter.param.tra_out_se;
                battleCharacter.tra_voice = battleCharacter.param.tra_out_voice;
                battleCharacter.SetMotion(CHRANIM.TRANS_OUT, false, new BattleCharacter.EvtDelegate(this.OnTransEvent), new BattleCharacter.CmpDelegate(this.OnTransOutComplete), false);
                if (battleCharacter.param.c_scale != 0f)
                {
                    battleCharacter.SetScale(battleCharacter.param.c_scale);
                }
            }
        }
        // s_scale 0 means no change. An equal scale is skipped to avoid a redundant resize.
        if (this.battleparam.s_scale != 0f && this.battleparam.s_scale != this.currentScale)
        {
            this.battle.SetStageScale(this.battleparam.s_scale);
            this.currentScale = this.battleparam.s_scale;
        }
        if (this.battleparam.bgm != 0)
        {
            this.battle.PlayBgm(this.battleparam.bgm);
        }
        if (this.battleparam.bgid != 0)
        {
            this.battle.SetBackground(this.battleparam.bgid.ToString());
        }
        if (this.battleparam.positions != null)
        {
            foreach (BattleData.BattlePosition current2 in this.battleparam.positions)
            {
                BattleCharacter battleCharacter2 = (!current2.is_player) ? this.battle.enemies[current2.index] : this.battle.players[current2.index];
                UnityEngine.Vector3 localPosition = battleCharacter2.transform.localPosition;
                // Only the height changes. The positions give y_pos, while x and z are kept.
                battleCharacter2.transform.localPosition = new UnityEngine.Vector3(localPosition.x, (float)current2.y_pos, localPosition.z);
            }
        }
        this.battle.player_skill.Reposition();
        this.battle.enemy_skill.Reposition();
        if (this.is_whiteout)
        {
            this.is_whiteout = false;
            this.flashEffect.PlayFadeIn(0.4f, 1f, null);
        }
    }

    private void OnTransOutComplete(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param)
    {
        // The transformed flag flips only when the out-phase completes, and then this target
        // counts as finished.
        character.trans = !character.trans;
        character.transforming = false;
        character.SetMotion(CHRANIM.WAIT, true, null, null, false);
        character.effectfinish = true;
        this.CheckFinish();
    }

    private void OnUpperEffectComplete(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param)
    {
        character.effectfinish = true;
        this.CheckFinish();
    }

    private void OnDeadMotionEvent(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param, Spine.Event e)
    {
        // A nonzero endflg freezes the death motion at its "dying" event. The default handler
        // below still runs.
        if (e.ToString() == "dying" && character.endflg != 0)
        {
            character.SuspendMotion(0);
        }
        this.OnDeadMotionEventDefault(character, type, param, e);
    }

    private void OnDeadMotionComplete(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param)
    {
        if (this.is_dying)
        {
            this.is_dying = false;
            this.CheckFinish();
        }
        this.OnDeadMotionCompleteDefault(character, type, param);
    }

    private void OnDeadMotionEventDefault(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param, Spine.Event e)
    {
        // PlayDead runs only for characters not suspended and marked died.
        if (e.ToString() == "dying" && !character.is_suspend && character.died)
        {
            character.PlayDead();
        }
        if (e.ToString() == "hpbar_out")
        {
            character.CheckStatusPanel();
        }
    }

    private void OnDeadMotionCompleteDefault(BattleCharacter character, BattleCharacter.ANIMTYPE type, string param)
    {
        character.CheckStatusPanel();
    }

    private void DelayWakeup(BattleCharacter character)
    {
        character.SetMotion(CHRANIM.WAIT, true, null, null, false);
    }

    private void EndBattle()
    {
        this.battle.player_skill.ClearSkill();
        this.battle.enemy_skill.ClearSkill();
    }

    private void CheckFinish()
    {
        bool flag = true;
        if (this.currentaction.motion.move == 1)
        {
            this.battle.sortOrder = false;
        }
        // The turn can't end while a final death motion, the casting phase or the attack motion is
        // still running, or while any target's effect is unfinished. With an empty target list,
        // only the three flags decide.
        if (this.is_dying)
        {
            flag = false;
        }
        if (this.is_aria)
        {
            flag = false;
        }
        if (this.is_attack)
        {
            flag = false;
        }
        foreach (BattleData.BattleTarget current in this.battleparam.target)
        {
            BattleCharacter battleCharacter = (!current.is_player) ? this.battle.enemies[current.index] : this.battle.players[current.index];
            if (!battleCharacter.effectfinish)
            {
                flag = false;
                break;
            }
        }
        // is_finwait lets this finish only once per parameter set, even though effect-complete,
        // dead-motion and attack-complete callbacks all land here. PlayTargetEffect clears it
        // again for the next set.
        if (flag && !this.is_finwait)
        {
            this.is_finwait = true;
            this.battle.sortOrder = false;
            foreach (BattleData.BattleTarget current2 in this.battleparam.target)
            {
                BattleCharacter battleCharacter2 = (!current2.is_player) ? this.battle.enemies[current2.index] : this.battle.players[current2.index];
                battleCharacter2.UpdateHPBar(-1f, 0f);
            }
            if (this.nextaction != null)
            {
                // A short pause separates actions. The last action finishes at once.
                this.invoke(new BattleStage.InvokeDelegate(this.OnEndAction), BattleStage.NEXTACTIONWAIT);
            }
            else
            {
                this.OnEndAction();
            }
        }
    }

    private void OnEndAction()
    {
        this.Finished();
    }

    private void Finished()
    {
        this.ClearColor();
        this.actionIndex++;
        // An action may hold several parameter sets, and each plays its target effects in turn.
        // Ailments apply only after the last.
        if (this.actionIndex < this.currentaction.prms.Count)
        {
            this.battleparam = this.currentaction.prms[this.actionIndex];
            // Later parameter sets go straight to PlayTargetEffect and bypass the enableSkip guard
            // in StartTargetEffect. That guard only protects the first set.
            this.PlayTargetEffect();
        }
        else
        {
            this.EndBattle();
            if (this.currentaction.ailments != null)
            {
                using (List<BattleData.Ailment>.Enumerator enumerator = this.currentaction.ailments.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        BattleData.Ailment current = enumerator.Current;
                        if (current.almt != null)
                        {
                            BattleCharacter battleCharacter = (!current.is_player) ? this.battle.enemies[current.index] : this.battle.players[current.index];
                            battleCharacter.SetStatus(current.almt);
                        }
                    }
                }
            }
            this.battle.ActionFinish();
        }
    }

    public void Reset(BattleAnimation battle, BattleData.StatusParam endparam)
    {
        // Passing false skips ActionFinish, so a reset restores the end state without advancing to
        // the next action.
        this.SkipTurn(battle, endparam, false);
        battle.titleEffect.Init();
    }

    public void SkipTurn(BattleAnimation battle, BattleData.StatusParam endparam, bool cb = true)
    {
        this.isSkip = true;
        // The scene is rebuilt only once per Init, but isSkip is set on every call.
        if (this.enableSkipTurn)
        {
            this.enableSkipTurn = false;
            this.ResetScene();
            this.EndBattle();
            battle.UpdateOrders();
            float num = 0f;
            if (endparam != null)
            {
                foreach (BattleData.BattlePartyParam current in endparam.players)
                {
                    // Death motions on each side are staggered by 0.2 s, counting only characters
                    // whose death motion actually starts. Three deaths play at 0, 0.2 and 0.4 s,
                    // and num ends at 0.6.
                    if (this.AdjustChara(battle.players[current.index], current, num))
                    {
                        num += 0.2f;
                    }
                }
                if (num > this.skipDelay)
                {
                    this.skipDelay = num;
                }
                num = 0f;
                foreach (BattleData.BattlePartyParam current2 in endparam.enemies)
                {
                    if (this.AdjustChara(battle.enemies[current2.index], current2, num))
                    {
                        num += 0.2f;
                    }
                }
                if (num > this.skipDelay)
                {
                    this.skipDelay = num;
                }
            }
            using (Dictionary<int, BattleCharacter>.ValueCollection.Enumerator enumerator3 = battle.players.Values.GetEnumerator())
            {
                while (enumerator3.MoveNext())
                {
                    BattleCharacter current3 = enumerator3.Current;
                    current3.skipDelay = 0f;
                }
            }
            using (Dictionary<int, BattleCharacter>.ValueCollection.Enumerator enumerator4 = battle.enemies.Values.GetEnumerator())
            {
                while (enumerator4.MoveNext())
                {
                    BattleCharacter current4 = enumerator4.Current;
                    current4.skipDelay = 0f;
                }
            }
            num = 0.2f;
            using (List<BattleData.BattleAction>.Enumerator enumerator5 = battle.actions.GetEnumerator())
            {
                while (enumerator5.MoveNext())
                {
                    BattleData.BattleAction current5 = enumerator5.Current;
                    using (List<BattleData.BattleParam>.Enumerator enumerator6 = current5.prms.GetEnumerator())
                    {
                        while (enumerator6.MoveNext())
                        {
                            BattleData.BattleParam current6 = enumerator6.Current;
                            // fire is set in PlayTargetEffect, so parameter sets already played
                            // this turn aren't shown again.
                            if (!current6.fire)
                            {
                                using (List<BattleData.BattleTarget>.Enumerator enumerator7 = current6.target.GetEnumerator())
                                {
                                    while (enumerator7.MoveNext())
                                    {
                                        BattleData.BattleTarget current7 = enumerator7.Current;
                                        if (current7.value != 0)
                                        {
                                            BattleCharacter battleCharacter = (!current7.is_player) ? battle.enemies[current7.index] : battle.players[current7.index];
                                            BattleData.ATTACKTYPE type = current7.type;
                                            if (type != BattleData.ATTACKTYPE.DAMAGE)
                                            {
                                                if (type == BattleData.ATTACKTYPE.DOT)
                                                {
                                                    // On skip, only unplayed hits show numbers. DOT and
                                                    // direct damage show as damage, HEAL as healing, and
                                                    // other types show nothing. Zero values are skipped.
                                                    battleCharacter.showDamage(current7, false, battleCharacter.skipDelay, true);
                                                    // Each character's numbers are staggered by 0.2 s.
                                                    // Two unplayed hits on one character appear at 0 and
                                                    // 0.2 s, leaving its skipDelay at 0.4.
                                                    battleCharacter.skipDelay += num;
                                                }
                                                else if (type == BattleData.ATTACKTYPE.HEAL)
                                                {
                                                    battleCharacter.showDamage(current7, true, battleCharacter.skipDelay, true);
                                                    battleCharacter.skipDelay += num;
                                                }
                                            }
                                            else
                                            {
                                                battleCharacter.showDamage(current7, false, battleCharacter.skipDelay, true);
                                                battleCharacter.skipDelay += num;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            using (Dictionary<int, BattleCharacter>.ValueCollection.Enumerator enumerator8 = battle.players.Values.GetEnumerator())
            {
                while (enumerator8.MoveNext())
                {
                    BattleCharacter current8 = enumerator8.Current;
                    // skipDelay ends as the longest of the death stagger and the per-character
                    // damage stagger, which tells the caller how long the skipped turn still
                    // needs.
                    if (current8.skipDelay > this.skipDelay)
                    {
                        this.skipDelay = current8.skipDelay;
                    }
                }
            }
            using (Dictionary<int, BattleCharacter>.ValueCollection.Enumerator enumerator9 = battle.enemies.Values.GetEnumerator())
            {
                while (enumerator9.MoveNext())
                {
                    BattleCharacter current9 = enumerator9.Current;
                    if (current9.skipDelay > this.skipDelay)
                    {
                        this.skipDelay = current9.skipDelay;
                    }
                }
            }
            if (cb)
            {
                battle.ActionFinish();
            }
        }
    }

    /// <summary>
    /// Returns true only when a death motion was scheduled, so the caller advances the stagger only
    /// for those characters.
    /// </summary>
    private bool AdjustChara(BattleCharacter ch, BattleData.BattlePartyParam p, float delay = 0f)
    {
        bool result = false;
        ch.AdjustStatus(p);
        if (ch.is_die)
        {
            if (ch.is_revive)
            {
                ch.SetMotion(CHRANIM.WAIT, true, null, null, false);
                ch.is_revive = false;
                ch.is_die = false;
                ch.died = false;
            }
            else if (!ch.died)
            {
                ch.died = true;
                base.StartCoroutine(this.CoDeadAnimation(ch, delay));
                result = true;
            }
            else
            {
                // A character already marked died but still showing another motion, NONE aside, is
                // put back into the death motion.
                CHRANIM motion = ch.GetMotion();
                if (motion != CHRANIM.NONE && motion != CHRANIM.DEAD)
                {
                    base.StartCoroutine(this.CoDeadAnimation(ch, delay));
                    result = true;
                }
            }
        }
        // A transformation still in progress is completed at once: the form flag flips and the
        // scale is applied as TRANS_OUT would have done.
        if (ch.transforming)
        {
            ch.transforming = false;
            ch.trans = !ch.trans;
            ch.SetMotion(CHRANIM.WAIT, true, null, null, false);
            if (ch.param != null && ch.param.c_scale != 0f)
            {
                ch.SetScale(ch.param.c_scale);
            }
        }
        ch.StopSkillEffect();
        return result;
    }

    private IEnumerator CoDeadAnimation(BattleCharacter ch, float delay)
    {
        if (delay > 0f)
        {
            yield return new UnityEngine.WaitForSeconds(delay);
        }
        ch.SetMotion(CHRANIM.DEAD, false, new BattleCharacter.EvtDelegate(this.OnDeadMotionEventDefault), new BattleCharacter.CmpDelegate(this.OnDeadMotionCompleteDefault), false);
        yield return null;
    }

    private void ResetScene()
    {
        UnityEngine.Time.timeScale = this.battle.timeScale;
        this.battle.sortOrder = false;
        this.battle.areaEffectAnim.Reset();
        // Any pending step in the chain is cancelled so that nothing fires after the skip.
        this.cancelInvoke();
        this.battle.slot.EndSlot();
        this.battle.cutin.EndCutin();
        this.battle.stageEffect.Reset();
        this.battle.areaEffectAnim.Stop();
        this.battle.titleEffect.Reset();
        this.flashEffect.Stop();
        this.is_aria = false;
        this.is_attack = false;
        using (Dictionary<int, BattleCharacter>.ValueCollection.Enumerator enumerator = this.battle.players.Values.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                BattleCharacter current = enumerator.Current;
                current.ResetPosition();
                current.UpdateHPBar(0f, 0f);
            }
        }
        using (Dictionary<int, BattleCharacter>.ValueCollection.Enumerator enumerator2 = this.battle.enemies.Values.GetEnumerator())
        {
            while (enumerator2.MoveNext())
            {
                BattleCharacter current2 = enumerator2.Current;
                current2.ResetPosition();
                current2.UpdateHPBar(0f, 0f);
            }
        }
        this.ClearColor();
        MonoSingleton<SceneManager>.instance.enableMotionBlur(false, 2);
    }

    private void SetTargetCursor(bool value)
    {
        foreach (BattleData.BattleTarget current in this.battleparam.target)
        {
            try
            {
                BattleCharacter battleCharacter = (!current.is_player) ? this.battle.enemies[current.index] : this.battle.players[current.index];
                // Lookups that fail are ignored, so one bad target doesn't stop cursors on the
                // rest.
                battleCharacter.is_target = value;
            }
            catch (Exception)
            {
            }
        }
    }

    private event BattleStage.InvokeDelegate onInvoke;

    /// <summary>
    /// Only one delayed callback can be pending at a time. Scheduling a new one cancels the
    /// previous timer and overwrites the stored delegate, so the steps of a turn form a single
    /// chain rather than parallel timers.
    /// </summary>
    private void invoke(BattleStage.InvokeDelegate del, float time)
    {
        this.cancelInvoke();
        this.onInvoke = del;
        // The delay is in scaled seconds, so a changed Time.timeScale stretches or shortens every
        // wait scheduled here.
        base.Invoke("OnInvoke", time);
    }

    private void cancelInvoke()
    {
        base.CancelInvoke("OnInvoke");
    }

    /// <summary>
    /// Unity's Invoke calls this by the string "OnInvoke", so renaming this method silently stops
    /// every delayed step in the chain.
    /// </summary>
    private void OnInvoke()
    {
        if (this.onInvoke != null)
        {
            this.onInvoke();
        }
    }
}
