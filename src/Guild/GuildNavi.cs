/*
 * Drives the guild navigator character, a Spine animation plus voice clips. AddAssets must run
 * first: it stores the id and actions and registers the bundles with the loader. LoadAssets then
 * builds the voice table and the skeleton. PlayAction plays the first action's voice and first
 * animation, and a tap (OnClick) plays a random action. Update polls SoundManager each frame until
 * the voice stops, then calls OnFinishedVoice. That method moves to the action's second animation
 * and fires the pending action callback once. PlayPopup plays "PopUp" once, then either fires its
 * callback or returns to the earlier loop.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Guild
{
  public class GuildNavi : MonoBehaviour
  {
    [SerializeField]
    public SpineUtility spine;
    private int naviId;
    private string assetName;
    private List<GuildData.NaviAction> naviActions;
    private GuildData.NaviAction currentAction;
    /// <summary>
    /// Keyed by the action's voice name; filled only in LoadAssets.
    /// </summary>
    private Dictionary<string, AudioClip> voiceClips = new Dictionary<string, AudioClip>();
    /// <summary>
    /// Set when a voice starts and cleared by Update once SoundManager reports the voice has
    /// stopped.
    /// </summary>
    private GuildNavi.OnFinishedCallback onFinishedVoice;
    private GuildNavi.OnFinishedCallback onFinishedPopup;
    private GuildNavi.OnFinishedCallback onFinishedAction;

    public void AddAssets(AssetBundleLoader loader, int id, List<GuildData.NaviAction> actions = null)
    {
      this.naviId = id;
      this.naviActions = actions;
      // For example, id 3 gives "quest/navi/navi_char_3".
      this.assetName = "quest/navi/navi_char_" + (object) this.naviId;
      loader.Add(this.assetName);
      if (this.naviActions == null)
        return;
      using (List<GuildData.NaviAction>.Enumerator enumerator = this.naviActions.GetEnumerator())
      {
        while (enumerator.MoveNext())
          loader.Add("voice/" + enumerator.Current.voice);
      }
    }

    public void LoadAssets(AssetBundleLoader loader, string anim = "001")
    {
      if (this.naviActions != null)
      {
        using (List<GuildData.NaviAction>.Enumerator enumerator = this.naviActions.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            GuildData.NaviAction current = enumerator.Current;
            AudioClip audioClip = loader.LoadObject("voice/" + current.voice, current.voice) as AudioClip;
            // Dictionary.Add throws on a repeated key, so two actions with the same voice name, or
            // a second LoadAssets call, would throw here.
            this.voiceClips.Add(current.voice, audioClip);
          }
        }
      }
      SpineUtility.SpineAssetDirect asset = new SpineUtility.SpineAssetDirect(this.assetName, "motion");
      this.spine.Create(SpineUtility.Load(asset, loader), string.Empty, (string) null);
      this.spine.defaultMix = 0.2f;
      this.spine.SetAnimation(anim, true);
    }

    public void PlayPopup(GuildNavi.OnFinishedCallback callback = null)
    {
      this.onFinishedPopup = callback;
      string animationName = this.spine.skeletonAnimation.AnimationName;
      Spine.TrackEntry trackEntry = this.spine.SetAnimation("PopUp", false);
      if (callback != null)
        trackEntry.Complete += new Spine.AnimationState.CompleteDelegate(this.OnComplete);
      else
        this.spine.AddAnimation(animationName, true, 0.0f);
    }

    /// <summary>
    /// Clears the stored callback before invoking it, so further Complete events on the same entry
    /// do nothing.
    /// </summary>
    private void OnComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
      if (this.onFinishedPopup == null)
        return;
      GuildNavi.OnFinishedCallback finishedPopup = this.onFinishedPopup;
      this.onFinishedPopup = (GuildNavi.OnFinishedCallback) null;
      finishedPopup();
    }

    public void PlayAction(GuildNavi.OnFinishedCallback callback = null)
    {
      // Does nothing when there are no actions.
      if (this.naviActions == null || 0 >= this.naviActions.Count)
        return;
      MonoSingleton<SoundManager>.instance.StopVoice();
      this.currentAction = this.naviActions[0];
      // The voice table lookup throws if LoadAssets has not loaded this voice.
      MonoSingleton<SoundManager>.instance.PlayVoice(this.voiceClips[this.currentAction.voice], (object) null);
      this.onFinishedVoice = new GuildNavi.OnFinishedCallback(this.OnFinishedVoice);
      this.onFinishedAction = callback;
      // With no animations the voice still plays, and the callback still fires when the voice
      // ends.
      if (1 > this.currentAction.anims.Count)
        return;
      this.spine.SetAnimation(this.currentAction.anims[0], true);
    }

    private void OnClick()
    {
      if (this.naviActions == null || 0 >= this.naviActions.Count)
        return;
      MonoSingleton<SoundManager>.instance.StopVoice();
      // Random.Range with int bounds excludes the maximum, so the index is always valid. This path
      // leaves any pending `onFinishedAction` in place.
      this.currentAction = this.naviActions[Random.Range(0, this.naviActions.Count)];
      MonoSingleton<SoundManager>.instance.PlayVoice(this.voiceClips[this.currentAction.voice], (object) null);
      this.onFinishedVoice = new GuildNavi.OnFinishedCallback(this.OnFinishedVoice);
      if (1 > this.currentAction.anims.Count)
        return;
      this.spine.SetAnimation(this.currentAction.anims[0], true);
    }

    /// <summary>
    /// For example, anims ["a","b"] loop "a" while speaking and switch to "b" after. An action with
    /// a single animation keeps "a".
    /// </summary>
    private void OnFinishedVoice()
    {
      if (2 <= this.currentAction.anims.Count)
        this.spine.SetAnimation(this.currentAction.anims[1], true);
      if (this.onFinishedAction == null)
        return;
      GuildNavi.OnFinishedCallback finishedAction = this.onFinishedAction;
      this.onFinishedAction = (GuildNavi.OnFinishedCallback) null;
      finishedAction();
    }

    private void Update()
    {
      // The callback is cleared before it runs, so each voice end is handled only once.
      if (this.onFinishedVoice == null || MonoSingleton<SoundManager>.instance.IsPlayingVoice())
        return;
      GuildNavi.OnFinishedCallback finishedVoice = this.onFinishedVoice;
      this.onFinishedVoice = (GuildNavi.OnFinishedCallback) null;
      finishedVoice();
    }

    public delegate void OnFinishedCallback();
  }
}
