using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene stack. A scene is loaded by name (the SceneId member's name) through the engine; its
/// SceneRoot registers itself in Awake, and the manager then activates it and sends it
/// OnStartScene(param). Loads run one after another in the order asked. The loading view, the
/// header, the footer and the screen fade are in the other parts (SceneManager.Loading.cs,
/// SceneManager.Header.cs, SceneManager.Footer.cs, SceneManager.Fade.cs).
/// </summary>
public partial class SceneManager : MonoSingleton<SceneManager>
{
	private class Request
	{
		public SceneId id;
		public object param;
		public bool change;
	}


	/// <summary>The loaded scenes, bottom first; the last one is the current scene.</summary>
	private List<SceneRoot> scenes = new List<SceneRoot>();
	private Queue<Request> requests = new Queue<Request>();
	private bool running;
	private bool loadingScene;
	private SceneRoot registered;

	private bool _isLoadingActive;
	private bool _lastLoadingTrans;
	private Loading.TYPE _lastLoadingType = Loading.TYPE.CONNECT;

	public SceneId CurrentSceneId
	{
		get { return scenes.Count == 0 ? SceneId.None : scenes[scenes.Count - 1].sceneId; }
	}

	/// <summary>The ids of the loaded scenes, bottom first.</summary>
	public List<SceneId> sceneIds
	{
		get { return scenes.ConvertAll(s => s.sceneId); }
	}

	public int sceneCount
	{
		get { return scenes.Count; }
	}

	public bool isLoadingActive { get { return _isLoadingActive; } }

	/// <summary>The loading view, header and footer start hidden.</summary>
	public override void OnInitialize()
	{
		InitLoadingView();
		InitHeader();
		InitFooter();
	}

	// Implemented by the other parts; a part left out of the build leaves its call out.
	partial void InitLoadingView();
	partial void InitHeader();
	partial void InitFooter();
	partial void ShowLoadingView(bool isTrans, Loading.TYPE type, float time);
	partial void HideLoadingView(float time, bool isClose);
	partial void ApplySceneFooter(SceneRoot root);
	partial void ShowHeaderView(bool sw);
	partial void HideHeaderView(bool sw);
	partial void SetMultiAlertView(bool on);
	partial void FadeOutView(float duration, EventDelegate onFinish, Shader shader, ref bool started);
	partial void FadeInView(float duration, EventDelegate onFinish, ref bool started);
	partial void ResetFadeView();
	partial void SetFadeShaderView(Shader shader);
	public bool lastLoadingTrans { get { return _lastLoadingTrans; } }
	public Loading.TYPE lastLoadingType { get { return _lastLoadingType; } }

	/// <summary>
	/// Called from SceneRoot.Awake. A scene that registers while nothing is being loaded is the
	/// first scene, loaded by the engine itself: it is started the same way, with no param.
	/// </summary>
	public void RegistScene(SceneId sceneId, SceneRoot root)
	{
		scenes.Remove(root);
		scenes.Add(root);
		if (loadingScene)
		{
			registered = root;
		}
		else
		{
			StartCoroutine(CoStartFirstScene(root));
		}
	}

	private IEnumerator CoStartFirstScene(SceneRoot root)
	{
		// Waits for the engine to finish the load (Awake of the root is still running).
		yield return null;
		StartScene(root, null);
	}

	/// <summary>Removes every scene that allows it, then loads the scene.</summary>
	public void ChangeScene(SceneId sceneId, object param = null)
	{
		var top = CurrentScene();
		if (top != null && top.restrict == SceneRoot.Restrict.Change) return;
		Enqueue(sceneId, param, true);
	}

	/// <summary>Loads the scene on top of the current ones.</summary>
	public void AddScene(SceneId sceneId, object param = null)
	{
		var top = CurrentScene();
		if (top != null && top.restrict == SceneRoot.Restrict.Add) return;
		Enqueue(sceneId, param, false);
	}

	/// <summary>Removes the scene and loads it again with the new param.</summary>
	public void SwapScene(SceneId sceneId, object param)
	{
		RemoveScene(sceneId);
		AddScene(sceneId, param);
	}

	/// <summary>Removes the listed scenes, then loads the scene on top.</summary>
	public void SwapScene(List<SceneId> removeScenes, SceneId sceneId, object param)
	{
		foreach (var id in removeScenes) RemoveScene(id);
		AddScene(sceneId, param);
	}

	/// <summary>Replaces the current scene by the scene.</summary>
	public void SwapCurrentScene(SceneId sceneId, object param)
	{
		RemoveScene(CurrentSceneId);
		AddScene(sceneId, param);
	}

	/// <summary>
	/// Removes the topmost scene of that id: it gets OnRemoveScene, its assets are unloaded, it is
	/// destroyed (or hidden), and the scene now on top gets OnCloseAddedScene(removed root).
	/// </summary>
	public void RemoveScene(SceneId sceneId)
	{
		var root = scenes.FindLast(s => s != null && s.sceneId == sceneId);
		if (root == null) return;
		Remove(root);
		var top = CurrentScene();
		if (top != null) top.SendMessage("OnCloseAddedScene", root, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Sends the message to the root of every loaded scene.</summary>
	public void SendMessageAll(string methodName, object value = null)
	{
		foreach (var s in scenes.ToArray())
		{
			if (s != null) s.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>Shows the loading view of that type (show: with the see-through cover), fading in over time.</summary>
	public void ShowLoading(bool show = false, Loading.TYPE loadingType = Loading.TYPE.CONNECT, float time = 0f)
	{
		_isLoadingActive = true;
		_lastLoadingTrans = show;
		_lastLoadingType = loadingType;
		ShowLoadingView(show, loadingType, time);
	}

	/// <summary>Hides the loading view (fading over time); isClose also closes its message.</summary>
	public void HideLoading(float time = 0f, bool isClose = true)
	{
		_isLoadingActive = false;
		HideLoadingView(time, isClose);
	}

	/// <summary>Shows the header (sw: with its animation), filled with the player's data.</summary>
	public void ShowHeader(bool sw = true)
	{
		ShowHeaderView(sw);
	}

	public void HideHeader(bool sw = true)
	{
		HideHeaderView(sw);
	}

	/// <summary>The header's mark for a pending multi-battle invitation.</summary>
	public bool multiAlert
	{
		set { SetMultiAlertView(value); }
	}

	/// <summary>Fades the screen out over duration seconds (with the given fade shader), then runs onFinish (at once without a fade view).</summary>
	public void CameraFadeOut(float duration, EventDelegate onFinish, Shader shader = null)
	{
		bool started = false;
		FadeOutView(duration, onFinish, shader, ref started);
		if (!started && onFinish != null) onFinish.Execute();
	}

	/// <summary>Fades the screen back in over duration seconds, then runs onFinish (at once without a fade view).</summary>
	public void CameraFadeIn(float duration, EventDelegate onFinish)
	{
		bool started = false;
		FadeInView(duration, onFinish, ref started);
		if (!started && onFinish != null) onFinish.Execute();
	}

	/// <summary>Stops a fade and shows the screen as it is.</summary>
	public void ResetCameraFade()
	{
		ResetFadeView();
	}

	public void SetCameraFadeShader(Shader shader)
	{
		SetFadeShaderView(shader);
	}

	private int motionBlur;

	/// <summary>Turns the camera's motion blur on (at the given strength) or off.</summary>
	public void enableMotionBlur(bool enable, int strength)
	{
		motionBlur = enable ? strength : 0;
	}

	private List<SceneRoot> hiddenScenes = new List<SceneRoot>();

	/// <summary>Hides every loaded scene but the given one; AllScenesReverseHide shows them again.</summary>
	public void AllScenesHide(SceneId except)
	{
		foreach (var s in scenes)
		{
			if (s != null && s.sceneId != except && s.gameObject.activeSelf)
			{
				s.gameObject.SetActive(false);
				hiddenScenes.Add(s);
			}
		}
	}

	public void AllScenesReverseHide()
	{
		foreach (var s in hiddenScenes)
		{
			if (s != null) s.gameObject.SetActive(true);
		}
		hiddenScenes.Clear();
	}

	private SceneRoot CurrentScene()
	{
		scenes.RemoveAll(s => s == null);
		return scenes.Count == 0 ? null : scenes[scenes.Count - 1];
	}

	private void Enqueue(SceneId sceneId, object param, bool change)
	{
		requests.Enqueue(new Request { id = sceneId, param = param, change = change });
		if (!running) StartCoroutine(CoRun());
	}

	private IEnumerator CoRun()
	{
		running = true;
		while (requests.Count > 0)
		{
			// As in Unity, a scene loads after the frame that asked for it.
			yield return null;
			var r = requests.Dequeue();
			if (r.change)
			{
				foreach (var s in scenes.ToArray())
				{
					if (s != null && s.isRemoveOnSceneChange) Remove(s);
				}
			}
			loadingScene = true;
			registered = null;
			AsyncOperation op = null;
			try
			{
				op = Application.LoadLevelAdditiveAsync(r.id.ToString());
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
			}
			while (registered == null && op != null && !op.isDone) yield return null;
			loadingScene = false;
			if (registered == null)
			{
				Debug.LogError("SceneManager: scene " + r.id + " did not register");
				continue;
			}
			StartScene(registered, r.param);
			registered = null;
		}
		running = false;
	}

	private void StartScene(SceneRoot root, object param)
	{
		if (root == null) return;
		try
		{
			root.gameObject.SetActive(true);
			root.enabled = true;
			if (root.header == SceneOperation.Show) ShowHeader(true);
			else if (root.header == SceneOperation.Hide) HideHeader(true);
			ApplySceneFooter(root);
			if (root.bgmId == BgmId.Stop)
			{
				MonoSingleton<SoundManager>.instance.StopBGM(true, 1f);
			}
			else if (root.bgmId != BgmId.None)
			{
				var sound = MonoSingleton<SoundManager>.instance;
				sound.StartCoroutine(sound.CoPlayBGM(root.bgmId, true, 1f));
			}
			root.SendMessage("OnStartScene", param, SendMessageOptions.DontRequireReceiver);
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
	}

	private void Remove(SceneRoot root)
	{
		scenes.Remove(root);
		if (root == null) return;
		root.SendMessage("OnRemoveScene", SendMessageOptions.DontRequireReceiver);
		if (root.isUnloadAssetOnRemove)
		{
			MonoSingleton<AssetBundleManager>.instance.UnloadAssets(new List<SceneId> { root.sceneId });
		}
		if (root.isDestroyOnRemove) Object.Destroy(root.gameObject);
		else root.gameObject.SetActive(false);
	}
}
