/*
 * Keeps name-keyed tables of BGM, SE and voice clips and plays them. SE, jingles and voices go
 * through fixed AudioSources, while each BGM track gets its own SoundSource cloned from a
 * template. BGM tracks are looked up by BgmId, optionally remapped through a server-supplied
 * overwrite table, and bundle-loaded clips are registered under the resulting number as a string.
 * Mute and the three volumes are pushed to the matching live sources when set, and are read from
 * or saved to the config endpoint as 0–100 integers. A jingle lowers the current BGM while it
 * plays and fades it back afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class SoundManager : MonoSingleton<SoundManager>
{
	/// <summary>
	/// Pairs a BGM clip with a resident flag; resident entries survive UnRegistBGM and only go when
	/// ResetSoundManager clears the whole table.
	/// </summary>
	private class BgmRegistInfo {
		public AudioClip clip;
		public bool resident;
		public BgmRegistInfo(AudioClip clip, bool resident) {
			this.clip = clip;
			this.resident = resident;
		}
	}

	/// <summary>
	/// When false, OnInitialize registers no clips and CoPlayBGM neither loads nor plays.
	/// </summary>
	public static bool enableSound = true;
    /// <summary>
    /// Keys are clip names for the inspector lists, or the numeric id as text for bundle-loaded
    /// tracks.
    /// </summary>
    private Dictionary<string, BgmRegistInfo> _bgmList = new Dictionary<string, BgmRegistInfo>();
    private Dictionary<string, AudioClip> _seList = new Dictionary<string, AudioClip>();
    private Dictionary<string, AudioClip> _voiceList = new Dictionary<string, AudioClip>();
    /// <summary>
    /// StopBGM nulls this at once even while the old source is still fading out, so PlayBGM can
    /// start a new source beside the fading one and the two overlap as a crossfade.
    /// </summary>
    private SoundSource _currentBgmSource;
    
	[SerializeField] private AssetBundleLoader bgmLoader;
	[SerializeField] private AssetBundleLoader voiceLoader;

    /// <summary>
    /// All four channels are stopped before the tables are cleared, then OnInitialize registers the
    /// inspector and default clips again.
    /// </summary>
    public void ResetSoundManager()
    {
        StopBGM(false);
        StopVoice();
        StopSE();
        StopJingle();
        _bgmList.Clear();
        _seList.Clear();
        _voiceList.Clear();

        OnInitialize();
    }

	[SerializeField] private AudioClip defaultBGM;
	[SerializeField] private AudioClip defaultSE;
	[SerializeField] private AudioClip defaultVoice;

	[SerializeField] private GameObject _sndSource;
    [SerializeField] private GameObject _sndSourceContainer;

	[SerializeField] private AudioSource _seSource;
    [SerializeField] private AudioSource _jingleSource;
    [SerializeField] private AudioSource _voiceSource;
    [SerializeField] private AudioSource _regVoiceSource;

	[SerializeField] private List<AudioClip> bgmlist;
    [SerializeField] private List<AudioClip> selist;

    [SerializeField] public List<int> preLoadSeList;

    [SerializeField] private List<EventDelegate> onChange = new List<EventDelegate>();
	private bool _isMute;
	public bool isMute {
		get { return _isMute; }
		// The four AudioSources are written without null checks, so they must be assigned before
		// mute is set; onChange listeners run after every assignment, even when the value is
		// unchanged.
		set {
			_isMute = value;
			if (_currentBgmSource != null) _currentBgmSource.mute = isMute;

			_seSource.mute = isMute;
			_jingleSource.mute = isMute;
			_voiceSource.mute = isMute;
			_regVoiceSource.mute = isMute;
			EventDelegate.Execute(onChange);
		}
	}

	private float _bgmVolume = 0.6f;
	public float BGMVolume {
		get { return _bgmVolume; }
		// Only the current BGM source is updated; a source that is still fading out keeps its own
		// fade target, and later plays pick up the stored value.
		set {
			_bgmVolume = value;
			if (_currentBgmSource != null) _currentBgmSource.volume = _bgmVolume;
		}
	}

	private float _seVolume = 0.6f;
	public float SEVolume {
		get { return _seVolume; }
		set {
			_seVolume = value;
			// Jingles also use this volume, and CoPlayJingle derives the lowered BGM level from
			// it.
			if (_seSource) _seSource.volume = _seVolume;
			if (_jingleSource) _jingleSource.volume = _seVolume;
		}
	}

	private float _voiceVolume = 0.8f;
	public float VoiceVolume {
		get { return _voiceVolume; }
		set {
			_voiceVolume = value;
			if (_voiceSource)
			{
				_voiceSource.volume = _voiceVolume;
				_regVoiceSource.volume = _voiceVolume;
			}
		}
	}

    /// <summary>
    /// Expects at least four entries: a mute flag where only "1" means muted, then three integer
    /// percentages. For example, {"0","60","60","80"} gives unmuted, 0.6, 0.6 and 0.8, and
    /// non-integer text makes int.Parse throw.
    /// </summary>
    public void SetConfig(object[] config)
    {
        isMute = config[0].ToString() == "1";
        BGMVolume = int.Parse(config[1].ToString()) / 100f;
        SEVolume = int.Parse(config[2].ToString()) / 100f;
        VoiceVolume = int.Parse(config[3].ToString()) / 100f;
    }

	/// <summary>
	/// Reverse of SetConfig: volumes are scaled to percent and truncated, so a volume of 0.555 is
	/// sent as "55".
	/// </summary>
	public void SaveConfig() {
        ProtocolService.DefaultService request = new ProtocolService.DefaultService();
        request.url = "mypage/config/";
        string[] param = new string[4];
        param[0] = !isMute ? "0" : "1";
        param[1] = ((int)(BGMVolume * 100)).ToString();
        param[2] = ((int)(SEVolume * 100)).ToString();
        param[3] = ((int)(VoiceVolume * 100)).ToString();        
        request.request.param.Add("sndconf", param);
        request.onRecieveResponse += OnRecieveResponse;
        ProtocolManager.Request(request);
	}

    public void OnRecieveResponse(ProtocolService.ProtocolServiceBase service)
    {

    }

	/// <summary>
	/// ConfigMenu.LoadConfig is called before the enableSound check, so it runs even when sound is
	/// disabled.
	/// </summary>
	public override void OnInitialize()
	{
        ConfigMenu.LoadConfig(null);
        if (!enableSound)
            return;
		
		foreach (AudioClip clip in bgmlist)
		{
			RegistBGM(clip.name, clip, true);
		}

		foreach (AudioClip clip in selist)
		{
			RegistSE(clip.name, clip);
		}

        // RegistBGM ignores a null clip, so an unassigned default BGM is skipped, while RegistSE
        // and RegistVoice store a null clip as given.
        RegistBGM("defaultBGM", defaultBGM, false);
        RegistSE("defaultSE", defaultSE);
        RegistVoice("defaultVoice", defaultVoice);
	}

	// 上書きリストを更新
	Dictionary<BgmId, int> bgmOverwriteDict = new Dictionary<BgmId, int>();
	/// <summary>
	/// Clears and refills the remap table. Each key is a BgmId number as text and each value is the
	/// id to load instead, so {"3": 12} makes BgmId 3 play track "12".
	/// </summary>
	internal void OverWriteBgm(IDictionary<string, System.Object> data)
	{
		bgmOverwriteDict.Clear();
		foreach (var key in data.Keys) {
			bgmOverwriteDict[(BgmId)int.Parse(key)] = int.Parse(data[key].ToString());
		}
	}

	public YieldInstruction LoadBgm()
	{
        return base.StartCoroutine(CoLoadBgm());
	}

	/// <summary>
	/// Makes two passes over every BgmId with the same filter. The first queues each remapped id's
	/// bundle; the second reads the clips after the single Load finishes. Ids of 0 or less and
	/// Title are skipped, so remapping a track to 0 leaves it unloaded.
	/// </summary>
	private IEnumerator CoLoadBgm () {

		foreach (BgmId bgm in Enum.GetValues(typeof(BgmId)))
		{
			// 上書き対象の場合には、対象のIDを取得
			int id = bgmOverwriteDict.ContainsKey(bgm) ? bgmOverwriteDict[bgm] : (int)bgm;
			if (0 < id && bgm != BgmId.Title)
			{
				bgmLoader.Add(string.Format("bgm/{0}", id));
			}
		}
        
		yield return bgmLoader.Load();

		foreach (BgmId bgm in Enum.GetValues(typeof(BgmId)))
		{
			// 上書き対象の場合には、対象のIDを取得
			int id = bgmOverwriteDict.ContainsKey(bgm) ? bgmOverwriteDict[bgm] : (int)bgm;
			if (0 < id && bgm != BgmId.Title)
			{
				var clip = bgmLoader.LoadObject (string.Format ("bgm/{0}", id), "bgm") as AudioClip;
				if (clip != null)
				{
					// The clip is registered under the remapped id, which is the key
					// PlayBGM(BgmId) computes.
					RegistBGM(id.ToString (), clip, false);
				}
			}
		}
	}
	
	// 1曲ずつ読み込み
	public YieldInstruction LoadingBgm(BgmId bgm, bool unload = false)
	{
        return base.StartCoroutine(CoLoadingBgm(bgm, unload));
	}
	/// <summary>
	/// Loads one track only when its remapped id is not yet registered; with unload set, the bundle
	/// is unloaded before being queued again.
	/// </summary>
	private IEnumerator CoLoadingBgm(BgmId bgm, bool unload = false)
	{
		var id = bgmOverwriteDict.ContainsKey(bgm) ? bgmOverwriteDict[bgm] : (int)bgm;

		if (!this.ExistBGM (id.ToString ())) {	
		
			if (unload) {
				bgmLoader.Unload (string.Format ("bgm/{0}", id));
			}
			bgmLoader.Add(string.Format("bgm/{0}", id));
		
			yield return bgmLoader.Load();	
			var clip = bgmLoader.LoadObject (string.Format ("bgm/{0}", id), "bgm") as AudioClip;
			// A missing asset gives a null clip, which RegistBGM ignores, so PlayBGM later finds
			// nothing and plays nothing.
			RegistBGM(id.ToString (), clip, false);
			
		}
		// Both branches wait one more frame before the coroutine ends.
		yield return null;
		
		
	}
	
	// bgmのアセット名
	public static string BgmAssetName(BgmId bgm)
	{
		return BgmAssetName(((int)bgm).ToString());
	}
	public static string BgmAssetName(string id)
	{
		return "bgm/" + id;
	}

	public void RegistLoadedBGM(AssetBundleLoader loader, BgmId bgm) { RegistLoadedBGM(loader, ((int)bgm).ToString()); }
	/// <summary>
	/// The BgmId overload passes the raw enum number, not the remapped id that PlayBGM(BgmId) looks
	/// up.
	/// </summary>
	public void RegistLoadedBGM(AssetBundleLoader loader, string id) {
		var clip = bgmLoader.LoadObject (string.Format ("bgm/{0}", id), "bgm") as AudioClip;
		if (clip != null)
		{
			RegistBGM(id, clip, false);
		}
	}
	
	/// <summary>
	/// The first registration wins: an existing key keeps its clip and resident flag, and null
	/// clips are never stored.
	/// </summary>
	public void RegistBGM(string name, AudioClip audioClip, bool resident=false)
	{
		if (!_bgmList.ContainsKey(name) && audioClip != null)
			_bgmList[name] = new BgmRegistInfo(audioClip, resident);
	}
	public void UnRegistBGM(BgmId bgm) { UnRegistBGM(((int)bgm).ToString()); }
	public void UnRegistBGM(string name)
	{
		if (_bgmList.ContainsKey(name) && !_bgmList[name].resident)
			_bgmList.Remove(name);
	}

	/// <summary>
	/// Clones the _sndSource template under _sndSourceContainer and activates it; the clone
	/// destroys itself once stopped or finished.
	/// </summary>
	public SoundSource CreateSoundSource()
	{
		var newSrcObj = NGUITools.AddChild(_sndSourceContainer, _sndSource);
		SoundSource soundSource = newSrcObj.GetComponent<SoundSource>();
		soundSource.gameObject.SetActive(true);
		return soundSource;
	}

	public bool ExistBGM(string name)
	{
		return _bgmList.ContainsKey(name);
	}

	public IEnumerator CoPlayBGM(BgmId bgm, bool isCrossFade = true, float duration = 1.0f)
	{
		if (_currentBgmSource != null && _currentBgmSource.srcName == base.name) yield break;
		if (enableSound) {
			// Waits for the track to be loaded and registered before PlayBGM looks it up.
			yield return LoadingBgm(bgm);
			PlayBGM(bgm, isCrossFade, duration);
        }
    }

	public void PlayBGM (BgmId bgm, bool isCrossFade = true, float duration = 1.0f) {
		// 上書き対象の場合には、対象のIDを取得
		int id = bgmOverwriteDict.ContainsKey(bgm) ? bgmOverwriteDict[bgm] : (int)bgm;

		PlayBGM(id.ToString (), isCrossFade, duration);
	}
    /// <summary>
    /// A request for the track already playing is ignored. Otherwise the current track is stopped
    /// even when the name is unknown or empty, so an unregistered name silences BGM.
    /// </summary>
    public void PlayBGM(string name, bool isCrossFade = true, float duration = 1.0f)
	{
		if (_currentBgmSource != null && _currentBgmSource.srcName == name) return;
        
		// 再生中のものを停止
		StopBGM(isCrossFade, duration);

		if (name != string.Empty && _bgmList.ContainsKey(name))
		{
			// サウンド再生用Objectを新たに生成
			_currentBgmSource = CreateSoundSource();
			_currentBgmSource.srcName = name;
			_currentBgmSource.clip = _bgmList[name].clip;
			_currentBgmSource.volume = _bgmVolume;
			_currentBgmSource.mute = isMute;

			// 再生
            if (isCrossFade) _currentBgmSource.Play(0.0f, _bgmVolume, duration);
            else _currentBgmSource.Play(_bgmVolume, _bgmVolume, 0.0f);
		}
	}

	public void StopBGM(bool isFade = true, float duration = 1.0f) {
		if (_currentBgmSource != null)
		{
			// The fade starts from _bgmVolume, not from the source's current, possibly lowered,
			// volume.
			if (isFade) _currentBgmSource.Stop(_bgmVolume, 0, duration);
			else _currentBgmSource.Stop(0, 0, 0);
			_currentBgmSource = null;
		}
	}
	
	/// <summary>
	/// The volume argument is the starting level and _bgmVolume is the target; SoundSource ignores
	/// this while it is already fading in.
	/// </summary>
	public void FadeInBGM(float volume, float duration=1.0f) {
		if (_currentBgmSource != null)
		{
			_currentBgmSource.FadeIn(volume, _bgmVolume, duration);
		}
	}

	/// <summary>
	/// Fades from _bgmVolume down to the given level; SoundSource ignores this while it is already
	/// fading out.
	/// </summary>
	public void FadeOutBGM(float volume, float duration=1.0f) {
		if (_currentBgmSource != null)
		{
			_currentBgmSource.FadeOut(_bgmVolume, volume, duration);
		}
	}

	/// <summary>
	/// Each id is unregistered before loading, so an id whose clip is missing from this loader ends
	/// up with no entry at all.
	/// </summary>
	public void PreLoadSE(AssetBundleLoader loader)
	{
		foreach (var i in preLoadSeList) {
			UnRegistSE(i.ToString());
			var clip = loader.LoadObject ("se/"+i.ToString(), i.ToString()) as AudioClip;
			if (clip != null) RegistSE(i.ToString(), clip);
		}
	
	}
	
	/// <summary>
	/// Overwrites any existing entry, unlike RegistBGM.
	/// </summary>
	public void RegistSE(string name, AudioClip audioClip)
	{
		_seList[name] = audioClip;
	}

    public AudioClip GetSE(string name)
    {
        //コンテンツ内でSEをアクセスしたいケースがあるため
        if (_seList.ContainsKey(name))
        {
            return _seList[name];
        }
        return null;
    }

	public void UnRegistSE(string name)
	{
		if (_seList.ContainsKey(name))
			_seList.Remove(name);
	}


	public bool ExistSE(string name)
	{
		return this._seList != null &&  this._seList.ContainsKey(name);
	}


	private bool isfocusStatus = true;
	
	/// <summary>
	/// PlayOneShot lets clips overlap on the single SE source, and StopSE cuts all of them.
	/// </summary>
	public void PlaySE(string name)
	{
		if (_seSource == null || this._seList == null || !isfocusStatus) return;

        if (_seSource != null && _seList.ContainsKey(name)) {
                _seSource.PlayOneShot(_seList[name]);
        }
	}

	public void PlaySE(AudioClip audioClip)
	{
		if (_seSource != null && audioClip != null && isfocusStatus)
		{
			_seSource.PlayOneShot(audioClip);
		}
	}

	public void StopSE()
	{
		if (_seSource != null)
		{
			_seSource.Stop();
		}
	}
	
	public void PlayJingle (string name)
	{
		if (_jingleSource == null || _seList == null || !isfocusStatus) return;
		
		if (_seList.ContainsKey(name))
		{
			PlayJingle(_seList[name]);
		}
	}
	
	public void PlayJingle (AudioClip audioClip)
	{
		if (_jingleSource != null && audioClip != null && isfocusStatus)
		{
			// 再生中なら停止
			if(_jingleSource.isPlaying) _jingleSource.Stop();

			StartCoroutine(CoPlayJingle(audioClip));
		}
	}

    private float cancelStartTime = 0.0f;
    private float cancelDuration = 1.0f;
    /// <summary>
    /// Only records when the fade starts and how long it lasts; the loop in CoPlayJingle lowers the
    /// volume. The call is ignored when no jingle is playing.
    /// </summary>
    public void CancelJingle(float duration = 1.0f)
    {
        if (_jingleSource != null && _jingleSource.isPlaying) { 
            cancelStartTime = Time.time;
            cancelDuration = duration;
        }
    }

    /// <summary>
    /// cancelStartTime is reset first so an earlier cancel does not fade the new jingle. The BGM is
    /// lowered over one second to _seVolume times bgmThrottle, for example 0.6 × 0.3 = 0.18, and is
    /// faded back from its current volume to _bgmVolume once the loop ends.
    /// </summary>
    private IEnumerator CoPlayJingle (AudioClip audioClip, float bgmThrottle = 0.3f)
	{
        // BGMをフェードダウンさせる
        cancelStartTime = 0.0f;
		if (_currentBgmSource != null) { 
			_currentBgmSource.FadeOut(_currentBgmSource.volume, _seVolume * bgmThrottle, 1.0f);
		}

		_jingleSource.clip = audioClip;
		_jingleSource.volume = _seVolume;
		_jingleSource.mute = isMute;
		_jingleSource.Play();
        
		while (_jingleSource.isPlaying) {
            // キャンセル処理が開放された場合は、0へトランジション
            if(cancelStartTime > 0.0f) { 
                // With cancelDuration 0.5, 0.25 s after CancelJingle t is 0.5 and the jingle plays
                // at half of _seVolume. A duration of 0 or less jumps straight to t = 1.
                var t = (cancelDuration > 0.0f) ? Mathf.Clamp01((Time.time - cancelStartTime) / cancelDuration) : 1.0f;
                _jingleSource.volume = Mathf.Clamp01(Mathf.Lerp(_seVolume, 0.0f, t));
                // At zero volume the loop exits and the BGM is restored, although the jingle
                // source is not stopped.
                if (_jingleSource.volume <= 0.0f)
                    break;
            }
            yield return null;
        }

		if (_currentBgmSource != null) { 
            _currentBgmSource.FadeIn(_currentBgmSource.volume, _bgmVolume, 1.0f);
        }
	}

	public void StopJingle()
	{
		if (_jingleSource != null)
		{
			_jingleSource.Stop();
		}
	}

    /// <summary>
    /// Also drops defaultVoice, which only OnInitialize registers again.
    /// </summary>
    public void UnloadVoice() {
        _voiceList.Clear();
    }

	public void RegistVoice(string name, AudioClip audioClip)
	{
		_voiceList[name] = audioClip;
	}

	public void UnRegistVoice(string name)
	{
		if (_voiceList.ContainsKey(name))
			_voiceList.Remove(name);
	}

	public bool IsPlayingVoice()
	{
		return _voiceSource.isPlaying;
	}

	public bool IsPlayingVoice(string name)
	{
		return _voiceSource.isPlaying && _voiceSource.clip.name == name;
	}

	public bool IsPlayingVoice(AudioClip audioClip)
	{
		return _voiceSource.isPlaying && _voiceSource.clip == audioClip;
	}

	/// <summary>
	/// An unknown name leaves any current voice playing.
	/// </summary>
	public void PlayVoice(string name, object data = null)
	{
		if (_voiceSource == null || this._voiceList == null) return;
		// 再生中なら停止
		if (_voiceList.ContainsKey(name))
        {
            if (_voiceSource.isPlaying) _voiceSource.Stop();

            _voiceSource.clip = _voiceList[name];
			_voiceSource.Play();

        }
	}

    public void PlayVoice(AudioClip clip, object data = null)
    {
        if (_voiceSource == null)
            return;
        // 再生中なら停止
        if (_voiceSource.isPlaying)
            _voiceSource.Stop();

        _voiceSource.clip = clip;
        _voiceSource.Play();
    }

    /// <summary>
    /// The clip is not assigned to _voiceSource.clip, so IsPlayingVoice(name) and
    /// IsPlayingVoice(clip) do not match it.
    /// </summary>
    public void PlayMultiVoice(AudioClip clip)
    {
        if (_voiceSource != null && clip != null)
        {
            _voiceSource.PlayOneShot(clip);
        }
    }


    // 音声アセットをロードして再生
    private string voiceAssetName;
	private string voiceObjectName;
	/// <summary>
	/// Cached clips are looked up under assetName + objName. Otherwise the bundle is queued and
	/// loaded, and the names are stored for OnLoadVoice, so a later call replaces them.
	/// </summary>
	public void PlayVoice(string assetName, string objName)
	{
		if (_voiceSource == null || this._voiceList == null) 
			return;

		voiceAssetName = assetName;
		voiceObjectName = objName;

		var name = assetName + objName;
		if (_voiceList.ContainsKey(name))
		{
			// 再生中なら停止
			if (_voiceSource.isPlaying) _voiceSource.Stop();
			
			_voiceSource.clip = _voiceList[name];
			_voiceSource.Play();
        }
		else
		{
			voiceLoader.assetNames.Add(assetName);
            voiceLoader.Load();	
		}
	}

    public void PlayRegisterdVoice(string name)
    {
        if (_regVoiceSource == null || this._voiceList == null)
            return;
        // 再生中なら停止
        if (_voiceList.ContainsKey(name))
        {
            if (_regVoiceSource.isPlaying)
                _regVoiceSource.Stop();

            _regVoiceSource.clip = _voiceList[name];
            _regVoiceSource.Play();
        }
    }
	
	// 独立したサウンドソースで再生
	public SoundSource PlayOnshotVoice(AudioClip clip, SoundSource.OnFinished callback = null)
	{
		var soundSource = CreateSoundSource();
		
		soundSource.srcName = clip.name;
		soundSource.clip = clip;
		soundSource.volume = _voiceVolume;
		soundSource.mute = isMute;

		soundSource.PlayOnshot(callback);

		return soundSource;
	}

	/// <summary>
	/// Reads the clip named by the last PlayVoice(asset, obj) call and plays it without registering
	/// it.
	/// </summary>
	public void OnLoadVoice()
	{
		var clip = voiceLoader.LoadObject(voiceAssetName, voiceObjectName) as AudioClip;
		if (clip != null) PlayVoice(clip);
	}

	// ボイス停止
	public void StopVoice()
	{
		if (IsPlayingVoice())
		{
			_voiceSource.Stop();
		}
	}
	
	public void StopVoice(string name)
	{
		if (IsPlayingVoice(name))
		{
			_voiceSource.Stop();
		}
	}

    // 現在メインとして再生しているボースソース
    public AudioSource voiceSource
    {
        get {
            return _voiceSource;
        }
    }

	/// <summary>
	/// Only the loaders are cleared; the registered clip tables keep their entries.
	/// </summary>
	public void ClearAudioAsset()
	{
		bgmLoader.Clear ();
		voiceLoader.Clear ();
	}

    public void OnApplicationFocus(bool focusStatus)
    {
    }

	/// <summary>
	/// Returns the remapped id for the scene's BGM, or 0 when sceneRoot is null.
	/// </summary>
	public int GetActualSceneBgmId(SceneRoot sceneRoot) {

		if (sceneRoot != null) { 
			BgmId bgm = sceneRoot.bgmId;
			return bgmOverwriteDict.ContainsKey(bgm) ? bgmOverwriteDict[bgm] : (int)bgm;
		}

		return 0;
	}
}//EOC
