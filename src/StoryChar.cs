/*
 * Drives one character on the story stage. Init loads its Spine skeleton, sets its sorting order
 * and keeps the Scenario, and HandleCommand then routes show, hide, move, anim and effect commands
 * to private handlers. Show and Hide fade through tweenAlpha, Move slides through tweenPosition,
 * and Effect plays a second skeleton looked up in the saved Scenario. Fades and non-looping
 * effects set isProgress, which their finish callbacks clear and callers poll through IsProgress.
 * StepForward and StepBack switch between a front order of 50 at full colour and the saved depth
 * with a grey tint.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;

public class StoryChar : MonoBehaviour
{
    /// <summary>
    /// charSpine draws the character; effectSpine is one extra skeleton reused by every effect
    /// command, so a new effect replaces the previous one.
    /// </summary>
    [SerializeField]
    SpineUtility charSpine, effectSpine;

    // 透明度制御に使用します.
    [SerializeField]
    TweenSpineAlpha tweenAlpha;

    // ずらし表現に使用します.
    [SerializeField]
    TweenPosition tweenPosition;

    // 進捗管理
    private bool isProgress;

    // コマンド制御関係
    private StoryData.BOXTYPE textBoxType;  // 会話中のキャラの口上タイプ
    /// <summary>
    /// Sorting order StepBack returns to; only a show command with a depth arg sets it, so until
    /// then it is 0 rather than the index + 10 from Init.
    /// </summary>
    private int defaultDepth;
    /// <summary>
    /// First animation name of the latest show command that had anims, replayed looping by
    /// SetDefaultAnimation.
    /// </summary>
    private string defaultAnim;
    /// <summary>
    /// False until the first show, which then places the character even at (0, 0); later shows move
    /// it only for a non-zero pos.
    /// </summary>
    private bool posInitialized;
    /// <summary>
    /// Saved by Init and read by Effect to look up effect skeletons, so Init must run first.
    /// </summary>
    private StoryData.Scenario scenario;

    public void Init(AssetBundleLoader loader, StoryData.Scenario sc, StoryData.Char data, int index) 
    {
        this.scenario = sc;

        SpineUtility.SpineAssetDirect directAsset = new SpineUtility.SpineAssetDirect(data.assetName, data.objName);
        SpineUtility.SpineAsset asset = SpineUtility.Load(directAsset, loader);
        this.charSpine.Create(asset);

        this.charSpine.defaultMix = 0.2f;

        // レイヤー設定
        this.charSpine.renderer.sortingLayerName = "Stage";
        // The character at index 2 gets order 12; StepForward uses 50 and effects use 100, so both
        // draw over resting characters.
        this.charSpine.sortingOrder = index + 10;
        this.gameObject.name += ":" + data.assetName;
    }

    // コマンドを処理します.
    public bool HandleCommand(string name, StoryData.Command cmd) 
    {
        // Returns false for a name it does not handle so the caller can route it elsewhere; anim
        // sets the body animation but leaves defaultAnim unchanged.
        switch (name) {
            case "show":
                this.Show(cmd);
                return true;
            case "hide":
                this.Hide(cmd);
                return true;
            case "move":
                this.Move(cmd);
                return true;
            case "anim":
                this.SetAnimation(cmd.anims);
                return true;
            case "effect":
                this.Effect(cmd);
                return true;
        }
        return false;
    }

    private void Show(StoryData.Command cmd)
    {
        // 座標を設定
        if (!this.posInitialized) {
            this.transform.localPosition = new Vector3(cmd.pos.x, cmd.pos.y, 0);
            this.posInitialized = true;
        }
        else if (cmd.pos.x != 0 || cmd.pos.y != 0) {
            this.transform.localPosition = new Vector3(cmd.pos.x, cmd.pos.y, 0);
        }

        // A scale of 0, which ToFloat gives for an empty scale value, keeps the current scale; Z
        // stays 1.
        if (cmd.scale != 0)
            this.transform.localScale = new Vector3(cmd.scale, cmd.scale, 1.0f);

        if (cmd.args.ContainsKey("depth")) {
            // int.Parse throws on a non-numeric depth; the value also becomes the order StepBack
            // returns to.
            this.charSpine.sortingOrder = int.Parse(cmd.args["depth"]);
            this.defaultDepth = this.charSpine.sortingOrder;
        }

        // 吹き出しのタイプ
        if (cmd.args.ContainsKey("boxtype"))
            this.textBoxType = (StoryData.BOXTYPE)(int.Parse(cmd.args["boxtype"]));

        if (!this.gameObject.activeSelf)
            this.gameObject.SetActive(true);

        if (0 < cmd.anims.Count) {
            this.defaultAnim = this.SetAnimation(cmd.anims);
        }

        // Instant show: when no fade is running and time is 0, alpha jumps to 1 and isProgress
        // stays false. A fade still running takes the tween path even for time 0, with duration 0.
        if (!this.tweenAlpha.enabled && cmd.time == 0) {
            this.tweenAlpha.Sample(1f, true);
            return;
        }
        this.tweenAlpha.duration = cmd.time;
        this.isProgress = true;
        EventDelegate.Add(this.tweenAlpha.onFinished, this.OnFinishedShow, true);
        // Starting from the current alpha lets a show take over from a half-finished hide without
        // a jump; the finish callback was added as one-shot, so each show registers it again.
        this.tweenAlpha.SetStartToCurrentValue();
        this.tweenAlpha.PlayForward();
    }

    public void OnFinishedShow()
    {
        this.isProgress = false;
    }

    private void Hide(StoryData.Command cmd)
    {
        // A zero time deactivates at once and leaves alpha and isProgress as they are.
        if (cmd.time == 0) {
            this.gameObject.SetActive(false);
            return;
        }
        this.tweenAlpha.duration = cmd.time;
        this.isProgress = true;
        // Setting the end to the current alpha and then playing in reverse fades from what is
        // shown now back to the tween's start value.
        this.tweenAlpha.SetEndToCurrentValue();
        EventDelegate.Add(this.tweenAlpha.onFinished, this.OnFinishedHide, true);
        this.tweenAlpha.PlayReverse();
    }

    public void OnFinishedHide()
    {
        this.gameObject.SetActive(false);
        this.isProgress = false;
    }

    private void Move(StoryData.Command cmd)
    {
        // Move never sets isProgress, so IsProgress does not report a running slide; the tween
        // starts from wherever the character stands now.
        if (cmd.time == 0) {
            this.gameObject.transform.localPosition = new Vector3(cmd.pos.x, cmd.pos.y, 0);
        }
        else {
            this.tweenPosition.from = this.transform.localPosition;
            this.tweenPosition.to = new Vector3(cmd.pos.x, cmd.pos.y, 0);
            this.tweenPosition.duration = cmd.time;
            this.tweenPosition.ResetToBeginning();
            this.tweenPosition.PlayForward();
        }
    }

    private void Effect(StoryData.Command cmd)
    {
        StoryData.Spine spine = scenario.GetSpine(cmd.target);
        // An unknown or empty target ends the command without showing anything.
        if (spine == null) {
            return;
        }
        this.effectSpine.Create(spine.spineAsset);
        this.effectSpine.FlipX = cmd.args.ContainsKey("flip") && cmd.args["flip"] == "1";

        // レイヤー設定
        this.effectSpine.renderer.sortingLayerName = "Stage";
        // Order 100 draws the effect above every character, including a speaker stepped forward to
        // 50.
        this.effectSpine.sortingOrder = 100;

        this.effectSpine.gameObject.transform.localPosition = new Vector3(cmd.pos.x, cmd.pos.y, 0);
        this.effectSpine.gameObject.SetActive(true);

        var loop = cmd.args.ContainsKey("loop") && cmd.args["loop"] == "1";

        TrackEntry trackEntry = null;

        // The first anim is set and the rest are added with delay 0; only the last gets the loop
        // flag. For [a, b, c] with loop=1, a and b are non-looping and c loops; a single anim
        // loops only if loop=1.
        for (int i = 0; i < cmd.anims.Count; ++i) {
            string animName = cmd.anims[i];
            if (i == 0) {
                trackEntry = this.effectSpine.SetAnimation(animName, (i + 1 >= cmd.anims.Count) ? loop : false);
            }
            else if (i + 1 < cmd.anims.Count) {
                trackEntry = this.effectSpine.AddAnimation(animName, false, 0f);
            }
            else {
                // loop
                trackEntry = this.effectSpine.AddAnimation(animName, loop, 0f);
            }
        }
        // Only a non-looping effect with at least one anim blocks progress; the Complete handler
        // on the last entry hides the effect and clears isProgress. A looping effect stays visible
        // and never sets isProgress.
        if (trackEntry != null && loop == false) {
            // 決着時にコールバックを呼び出す
            this.isProgress = true;
            trackEntry.Complete += OnFinishedEffect;
        }
    }

    public void OnFinishedEffect(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        this.effectSpine.gameObject.SetActive(false);
        this.isProgress = false;
    }

    public bool IsProgress()
    {
        return this.isProgress;
    }

    public string SetAnimation(List<string> names)
    {
        string retName = null;

        for (int i = 0; i < names.Count; ++i) {
            // Only the last name is passed loop=true: [appear, idle] sets appear without loop and
            // adds idle with loop. Returns the first name, or null for an empty list.
            bool loop = (0 < (names.Count - i - 1) ? false : true);
            if (retName == null) {
                retName = names[i];
                charSpine.SetAnimation(names[i], loop);
            }
            else {
                charSpine.AddAnimation(names[i], loop, 0);
            }
        }

        return retName;
    }

    public void SetAnimation(string name)
    {
        charSpine.SetAnimation(name, true);
    }

    public void SetDefaultAnimation()
    {
        // Loops defaultAnim as stored by Show; a multi-name show list replays only its first name
        // here.
        charSpine.SetAnimation(this.defaultAnim, true);
    }

    // この人が話し中なので一番手前に持ってくる
    public void StepForward()
    {
        this.charSpine.sortingOrder = 50;
        this.charSpine.color = Color.white;
    }

    // 他の人が話し中なので一番後ろに回す
    public void StepBack()
    {
        this.charSpine.sortingOrder = this.defaultDepth;
        this.charSpine.color = shadowColor;
    }

    // キャラ側の設定している吹き出しタイプを返す
    public StoryData.BOXTYPE GetBoxType()
    {
        return this.textBoxType;
    }

    // SpineCharで個別処理している場合にOnClickも関数が無いとCompile警告になるので
    void OnClick() { }

    // 会話中以外のキャラに付ける暗転色
    private static Color shadowColor = new Color(0.4f, 0.4f, 0.4f, 1.0f);
}
