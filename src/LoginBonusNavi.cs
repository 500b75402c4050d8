/*
 * Drives a login bonus navigator character's Spine animation and voice. AddAssets must run first:
 * it records the asset and voice names and queues both bundles on the loader. After loading, Init
 * reads those names to build the skeleton, loop the idle animation "001" and fetch the voice clip.
 * The other methods switch animations or play and stop the clip.
 */
using UnityEngine;

public class LoginBonusNavi : MonoBehaviour {

    static int defaultVoiceID = 750;


    public SpineUtility creator;

    string assetName;
    string voiceName;
    AudioClip voiceClip;
    int voiceID;

    public void AddAssets(AssetBundleLoader loader, int naviId, int voice)
    {
        // A voice of 0 falls back to 750, so naviId 3 with voice 0 queues "voice/3_750".
        voiceID = voice == 0 ? defaultVoiceID : voice;

        assetName = "quest/navi/navi_char_" + naviId;
        loader.Add(assetName);
        voiceName = string.Format("{0}_{1}", naviId, voiceID);
        loader.Add("voice/" + voiceName);
    }

    public void Init(AssetBundleLoader loader, int naviId)
    {
        var asset = new SpineUtility.SpineAssetDirect(assetName, "motion");
        SkeletonDataAsset skeleton = SpineUtility.Load(asset, loader);
        creator.Create(skeleton, string.Empty, null, -1);
        creator.defaultMix = 0.2f;
        creator.SetAnimation("001", true);

        // The as cast yields null for anything that is not an AudioClip, and then PlayVoice and
        // StopVoice do nothing.
        voiceClip = loader.LoadObject("voice/" + voiceName, voiceName) as AudioClip;
    }

    public void PopupAnimation()
    {
        creator.SetAnimation("PopUp", false);
        // Queued to start once PopUp finishes, returning the character to the idle loop.
        creator.AddAnimation("001", true, 0);
    }

    public void PlayVoice()
    {
        if (voiceClip != null)
        {
            MonoSingleton<SoundManager>.instance.PlayVoice(voiceClip, null);
        }
    }

    public void StopVoice()
    {
        if (voiceClip != null)
        {
            MonoSingleton<SoundManager>.instance.StopVoice();
        }
    }

    public void SpeakStart()
    {
        creator.SetAnimation("001_2", true);
    }

    public void SpeakFinish()
    {
        creator.SetAnimation("001", true);
    }
}
