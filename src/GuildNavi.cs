/*
 * Drives a Spine navigator character with voice lines. AddAssets queues the character bundle and
 * one voice bundle for each action. LoadAssets, after loading, caches each voice clip by name,
 * builds the skeleton and loops the starting animation. PlayAction plays the first action and
 * OnClick a random one; Update polls SoundManager and, when the voice stops, OnFinishedVoice
 * switches to the action's second animation and runs the caller's callback. PlayPopup plays
 * "PopUp" once and then returns to the previous animation or calls a callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildNavi : MonoBehaviour
{
    public delegate void OnFinishedCallback();

    [SerializeField]
    public SpineUtility spine;

    private int naviId;

    private string assetName;

    private List<GuildData.NaviAction> naviActions;

    private GuildData.NaviAction currentAction;

    private OnFinishedCallback onFinishedVoice;

    private OnFinishedCallback onFinishedPopup;

    private OnFinishedCallback onFinishedAction;

    /// <summary>
    /// Keyed by voice name; Dictionary.Add throws when two actions share a voice or LoadAssets runs
    /// twice.
    /// </summary>
    private Dictionary<string, AudioClip> voiceClips = new Dictionary<string, AudioClip>();

    public void AddAssets(AssetBundleLoader loader, int id, List<GuildData.NaviAction> actions = null)
    {
        naviId = id;
        naviActions = actions;
        assetName = "quest/navi/navi_char_" + naviId;
        loader.Add(assetName);
        if (naviActions != null)
        {
            foreach (GuildData.NaviAction naviAction in naviActions)
            {
                loader.Add("voice/" + naviAction.voice);
            }
        }
    }

    public void LoadAssets(AssetBundleLoader loader, string anim = "001")
    {
        if (naviActions != null)
        {
            foreach (GuildData.NaviAction naviAction in naviActions)
            {
                AudioClip value = loader.LoadObject("voice/" + naviAction.voice, naviAction.voice) as AudioClip;
                voiceClips.Add(naviAction.voice, value);
            }
        }
        SpineUtility.SpineAssetDirect asset = new SpineUtility.SpineAssetDirect(assetName, "motion");
        spine.Create(SpineUtility.Load(asset, loader), string.Empty);
        // Spine mix times are in seconds, so animations crossfade over 0.2 s.
        spine.defaultMix = 0.2f;
        spine.SetAnimation(anim, true);
    }

    public void PlayPopup(OnFinishedCallback callback = null)
    {
        onFinishedPopup = callback;
        string animationName = spine.skeletonAnimation.AnimationName;
        // The current animation name is read before "PopUp" replaces it, so it can be queued again
        // afterwards.
        Spine.TrackEntry trackEntry = spine.SetAnimation("PopUp", false);
        if (callback != null)
        {
            trackEntry.Complete += OnComplete;
        }
        else
        {
            // Without a callback the previous animation is queued to loop after "PopUp"; with one,
            // no animation is queued and the callback decides what follows.
            spine.AddAnimation(animationName, true);
        }
    }

    private void OnComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        if (onFinishedPopup != null)
        {
            // Cleared before the call so a callback that starts another popup keeps its new
            // callback and does not trigger twice.
            OnFinishedCallback obj = onFinishedPopup;
            onFinishedPopup = null;
            obj();
        }
    }

    public void PlayAction(OnFinishedCallback callback = null)
    {
        if (naviActions != null && 0 < naviActions.Count)
        {
            MonoSingleton<SoundManager>.instance.StopVoice();
            currentAction = naviActions[0];
            // Throws KeyNotFoundException unless LoadAssets has cached this voice.
            MonoSingleton<SoundManager>.instance.PlayVoice(voiceClips[currentAction.voice]);
            // Arms the polling in Update, which calls OnFinishedVoice once the voice stops.
            onFinishedVoice = OnFinishedVoice;
            onFinishedAction = callback;
            if (1 <= currentAction.anims.Count)
            {
                spine.SetAnimation(currentAction.anims[0], true);
            }
        }
    }

    private void OnClick()
    {
        if (naviActions != null && 0 < naviActions.Count)
        {
            MonoSingleton<SoundManager>.instance.StopVoice();
            // Unity's int Random.Range excludes the upper bound, so any action can be picked.
            currentAction = naviActions[UnityEngine.Random.Range(0, naviActions.Count)];
            MonoSingleton<SoundManager>.instance.PlayVoice(voiceClips[currentAction.voice]);
            // onFinishedAction is left as it is, so a pending PlayAction callback still runs when
            // this voice ends.
            onFinishedVoice = OnFinishedVoice;
            if (1 <= currentAction.anims.Count)
            {
                spine.SetAnimation(currentAction.anims[0], true);
            }
        }
    }

    private void OnFinishedVoice()
    {
        if (2 <= currentAction.anims.Count)
        {
            spine.SetAnimation(currentAction.anims[1], true);
        }
        if (onFinishedAction != null)
        {
            OnFinishedCallback obj = onFinishedAction;
            onFinishedAction = null;
            obj();
        }
    }

    private void Update()
    {
        if (onFinishedVoice != null && !MonoSingleton<SoundManager>.instance.IsPlayingVoice())
        {
            // Cleared before the call so the voice callback runs only once per voice.
            OnFinishedCallback finishedVoice = onFinishedVoice;
            onFinishedVoice = null;
            finishedVoice();
        }
    }
}
