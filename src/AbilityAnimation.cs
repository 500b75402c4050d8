/*
 * Plays an ability sequence for two teams of character panels. Initialize builds one panel per
 * player and enemy and resets the flags. StartAnimation slides the panels in, and when the last
 * panel has entered the "enter" animation plays. When "enter" ends, hookCallback can pause the
 * sequence, otherwise ResumeHook plays the logo. The logo's completion starts a chain of
 * OnGlowFinished calls, one per abilities entry. The sequence leaves once both the one-second
 * WaitFinish timer has fired and HitEnd has been called, or at once on a tap, and onFinished runs
 * at that point.
 */
using System;
using System.Collections.Generic;
using Spine;
using UnityEngine;

public class AbilityAnimation : MonoBehaviour
{
    /// <summary>
    /// If this returns true after "enter", the sequence waits until the caller invokes ResumeHook.
    /// </summary>
    public delegate bool HookCallback(AbilityAnimation anim);

    public delegate void OnTap();

    [SerializeField]
    private UIAnimation animation;
    [SerializeField]
    private GameObject panelPrefab;
    [SerializeField]
    private UIGrid playerGrid;
    [SerializeField]
    private UIGrid enemyGrid;
    [SerializeField]
    private SpineUtility logoSpine;
    [SerializeField]
    private GameObject effectPanel;
    [SerializeField]
    private GameObject badgePrefab;
    [SerializeField]
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    /// <summary>
    /// Keyed by the keys of the dictionaries passed to Initialize; ability and target indices are
    /// looked up here, so an index with no panel throws.
    /// </summary>
    private Dictionary<int, AbilityCharaPanel> players = new Dictionary<int, AbilityCharaPanel>();
    private Dictionary<int, AbilityCharaPanel> enemies = new Dictionary<int, AbilityCharaPanel>();
    private BattleAnimation battle;
    private List<BattleData.Ability> abilities;
    /// <summary>
    /// Counts down the panels still running their entry animation.
    /// </summary>
    private int panelCount;
    private bool isPlaying;
    private bool isStarted;
    /// <summary>
    /// Index of the next abilities entry to show; reset to 0 when the logo completes.
    /// </summary>
    private int charIndex;
    /// <summary>
    /// True between HitStart and HitEnd; leaving is held back while it is set.
    /// </summary>
    private bool isHitAnim;
    /// <summary>
    /// Set by WaitFinish; CheckFinish clears it when it triggers leave.
    /// </summary>
    private bool isFinish;
    /// <summary>
    /// Set once every ability has been shown, so the next HitEnd stops the running animation.
    /// </summary>
    private bool isStopAnim;
    /// <summary>
    /// When set, OnPress ignores all taps.
    /// </summary>
    private bool isRec;
    /// <summary>
    /// False when either side has no panels; StartAnimation then only fires onFinished.
    /// </summary>
    private bool isEnable;
    public HookCallback hookCallback;
    public OnTap onTap;

    public void Initialize(BattleAnimation battle, List<BattleData.Ability> abilities, AssetBundleLoader loader, Dictionary<int, BattleCharacter> playersChara, Dictionary<int, BattleCharacter> enemiesChara, bool isRec)
    {
        gameObject.SetActive(true);

        logoSpine.gameObject.SetActive(false);
        this.battle = battle;
        this.abilities = abilities;
        this.isRec = isRec;
        isPlaying = false;
        isHitAnim = false;
        isFinish = false;
        isStopAnim = false;
        isStarted = false;

        // Removing old panels first lets the same object be initialized again.
        NGUITools.DestroyChildren(playerGrid.transform);
        NGUITools.DestroyChildren(enemyGrid.transform);
        // The grids start off-screen at ±660 and StartAnimation moves them in to ±260.
        playerGrid.transform.localPosition = new Vector3(-660f, 0f, 0f);
        enemyGrid.transform.localPosition = new Vector3(660f, 0f, 0f);

        players.Clear();
        enemies.Clear();

        // Each side numbers its own panels: the first gets viewIndex 1 and depth 200, the second 2
        // and 210, and so on.
        int viewIndex = 1;
        int depth = 200;
        foreach (var kvp in playersChara)
        {
            AbilityCharaPanel panel = NGUITools.AddChild(playerGrid.gameObject, panelPrefab).GetComponent<AbilityCharaPanel>();
            panel.gameObject.SetActive(true);
            panel.Init(battle, loader, viewIndex, depth, kvp.Value.Data);
            ++viewIndex;
            depth += 10;

            players[kvp.Key] = panel;
        }

        viewIndex = 1;
        depth = 200;
        foreach (var kvp in enemiesChara)
        {
            AbilityCharaPanel panel = NGUITools.AddChild(enemyGrid.gameObject, panelPrefab).GetComponent<AbilityCharaPanel>();
            panel.gameObject.SetActive(true);
            panel.Init(battle, loader, viewIndex, depth, kvp.Value.Data);
            ++viewIndex;
            depth += 10;

            enemies[kvp.Key] = panel;
        }

        isEnable = players.Count > 0 && enemies.Count > 0;
    }

    public void StartAnimation()
    {
        // Later calls do nothing until Initialize clears isStarted.
        if (isStarted)
            return;

        isPlaying = true;
        isStarted = true;
        // In this case "leave" never plays and isStarted stays true, so later taps don't reach
        // onTap.
        if (!isEnable)
        {
            isPlaying = false;
            EventDelegate.Execute(onFinished);
            return;
        }

        logoSpine.gameObject.SetActive(false);
        effectPanel.gameObject.SetActive(false);
        playerGrid.transform.localPosition = new Vector3(-260f, 0f, 0f);
        enemyGrid.transform.localPosition = new Vector3(260f, 0f, 0f);
        playerGrid.gameObject.SetActive(true);
        enemyGrid.gameObject.SetActive(true);
        // The grids are enabled only for the Reposition calls and are left disabled afterwards.
        playerGrid.enabled = true;
        enemyGrid.enabled = true;
        playerGrid.Reposition();
        enemyGrid.Reposition();
        playerGrid.enabled = false;
        enemyGrid.enabled = false;

        // Every panel reports back through OnEndEnterChara, which counts this down.
        panelCount = players.Count + enemies.Count;

        int i = 0;
        foreach (AbilityCharaPanel panel in players.Values)
        {
            // The second argument falls from 1 toward 0.4 by position: with 3 players the values
            // are 1, 0.8 and 0.6, so it never reaches 0.4.
            panel.Play(0f, Mathf.Lerp(1f, 0.4f, (float)i++ / players.Count), OnEndEnterChara);
        }

        i = 0;
        foreach (AbilityCharaPanel panel in enemies.Values)
        {
            panel.Play(0f, Mathf.Lerp(1f, 0.4f, (float)i++ / enemies.Count), OnEndEnterChara);
        }
    }

    private void OnEndEnterChara(AbilityCharaPanel panel)
    {
        // "enter" starts only when the last panel reports; a panel that never calls back stalls
        // the sequence.
        --panelCount;
        if (panelCount <= 0)
        {
            animation.Play("enter", true, false);
            battle.PlaySE(BattleAnimation.SEID.ABILITY_START);
        }
    }

    public void OnAnimationFinished()
    {
        switch (animation.animName)
        {
            case "enter":
                if (hookCallback != null && hookCallback(this))
                    break;

                ResumeHook();
                break;

            // Clearing the panels here means Initialize must run again before the next use.
            case "leave":
                gameObject.SetActive(false);
                NGUITools.DestroyChildren(playerGrid.transform);
                NGUITools.DestroyChildren(enemyGrid.transform);
                players.Clear();
                enemies.Clear();
                break;
        }
    }

    public void ResumeHook()
    {
        logoSpine.gameObject.SetActive(true);
        TrackEntry trackEntry = logoSpine.SetAnimation("abi_logo", false);
        // A null track entry calls the completion handler directly, so the sequence still
        // advances.
        if (trackEntry != null)
            trackEntry.Complete += OnLogoSpineComplete;
        else
            OnLogoSpineComplete(null, 0, 0);
    }

    private void OnPress(bool isDown)
    {
        // Only presses count, and only when isRec is false.
        if (isRec || !isDown)
            return;

        // While playing, a tap cancels the pending WaitFinish and stops every panel. It also drops
        // each panel's onFinish so no late callback arrives, then leaves. Before the start, the
        // tap goes to onTap instead. After the sequence has played, taps do nothing.
        if (isPlaying)
        {
            CancelInvoke("WaitFinish");
            foreach (AbilityCharaPanel panel in players.Values)
            {
                panel.Stop();
                panel.onFinish = null;
            }
            foreach (AbilityCharaPanel panel in enemies.Values)
            {
                panel.Stop();
                panel.onFinish = null;
            }
            OnLeave();
        }
        else if (!isStarted && onTap != null)
            onTap();
    }

    private void OnLogoSpineComplete(AnimationState state, int trackIndex, int loopCount)
    {
        logoSpine.gameObject.SetActive(false);
        charIndex = 0;
        // The first ability is shown directly. Each later one follows from the previous panel's
        // Glow callback, whose panel argument is not used.
        OnGlowFinished(null);
        animation.Play("hit", true, true);
    }

    public void HitStart()
    {
        isHitAnim = true;
    }

    public void HitEnd()
    {
        isHitAnim = false;
        // Stops the animation only after every ability has been shown.
        if (isStopAnim)
            animation.Stop();

        CheckFinish();
    }

    public void OnGlowFinished(AbilityCharaPanel panel)
    {
        // When every ability has been shown, or the list is empty, the else branch arms the
        // finish.
        if (charIndex < abilities.Count)
        {
            effectPanel.gameObject.SetActive(true);

            BattleData.Ability data = abilities[charIndex];
            AbilityCharaPanel charPanel = data.is_player ? players[data.index] : enemies[data.index];

            charPanel.Glow(1f, OnGlowFinished);
            charPanel.PlayTitle(1f, (int)data.type, MonoSingleton<DataManager>.instance.GetSkill2(data.skillID));
            battle.PlaySE(BattleAnimation.SEID.ABILITY_ACTION);
            // For a non-Buff ability only a badge goes on the user's own panel. A Buff shows each
            // status change on its target panels.
            if (data.type != BattleData.EffectType.Buff)
            {
                AbilityCharaPanel targetP = data.is_player ? players[data.index] : enemies[data.index];
                targetP.AddBadge(badgePrefab, data.type, data.extType, 0f);
            }
            else
            {
                // Sorted maps handle target characters in ascending index order. Each list gathers
                // one character's targets from every param.
                var t_tgtMap = new SortedDictionary<int, List<BattleData.AbilityTarget>>();
                var e_tgtMap = new SortedDictionary<int, List<BattleData.AbilityTarget>>();
                foreach (BattleData.AbilityParam param in data.prms)
                {
                    foreach (BattleData.AbilityTarget target in param.target)
                    {
                        if (target.is_player)
                        {
                            List<BattleData.AbilityTarget> targetL;
                            if (!t_tgtMap.TryGetValue(target.index, out targetL))
                            {
                                targetL = new List<BattleData.AbilityTarget>();
                                t_tgtMap[target.index] = targetL;
                            }
                            targetL.Add(target);
                        }
                        else
                        {
                            List<BattleData.AbilityTarget> targetL;
                            if (!e_tgtMap.TryGetValue(target.index, out targetL))
                            {
                                targetL = new List<BattleData.AbilityTarget>();
                                e_tgtMap[target.index] = targetL;
                            }
                            targetL.Add(target);
                        }
                    }
                }

                {
                    // The first character in order starts at 0.2s and each later character adds
                    // 0.1s. Each entry within one character adds another 0.1s, so the second
                    // character's third entry plays at 0.3 + 0.2 = 0.5s.
                    var delay = 0.2f;
                    foreach (var key in t_tgtMap.Keys)
                    {
                        var targetL = t_tgtMap[key];
                        // Orders one character's status changes by ascending type value.
                        targetL.Sort((a, b) => (int)a.type - (int)b.type);

                        var innerDelay = 0f;
                        foreach (var target in targetL)
                        {
                            players[key].PlayStatusUpDown(target.type, target.value, delay + innerDelay);
                            innerDelay += 0.1f;
                        }

                        delay += 0.1f;
                    }

                    // The enemy side restarts at 0.2s, so both sides play at the same time.
                    delay = 0.2f;
                    foreach (var key in e_tgtMap.Keys)
                    {
                        var targetL = e_tgtMap[key];
                        targetL.Sort((a, b) => (int)a.type - (int)b.type);

                        var innerDelay = 0f;
                        foreach (var target in targetL)
                        {
                            enemies[key].PlayStatusUpDown(target.type, target.value, delay + innerDelay);
                            innerDelay += 0.1f;
                        }

                        delay += 0.1f;
                    }
                }
            }
            ++charIndex;
        }
        else
        {
            isStopAnim = true;
            // The method name must match the string passed to CancelInvoke in OnPress.
            Invoke("WaitFinish", 1f);
        }
    }

    private void WaitFinish()
    {
        isFinish = true;
        CheckFinish();
    }

    /// <summary>
    /// Leaving happens when WaitFinish has fired and no hit is running, whichever comes second. The
    /// return value is always false.
    /// </summary>
    private bool CheckFinish()
    {
        if (isFinish && !isHitAnim)
        {
            // Clearing the flag stops a later HitEnd from leaving a second time.
            isFinish = false;
            OnLeave();
        }

        return false;
    }

    private void OnLeave()
    {
        // Clearing isPlaying makes later taps do nothing.
        isPlaying = false;
        logoSpine.gameObject.SetActive(false);
        effectPanel.gameObject.SetActive(false);

        foreach (AbilityCharaPanel panel in players.Values)
        {
            panel.GlowStop();
        }

        foreach (AbilityCharaPanel panel in enemies.Values)
        {
            panel.GlowStop();
        }

        animation.Stop();
        animation.Play("leave", true, false);
        // onFinished fires as soon as "leave" starts. The panels are torn down later, when
        // OnAnimationFinished sees "leave" end.
        EventDelegate.Execute(onFinished);
    }
}
