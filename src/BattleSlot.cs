/*
 * Runs a slot-reel presentation for a battle character's skills. StartSlot fills each reel item
 * from the skill list and plays a light wipe at the character. OnWipeLightsFinished zooms a wipe
 * sprite in, and OnFadeIn starts the per-frame Update. Update spins the items on a drum, picks a
 * stop once 0.8 s have passed, lets UpdateItem ease the items into their final layout, then shows
 * the fixed result and, 0.5 s later, zooms the wipe back out through Resume. OnFadeOut invokes the
 * caller's delegate and EndSlot hides everything. The shared update flag and the startTime,
 * expldTime and endTime fields hold the phase, and a zero time means that phase has not begun.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/*
 * スキル装備後のスロット制御
 */
public class BattleSlot : MonoBehaviour
{
    /// <summary>
    /// Copy of a master skill's name, attribute and rarity; InitAction reads these to label the
    /// reel items.
    /// </summary>
    public class SkillData
    {
        public string name;
        public int attr;
        public int rare;

        public SkillData(MasterData.Skill2 skill)
        {
            name = skill.name;
            attr = skill.attr;
            rare = skill.rare;
        }
    }

    public GameObject slotPanel;

    public GameObject leftSide;
    public GameObject rightSide;
    public UISprite leftSprite;
    public UISprite rightSprite;
    public UIWidget lights;
    public SpineUtility revolver;
    public ParticleSystem explosion;
    public ParticleSystem spark;

    public UIAnimation wipeAnim;
    public UISprite wipeLights;

    public AnimationCurve positionCurve;
    public AnimationCurve angleCurve;

    /// <summary>
    /// PI2 is one full turn in radians, and ROUNDRATE is three turns per second (6π rad/s), so the
    /// reel angle is ROUNDRATE times the seconds since startTime.
    /// </summary>
    static float PI2 = Mathf.PI * 2.0f;
    static float ROUNDRATE = BattleSlot.PI2 * 3.0f;
    /// <summary>
    /// Alpha range for the left and right side sprites; UpdateItem maps its 0..1 brightness into
    /// 0.4..1.0.
    /// </summary>
    static float ALPHA_START = 0.4f;
    static float ALPHA_END = 1.0f;

    // アイテムのリスト
    public List<SlotItem> items = new List<SlotItem>();
    /// <summary>
    /// Holds the same SlotItem objects as items but is re-sorted every frame by scale to set draw
    /// depth, so items keeps its fixed order for angle offsets and target indexing.
    /// </summary>
    List<SlotItem> sortitems = new List<SlotItem>();

    /// <summary>
    /// Called once all items have settled; returning true pauses Update until ResumeHook is called.
    /// </summary>
    public delegate bool HookCallback(BattleSlot slot, BattleAnimation anim);

    public HookCallback hookCallback;

    public delegate void SlotDelegate();

    BattleAnimation battle;
    private List<SkillData> skilldata;
    event SlotDelegate onFinished;

    bool update;

    int target; //!< ターゲットとなるアイテムのインデックス
    float startTime; //!< スロット開始時間　回転をそれに合わせて動く
    float expldTime; //!< 選択されたスロットが爆発に入る時間 
    float endTime; //!< スロット終了時間
    float stopAngle; //!< スロットが停止する角度
    
    bool stopRotate; //!< スロットが停止するか

    /// <summary>
    /// Character center converted into this transform's local space; the opening wipe starts here
    /// and the closing wipe ends here.
    /// </summary>
    Vector3 targetPos;

    // スロット画面を開始する
    public void StartSlot(BattleAnimation battle, SlotDelegate sd, List<SkillData> data, int n, BattleCharacter ch)
    {
        gameObject.SetActive(true);        
        this.battle = battle;
        this.onFinished = sd;
        this.skilldata = data;
        this.target = n;
        this.targetPos = this.transform.InverseTransformPoint(ch.center);
        // An index outside items falls back to item 0, so the later items[target] lookups hit a
        // real item.
        if(this.target < 0 || this.target >= this.items.Count)
        {
            this.target = 0;    // 念のため
        }
        // Update stays idle during the wipe, and OnFadeIn turns it on.
        this.update = false;

        InitAction();

        lights.gameObject.SetActive(false);
        revolver.gameObject.SetActive(false);
        wipeLights.gameObject.SetActive(true);
        wipeLights.transform.localPosition = this.targetPos;
        leftSprite.alpha = BattleSlot.ALPHA_START;
        rightSprite.alpha = BattleSlot.ALPHA_START;
        // Every tweener on the wipe light is restarted from its beginning, so a repeated StartSlot
        // replays it from scratch.
        UITweener[] components = this.wipeLights.GetComponents<UITweener>();
        foreach (UITweener uitweener in components)
        {
            uitweener.ResetToBeginning();
            uitweener.PlayForward();
        }

        battle.PlaySE(BattleAnimation.SEID.ABILITY_START);

    }

    // ワイプ終了
    public void OnWipeLightsFinished()
    {
        wipeLights.gameObject.SetActive(false);
        // Zooms the wipe sprite from the character (scale 0, alpha 1) to the panel center (scale
        // 4, alpha 0.6) over 0.2 s, then OnFadeIn reveals the reel.
        Wipe(0.2f, this.targetPos, new Vector3(0.0f, 0.0f, 0.0f), Vector3.zero, new Vector3(4.0f, 4.0f, 1.0f), 1.0f, 0.6f, new EventDelegate.Callback(this.OnFadeIn));
    }

    // スロット終了 スロットを見えなくする
    public void EndSlot()
    {
        // Clearing onFinished here means a later OnFadeOut has no earlier delegate to call.
        gameObject.SetActive(false);
        this.update = false;
        this.onFinished = null;
    }

    void OnFadeIn()
    {
        wipeAnim.gameObject.SetActive(false);
        slotPanel.gameObject.SetActive(true);
        this.update = true;
        // Spinning begins 0.2 s after the panel appears; the zeroed timers and stopAngle mark that
        // no stop, burst or end phase has started yet.
        this.startTime = Time.time + 0.2f;
        this.expldTime = 0.0f;
        this.endTime = 0.0f;
        this.stopAngle = 0.0f;
        this.stopRotate = false;
    }

    void Resume()
    {
        this.revolver.gameObject.SetActive(false);
        this.slotPanel.gameObject.SetActive(false);
        this.update = false;
        // Reverse of the opening wipe: from the center at scale 4 back to the character at scale
        // 0, then OnFadeOut.
        this.Wipe(0.2f, Vector3.zero, new Vector3(4.0f, 4.0f, 1.0f), this.targetPos, new Vector3(0.0f, 0.0f, 0.0f), 0.6f, 1.0f, new EventDelegate.Callback(this.OnFadeOut));
    }

    void OnFadeOut()
    {
        this.wipeAnim.gameObject.SetActive(false);
        if (this.onFinished != null)
        {
            this.onFinished();
        }
        this.EndSlot();
    }

    /// <summary>
    /// Dresses each reel item by its index in skilldata. Indices with a skill get the green tint,
    /// attribute, rarity and name. Indices holding null get the second no-ability look, and indices
    /// past the list get the white first no-ability look. InitItem then resets the layout.
    /// </summary>
    void InitAction()
    {
        this.slotPanel.gameObject.SetActive(false);

        this.sortitems.Clear();

        for (int i = 0; i < items.Count; i++)
        {
            SlotItem item = this.items[i];
            sortitems.Add(item);

            lights.gameObject.SetActive(false);

            if (i < this.skilldata.Count)
            {
                item.color = new Color(0.7f, 1f, 0.7f, 1f);


                if (this.skilldata[i] != null)
                {
                    item.noability.gameObject.SetActive(false);
                    item.type.gameObject.SetActive(true);
                    item.type.spriteName = "type_" + CommonAtlasSprite.ConvertAttr(skilldata[i].attr).ToString();
                    item.rare.spriteName = CommonAtlasSprite.SkillRareSpriteName(skilldata[i].rare, true);
                    item.name.text = skilldata[i].name;
                    item.capsule.gameObject.SetActive(true);
                    item.capsule.spriteName = "ability_item2";
                    item.deco.gameObject.SetActive(true);
                    item.fix.gameObject.SetActive(false);
                }
                else
                {
                    item.noability.gameObject.SetActive(true);
                    item.noability.spriteName = "no_ability2";
                    item.type.gameObject.SetActive(false);
                    item.capsule.gameObject.SetActive(true);
                    item.capsule.spriteName = "ability_item3";
                    item.deco.gameObject.SetActive(false);
                    item.fix.gameObject.SetActive(false);
                }
            }
            else
            {
                item.color = Color.white;
                item.noability.gameObject.SetActive(true);
                item.noability.spriteName = "no_ability1";
                item.type.gameObject.SetActive(false);
                item.capsule.gameObject.SetActive(true);
                item.capsule.spriteName = "ability_item1";
                item.deco.gameObject.SetActive(false);
                item.fix.gameObject.SetActive(false);
            }
        }

        this.InitItem();
    }

    void Update()
    {
        if (!this.update)
        {
            return;
        }
        // Phases are checked latest first: end wait, then burst wait, then spinning. While a burst
        // is pending nothing moves, because the spin branch sits in the else.
        if (this.endTime != 0.0f)
        {
            if (Time.time > this.endTime)
            {
                this.update = false;
                this.Resume();
            }
            return;
        }
        if (this.expldTime != 0.0f)
        {
            if (Time.time > this.expldTime)
            {
                SlotItem slotItem = this.items[this.target];
                slotItem.capsule.gameObject.SetActive(false);
                // The type icon is active only for items with a skill, so a skill result gets the
                // rotating lights and revolver clip B, and an empty slot gets clip A.
                if (slotItem.type.gameObject.activeSelf)
                {
                    this.lights.gameObject.SetActive(true);
                    TweenRotation component = this.lights.GetComponent<TweenRotation>();
                    if (component != null)
                    {
                        // The lights sweep 135 degrees backward from a random whole-degree start,
                        // for example from 200 to 65.
                        float startAngle = (float)UnityEngine.Random.Range(0, 360);
                        component.from = new Vector3(0.0f, 0.0f, startAngle);
                        component.to = new Vector3(0.0f, 0.0f, startAngle - 135.0f);
                    }
                    UITweener[] components = this.lights.GetComponents<UITweener>();
                    foreach (UITweener uitweener in components)
                    {
                        uitweener.ResetToBeginning();
                        uitweener.PlayForward();
                    }
                }
                revolver.gameObject.SetActive(true);
                this.revolver.defaultMix = 0f;
                if (slotItem.type.gameObject.activeSelf)
                {
                    this.revolver.SetAnimation("revo_2-B", false);
                }
                else
                {
                    this.revolver.SetAnimation("revo_2-A", false);
                }
                slotItem.fix.gameObject.SetActive(true);
                UITweener[] fixTweeners = slotItem.fix.GetComponents<UITweener>();
                foreach (UITweener fixTweener in fixTweeners)
                {
                    fixTweener.ResetToBeginning();
                    fixTweener.PlayForward();
                }
                this.battle.PlaySE(BattleAnimation.SEID.SLOT_FIX);
                this.endTime = Time.time + 0.5f; // 消する時間
                return;
            }
        }
        else if (Time.time > this.startTime)
        {
            float f = Time.time - this.startTime;
            // For example, 0.5 s after startTime the rotation is 6π × 0.5 ≈ 9.42 rad, one and a
            // half turns.
            float rotation = BattleSlot.ROUNDRATE * f;
            for (int j = 0; j < this.items.Count; j++)
            {
                SlotItem rotItem = this.items[j];
                // Each item trails the one before it by 2π/N, which spreads the N items evenly
                // around the drum with item 0 leading.
                rotItem.angle = rotation - (float)j * BattleSlot.PI2 / (float)items.Count;
            }
            if (f > 0.8f && !this.stopRotate)
            {
                // The stop check watches the item N/2+1 places after the target. RepositionItem
                // lays items out starting from that same item, which places the target toward the
                // middle of the final column.
                int stopIndex = (this.target + this.items.Count / 2 + 1) % this.items.Count;
                SlotItem stopItem = this.items[stopIndex];
                if (this.stopAngle == 0.0f)
                {
                    // Rounds up to the next whole turn, set once: rotation 15.27 gives floor(21.55
                    // / 6.28) = 3, so stopAngle = 6π ≈ 18.85. Past 0.8 s the rotation exceeds 15
                    // rad, so the result is not zero and this runs only once.
                    this.stopAngle = (float)((int)((rotation + BattleSlot.PI2) / BattleSlot.PI2)) * BattleSlot.PI2;
                }
                if (stopItem.angle > this.stopAngle)
                {
                    this.stopRotate = true;
                    this.RepositionItem();
                }
            }
            // ターゲットのアイテムの止まるアニメーションが終わったら爆発させる
            if (this.UpdateItem(rotation))
            {
                this.leftSprite.alpha = BattleSlot.ALPHA_START;
                this.rightSprite.alpha = BattleSlot.ALPHA_START;
                revolver.gameObject.SetActive(false);

                SlotItem targetItem = this.items[this.target];
                targetItem.tween.ResetToBeginning();
                targetItem.tween.PlayForward();
                // Depth 30 lifts the target above the depths of 10 and up that the sort assigns,
                // as long as there are at most 20 items.
                targetItem.depth = 30;

                // A true return pauses here; ResumeHook later sets the burst time and restarts
                // Update.
                if (this.hookCallback != null && hookCallback(this, battle))
                {
                    this.update = false;
                    return;
                }

                this.expldTime = Time.time + 0.2f;  // ヒットしてから消えるまで
            }
            else if (!revolver.gameObject.activeSelf)
            {
                revolver.gameObject.SetActive(true);
                this.revolver.defaultMix = 0f;
                this.revolver.SetAnimation("revo_1", true);
                battle.PlaySE(BattleAnimation.SEID.SLOT_START);
            }
        }
    }

    /// <summary>
    /// Continues after a hook pause with the same 0.2 s burst delay as the unhooked path.
    /// </summary>
    public void ResumeHook()
    {
        expldTime = Time.time + 0.2f;
        update = true;
    }

    /// <summary>
    /// Lays the items evenly from y -180 to 180 at scale 1 and clears per-spin state, so 5 items
    /// get y -180, -90, 0, 90 and 180. Setting end to 0 keeps UpdateItem out of its settle branch
    /// until RepositionItem runs.
    /// </summary>
    void InitItem()
    {
        float scale = 1f;
        for (int i = 0; i < this.items.Count; i++)
        {
            SlotItem slotItem = this.items[i];
            float t = (float)i / (float)(this.items.Count - 1);
            slotItem.angle = 0.0f;
            slotItem.end = 0.0f;
            slotItem.stop = false;
            slotItem.pos = Mathf.Lerp(-180f, 180f, t); // スロットの座標をリールの大きさに当てはめている
            slotItem.scale = scale;
            slotItem.transform.localPosition = new Vector3(0f, slotItem.pos, 0f);
            slotItem.transform.localScale = new Vector3(scale, scale, 0f);
        }
        this.leftSide.transform.localRotation = Quaternion.Euler(0f, 70f, 0f);
        this.rightSide.transform.localRotation = Quaternion.Euler(0f, -70f, 0f);
    }

    // 止まるアニメーションを初期化し、始める
    void RepositionItem()
    {
        for (int i = 0; i < items.Count; i++)
        {
            // i = 0 is the item the stop check watched. With 5 items and target 1, the indices run
            // 4, 0, 1, 2, 3, so the target gets i = 2 and t = 0.5, the middle of the positionCurve
            // range.
            int index = (this.target + items.Count / 2 + 1 + i) % items.Count;
            SlotItem item = this.items[index];
            float t = (float)i / (float)(this.items.Count - 1);
            item.pos = Mathf.Lerp(-180f, 180f, positionCurve.Evaluate(t));
            // Works out to 0.8 + 0.2·sin(πt): 0.8 at both ends and 1.0 at t = 0.5, so the middle
            // item is largest.
            item.scale = 0.8f + Mathf.Lerp(0f, 0.2f, Mathf.Cos(Mathf.PI * t - Mathf.PI / 2.0f));

            // The current angle marks the start of the settle; UpdateItem eases from here toward
            // pos and scale over the next π radians.
            item.end = item.angle;
        }
    }

    public void OnTweenFinished(SlotItem item)
    {

    }

    /// <summary>
    /// Places every item for the given reel angle, updates the side sprites and draw depths, and
    /// returns true only when every item has its stop flag set.
    /// </summary>
    bool UpdateItem(float angle)
    {
        bool allStopped = true;
        SlotItem lastItem = null;
        for (int i = 0; i < this.items.Count; i++)
        {
            SlotItem item = this.items[i];
            // Drum placement works out to y = -100·sin(angle) and scale = 0.75 + 0.25·cos(angle),
            // so angle 0 gives y 0 at scale 1.0 and angle π gives scale 0.5.
            float sin = Mathf.Sin(item.angle + 3.1415926535897931f);
            float cos = Mathf.Cos(item.angle + 3.1415926535897931f);
            float y = sin * 100f;
            float scale = 0.75f + ((cos <= 0f) ? Mathf.Lerp(0f, 0.25f, -cos) : (-Mathf.Lerp(0f, 0.25f, cos)));
            // During its first half turn an item blends from its InitItem layout onto the drum.
            // Mathf.Lerp clamps t, so an item whose offset angle is still negative stays at its
            // layout.
            if (item.angle < 3.1415926535897931f)
            {
                float t = item.angle / 3.1415926535897931f;
                y = Mathf.Lerp(item.pos, y, t);
                scale = Mathf.Lerp(item.scale, scale, t);
            }
            else if (item.end > 0f && item.angle > item.end)
            {
                // lastItem ends up as the settling item with the largest end, and its progress
                // drives the side alpha below.
                if (lastItem == null || item.end > lastItem.end)
                {
                    lastItem = item;
                }
                // Blends from the drum to the final layout through angleCurve across π radians of
                // further spin, about 1/6 s at three turns per second, and marks the item stopped
                // once that span is covered.
                float t2 = (item.angle - item.end) / 3.1415926535897931f;
                y = Mathf.Lerp(y, item.pos, this.angleCurve.Evaluate(t2));
                scale = Mathf.Lerp(scale, item.scale, this.angleCurve.Evaluate(t2));
                if (t2 >= 1f)
                {
                    item.stop = true;
                }
            }
            item.transform.localPosition = new Vector3(0f, y, 0f);
            item.transform.localScale = new Vector3(scale, scale, 1f);
            if (!item.stop)
            {
                allStopped = false;
            }
        }
        float alpha = 0.0f;
        // Alpha rises over the first half turn, falls as lastItem settles, and is full otherwise;
        // angle π/2 gives 0.5, which maps to 0.7.
        if (angle < 3.1415926535897931f)
        {
            alpha = angle / 3.1415926535897931f;
        }
        else if (lastItem != null)
        {
            alpha = 1f - (lastItem.angle - lastItem.end) / 3.1415926535897931f;

        }
        else
        {
            alpha = 1.0f;
        }
        alpha = Mathf.Lerp(BattleSlot.ALPHA_START, BattleSlot.ALPHA_END, Mathf.Clamp01(alpha));
        this.leftSprite.alpha = alpha;
        this.rightSprite.alpha = alpha;
        // Converts radians to degrees so the side reels turn with the drum, in opposite
        // directions.
        this.leftSide.transform.localRotation = Quaternion.Euler(0f, 70f, 360f * angle / BattleSlot.PI2);
        this.rightSide.transform.localRotation = Quaternion.Euler(0f, -70f, -360f * angle / BattleSlot.PI2);
        sortitems.Sort((SlotItem a, SlotItem b) =>
        {
            // Sorts by ascending scale, so the largest, front item comes last and gets the highest
            // depth. The difference ×100 is cast to int, so scales within 0.01 of each other
            // compare equal.
            return (int)((a.transform.localScale.x - b.transform.localScale.x) * 100.0f);
        });
        for (int i = 0; i < sortitems.Count; i++)
        {
            sortitems[i].depth = i + 10;
        }
        return allStopped;
    }

    /// <summary>
    /// Builds or reuses the legacy clip named "wipe" with two-key curves for position x/y, scale
    /// x/y and sprite alpha over the duration, then plays it on wipeAnim and calls back when it
    /// finishes.
    /// </summary>
    void Wipe(float duration, Vector3 fromPos, Vector3 fromScale, Vector3 toPos, Vector3 toScale, float fromAlpha, float toAlpha, EventDelegate.Callback callback)
    {
        wipeAnim.gameObject.SetActive(true);
        string clipName = "wipe";
        UnityEngine.AnimationClip animationClip = this.wipeAnim.anim.GetClip(clipName);
        if (animationClip == null)
        {
            animationClip = new UnityEngine.AnimationClip();
        }
        animationClip.legacy = true;
        // The same clip is reused, so the previous wipe's curves are cleared before the new ones
        // are set.
        animationClip.ClearCurves();
        UnityEngine.AnimationCurve posXCurve = new UnityEngine.AnimationCurve();
        UnityEngine.AnimationCurve posYCurve = new UnityEngine.AnimationCurve();
        UnityEngine.AnimationCurve scaleXCurve = new UnityEngine.AnimationCurve();
        UnityEngine.AnimationCurve scaleYCurve = new UnityEngine.AnimationCurve();
        UnityEngine.AnimationCurve alphaCurve = new UnityEngine.AnimationCurve();
        posXCurve.AddKey(0f, fromPos.x);
        posXCurve.AddKey(duration, toPos.x);
        scaleXCurve.AddKey(0f, fromScale.x);
        scaleXCurve.AddKey(duration, toScale.x);
        posYCurve.AddKey(0f, fromPos.y);
        posYCurve.AddKey(duration, toPos.y);
        scaleYCurve.AddKey(0f, fromScale.y);
        scaleYCurve.AddKey(duration, toScale.y);
        alphaCurve.AddKey(0f, fromAlpha);
        alphaCurve.AddKey(duration, toAlpha);
        animationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", posXCurve);
        animationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", posYCurve);
        animationClip.SetCurve(string.Empty, typeof(Transform), "localScale.x", scaleXCurve);
        animationClip.SetCurve(string.Empty, typeof(Transform), "localScale.y", scaleYCurve);
        animationClip.SetCurve(string.Empty, typeof(UISprite), "mColor.a", alphaCurve);
        this.wipeAnim.anim.AddClip(animationClip, clipName);
        // Clearing first leaves only this wipe's callback bound, so the opening and closing wipes
        // don't both fire on one finish.
        this.wipeAnim.onFinished.Clear();
        EventDelegate.Add(this.wipeAnim.onFinished, callback);
        this.wipeAnim.Play(clipName, true, false);
    }
}
