/*
 * Drives a colosseum guide character built from a Spine skeleton. It queues the character's asset
 * bundle and each action's voice clip on an AssetBundleLoader, and after loading it builds the
 * skeleton and caches the clips by voice name. The calls run in order: AddAssets (or SetParam plus
 * AddVoiceAssets) before the loader runs, then LoadAssets or AddVoiceClips once loading has
 * finished. Playing an action starts its voice and its first animation. Update polls the shared
 * SoundManager each frame, and once the voice stops, OnFinishedVoice switches to the action's
 * second animation and fires the caller's callback. StopAction ends a voice early through the same
 * path.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;

/// <summary>
/// naviキャラ.
/// </summary>
public class ColosseumNavi : MonoBehaviour
{
    /// <summary>
    /// The spine.
    /// </summary>
    [SerializeField]
    public SpineUtility spine;

    /// <summary>
    /// Gets the chara spine.
    /// </summary>
    /// <value>The chara spine.</value>
    public SpineUtility charaSpine { get { return spine; } }

    private int naviId;
    /// <summary>
    /// Bundle path built from the id, e.g. id 3 gives "quest/navi/navi_char_3"; LoadAssets reads
    /// the Spine assets from it.
    /// </summary>
    private string assetName;
    /// <summary>
    /// Clips are keyed by voice name and each name is stored once, so actions that share a voice
    /// share one clip. Every action that is played must have its voice here, because the play
    /// methods index this dictionary directly.
    /// </summary>
    private Dictionary<string, AudioClip> voiceClips = new Dictionary<string, AudioClip>();

    private List<ColosseumData.NaviAction> naviActions;

    /// <summary>
    /// The action last started; OnFinishedVoice reads its animation list, so it is always set
    /// before onFinishedVoice.
    /// </summary>
    private ColosseumData.NaviAction currentAction;

    /// <summary>
    /// Set when an action's voice starts. Update or StopAction clears it before invoking it, so the
    /// finish step runs once per voice.
    /// </summary>
    private OnFinishedCallback onFinishedVoice;
    private OnFinishedCallback onFinishedPopup;
    private OnFinishedCallback onFinishedAction;

    public delegate void OnFinishedCallback();

    /// <summary>
    /// Navis the asset load.
    /// </summary>
    public void AddAssets(AssetBundleLoader loader, int id, List<ColosseumData.NaviAction> actions = null)
    {
        naviId = id;

        naviActions = actions;

        assetName = "quest/navi/navi_char_" + naviId;

        loader.Add(assetName);

        if (naviActions != null)
        {
            foreach (var ac in naviActions)
            {
                // Each action's voice is queued under "voice/<name>", the same path that
                // LoadAssets and AddVoiceClips read back.
                loader.Add("voice/" + ac.voice);
            }
        }
    }

    /// <summary>
    /// Sets the same state as AddAssets but queues nothing on a loader; the voice bundles can be
    /// queued separately with AddVoiceAssets.
    /// </summary>
    public void SetParam(int id, List<ColosseumData.NaviAction> actions = null)
    {
        naviId = id;

        naviActions = actions;

        assetName = "quest/navi/navi_char_" + naviId;
    }

    public void LoadAssets(AssetBundleLoader loader, string anim = "001")
    {
        // Clearing first drops clips added earlier through AddVoiceClip or AddVoiceClips, so only
        // the current actions' voices remain.
        voiceClips.Clear();

        if (naviActions != null)
        {
            foreach (var ac in naviActions)
            {
                if (!voiceClips.ContainsKey(ac.voice))
                {
                    // The as cast yields null if the loaded object is not an AudioClip, and that
                    // null is what gets stored.
                    voiceClips.Add(ac.voice, loader.LoadObject("voice/" + ac.voice, ac.voice) as AudioClip);
                }
            }
        }

        var assetsData = new SpineUtility.SpineAssetDirect(assetName, "motion");
        var assets = SpineUtility.Load(assetsData, loader);
        spine.Create(assets);
        // 0.2 is the default blend that OnFinishedVoice restores after PlayAction has set it to 0.
        spine.defaultMix = 0.2f;
        spine.SetAnimation(anim, true);

        // isInit becomes true only here, after the skeleton has been created and the clips cached.
        isInit = true;
    }

    // ロード済みのものから追加
    public void AddVoiceClip(string id, AudioClip clip)
    {
        // An existing entry wins, so a clip passed again under the same id is ignored.
        if (voiceClips.ContainsKey(id)) return;

        voiceClips.Add(id, clip);
    }

    public void SetActions(List<ColosseumData.NaviAction> actions)
    {
        naviActions = actions;
    }

    /// <summary>
    /// Queues voice bundles for extra actions without changing naviActions; use it with
    /// AddVoiceClips after the load.
    /// </summary>
    public void AddVoiceAssets(AssetBundleLoader loader, List<ColosseumData.NaviAction> actions)
    {
        if (actions != null)
        {
            foreach (var ac in actions)
            {
                loader.Add("voice/" + ac.voice);
            }
        }
    }

    /// <summary>
    /// Unlike LoadAssets, this keeps the existing clips and only adds names that are missing.
    /// </summary>
    public void AddVoiceClips(AssetBundleLoader loader, List<ColosseumData.NaviAction> actions)
    {
        if (actions != null)
        {
            foreach (var ac in actions)
            {
                if (!voiceClips.ContainsKey(ac.voice))
                {
                    voiceClips.Add(ac.voice, loader.LoadObject("voice/" + ac.voice, ac.voice) as AudioClip);
                }
            }
        }
    }

    /// <summary>
    /// Plaies the popup.
    /// </summary>
    public void PlayPopup(OnFinishedCallback callback = null)
    {
        onFinishedPopup = callback;

        // The looping animation from before the popup is saved so it can be queued again
        // afterwards.
        var previous = spine.skeletonAnimation.AnimationName;
        var track = spine.SetAnimation("PopUp", false);

        // With a callback, the previous animation is not requeued, so the callback decides what
        // follows. The field is nulled before the call, so the handler fires at most once even if
        // Complete is raised again.
        if (callback != null)
        {
            track.Complete += delegate (Spine.AnimationState state, int trackIndex, int loopCount)
            {
                if (onFinishedPopup != null)
                {
                    var call = onFinishedPopup;

                    onFinishedPopup = null;

                    call();
                }
            };
        }
        else
        {
            // Without a callback, the saved animation is queued to loop right after PopUp, with
            // zero delay.
            spine.AddAnimation(previous, true, 0f);
        }
    }

    public void PlayAction(OnFinishedCallback callback = null)
    {
        // Always plays the first action. A null or empty list does nothing, and the callback is
        // not stored.
        if (naviActions != null && 0 < naviActions.Count)
        {
            // Stopping the current voice first keeps only one voice playing at a time.
            MonoSingleton<SoundManager>.instance.StopVoice();

            currentAction = naviActions[0];

            // Throws KeyNotFoundException if LoadAssets, AddVoiceClip or AddVoiceClips has not
            // cached this voice.
            MonoSingleton<SoundManager>.instance.PlayVoice(voiceClips[currentAction.voice]);
            onFinishedVoice = new OnFinishedCallback(OnFinishedVoice);
            onFinishedAction = callback;

            Debug.Log("Action: " + currentAction.voice + " [" + string.Join(",", currentAction.anims.ToArray()) + "]");

            // A mix of 0 starts the first animation without blending; OnFinishedVoice sets the mix
            // back to 0.2 only when a second animation exists.
            if (1 <= currentAction.anims.Count)
            {
                spine.defaultMix = 0f;
                spine.skeletonAnimation.zSpacing = 100f;

                spine.SetAnimation(currentAction.anims[0], true);
            }
        }
    }

    public void PlayRandomAction()
    {
        // Behaves like a tap: it plays a random action and sets no finish callback.
        OnClick();
    }

    /// <summary>
    /// The given action need not be in naviActions, but its voice must be cached. Unlike
    /// PlayAction, this leaves the current mix and zSpacing unchanged.
    /// </summary>
    public void PlaySingleAction(ColosseumData.NaviAction action, OnFinishedCallback callback = null)
    {
        MonoSingleton<SoundManager>.instance.StopVoice();

        currentAction = action;

        MonoSingleton<SoundManager>.instance.PlayVoice(voiceClips[currentAction.voice]);
        onFinishedVoice = new OnFinishedCallback(OnFinishedVoice);
        onFinishedAction = callback;

        Debug.Log("Action: " + currentAction.voice + " [" + string.Join(",", currentAction.anims.ToArray()) + "]");

        if (1 <= currentAction.anims.Count)
        {
            spine.SetAnimation(currentAction.anims[0], true);
        }
    }

    /// <summary>
    /// Ends the voice early and runs the same finish step as a natural end; it does nothing if no
    /// voice is pending.
    /// </summary>
    public void StopAction()
    {
        if (onFinishedVoice != null)
        {
            MonoSingleton<SoundManager>.instance.StopVoice();

            var call = onFinishedVoice;

            onFinishedVoice = null;

            call.Invoke();
        }
    }

    // タッチ
    private void OnClick()
    {
        // Random.Range with int arguments excludes the upper bound, so with 3 actions the index is
        // 0, 1 or 2.
        if (naviActions != null && 0 < naviActions.Count)
        {
            MonoSingleton<SoundManager>.instance.StopVoice();

            // random action
            currentAction = naviActions[Random.Range(0, naviActions.Count)];

            MonoSingleton<SoundManager>.instance.PlayVoice(voiceClips[currentAction.voice]);
            onFinishedVoice = new OnFinishedCallback(OnFinishedVoice);

            Debug.Log("Action: " + currentAction.voice + " [" + string.Join(",", currentAction.anims.ToArray()) + "]");

            if (1 <= currentAction.anims.Count)
            {
                spine.SetAnimation(currentAction.anims[0], true);
            }
        }
    }

    private void OnFinishedVoice()
    {
        // An action with one animation keeps looping it. With two or more, the second one loops
        // after the voice ends, so for anims [a, b], a plays during speech and b afterwards.
        if (2 <= currentAction.anims.Count)
        {
            spine.defaultMix = 0.2f;

            spine.SetAnimation(currentAction.anims[1], true);
        }

        // The field is nulled before the call, so a callback that starts another action can store
        // a new one.
        if (onFinishedAction != null)
        {
            var call = onFinishedAction;

            onFinishedAction = null;

            call();
        }
    }

    private void Update()
    {
        // The end is detected when the shared SoundManager reports no voice playing, so a voice
        // stopped by any other caller also ends the action.
        if (onFinishedVoice != null)
        {
            if (!MonoSingleton<SoundManager>.instance.IsPlayingVoice())
            {
                var call = onFinishedVoice;

                onFinishedVoice = null;

                call();
            }
        }
    }

    /// <summary>
    /// False until LoadAssets completes.
    /// </summary>
    public bool isInit;
}
