/*
 * Wraps its required AudioSource with a linear volume fade from `from` to `to` over duration,
 * applied each frame in Update. A stop with a fade marks the object for deletion, and it is
 * destroyed when the fade-out completes. In one-shot mode fades are ignored; once playback ends,
 * onFinished is called and the object is destroyed. srcName is the GameObject name, which
 * SoundManager compares to find the track already playing.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundSource : MonoBehaviour {

    public enum FADE
    {
        NONE = 0,
        IN = 1,
        OUT = 2,
    };

    [HideInInspector] public float from = 1.0f;
    [HideInInspector] public float to = 1.0f;
    [HideInInspector] public float duration = 1.0f;

    private AudioSource _source;
    private bool delete;

    private float startTime;

    private FADE fade;

    public OnFinished onFinished;
    public delegate void OnFinished();

    private bool oneshot;

    private AudioSource source
    {
        // Looks up the AudioSource once and caches it.
        get { return _source ?? (_source = GetComponent<AudioSource>()); }
    }

    public string srcName
    {
        get {
            return this.gameObject.name;
        }
        set {
            this.gameObject.name = value;
        }
    }

    public AudioClip clip
    {
        get { return source.clip; }
        set { source.clip = value; }
    }

    public float volume
    {
        get { return source.volume; }
        set { source.volume = value; }
    }

    public bool loop
    {
        get { return source.loop; }
        set { source.loop = value; }
    }

    public bool mute
    {
        get { return source.mute; }
        set { source.mute = value; }
    }

    /// <summary>
    /// A fade is set up only when duration is above 0. Otherwise the volume is left as it was, so
    /// Play() keeps whatever volume was set before.
    /// </summary>
    public void Play(float from, float to, float duration = 0.0f)
    {
        if (source.clip == null) return;

        startTime = Time.time;
        this.from = from;
        this.to = to;
        this.duration = duration;

        if (duration > 0.0f) {
            fade = FADE.IN;
            source.volume = from;
        }
        else fade = FADE.NONE;

        source.Play();
    }

    public void Play()
    {
        Play(0, 0, 0);
    }

    /// <summary>
    /// Setting oneshot makes Update skip fades and only wait for playback to end.
    /// </summary>
    public void PlayOnshot(OnFinished callback=null)
    {
        this.onFinished = callback;
        oneshot = true;
        loop = false;
        Play(0, 0, 0);
    }

    /// <summary>
    /// With duration 0 the object is destroyed immediately, so the instance must not be used
    /// afterwards; with a fade, the delete flag makes Update destroy it once the fade-out
    /// completes.
    /// </summary>
    public void Stop(float from, float to, float duration = 0.0f)
    {
        delete = true;
        startTime = Time.time;
        this.from = from;
        this.to = to;
        this.duration = duration;

        if (duration > 0.0f)
        {
            fade = FADE.OUT;
            source.volume = from;
        }
        else
        {
            source.Stop();
            DestroyImmediate(this.gameObject);
        }
    }

    public void Stop()
    {
        Stop(0, 0, 0);
    }

    /// <summary>
    /// Unlike Play, the volume is not set here; the next Update moves it to the lerped level.
    /// </summary>
    public void FadeIn(float from, float to, float duration = 1.0f)
    {
        if (source.clip == null || fade == FADE.IN) return;

        startTime = Time.time;
        this.from = from;
        this.to = to;
        this.duration = duration;
        fade = FADE.IN;
    }

    public void FadeOut(float from, float to, float duration = 1.0f)
    {
        if (source.clip == null || fade == FADE.OUT) return;

        startTime = Time.time;
        this.from = from;
        this.to = to;
        this.duration = duration;
        fade = FADE.OUT;
    }

    void Update()
    {
        if (oneshot)
        {
            if (!source.isPlaying)
            {
                if (onFinished != null) onFinished();
                DestroyImmediate(this.gameObject);
            }
            return;
        }

        if (fade == FADE.NONE) return;

        // From 0.6 to 0 over 1 s, at 0.25 s t is 0.25 and the volume is 0.45; Clamp01 keeps both t
        // and the volume within 0–1.
        float t = (duration > 0.0f) ? Mathf.Clamp01((Time.time - startTime) / duration) : 1.0f;
        source.volume = Mathf.Clamp01(Mathf.Lerp(from, to, t));
        if (t >= 1.0f)
        {
            // Only a completed fade-out on an object marked by Stop destroys it; a completed
            // fade-in just clears the fade state.
            if (fade == FADE.OUT)
            {
                fade = FADE.NONE;
                if (delete)
                {
                    source.Stop();
                    DestroyImmediate(this.gameObject);
                }
            }
            else fade = FADE.NONE;
        }
    }
}
