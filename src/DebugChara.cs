/*
 * Runs a debug viewer that fetches lists of Spine characters, effects, aria, aura and awake assets
 * from a server and plays their animations under UI controls for scale, speed, mix, flip, camera
 * fade and background position. OnStartScene sends the list request. OnReceiveCharaList fills the
 * lookup tables and popup lists and queues bundles on the shared loader. OnLoadAsset then reads
 * those objects back and selects the first character. Names starting with "*" load loose files
 * through a TextLoader from a web folder, and other names load through an AssetBundleLoader; both
 * paths end in Create on a SpineUtility and a rebuilt animation list. Update drives the playback
 * time bar and a timed skeleton colour tween that SetColor starts from OnStart.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using Spine;
using AnimationState = Spine.AnimationState;
using Animation = UnityEngine.Animation;

/// <summary>
/// Holds every control of the viewer screen; the popup and slider handlers below are public so UI
/// events can call them.
/// </summary>
public class DebugChara : MonoBehaviour {

	/// <summary>
	/// Shared bundle loader for sound clips, aria/aura/awake assets and the background; it is
	/// cleared and refilled in OnReceiveCharaList.
	/// </summary>
	[SerializeField] private AssetBundleLoader loader;
	/// <summary>
	/// Bundle loader for characters; OnReceiveCharaList clears it, while OnCharaSelect only adds to
	/// it.
	/// </summary>
	[SerializeField] private AssetBundleLoader charaLoader;
	/// <summary>
	/// Bundle loader for effects; OnEffectSelect clears it before each bundle effect, so it holds
	/// one effect at a time.
	/// </summary>
	[SerializeField] private AssetBundleLoader effectLoader;

	/// <summary>
	/// Loaders for "*" entries; OnLoadCharaText and OnLoadEffectText read back files by the names
	/// stored in TextAssetInfo.
	/// </summary>
	[SerializeField] private TextLoader charaTextLoader;
	[SerializeField] private TextLoader effectTextLoader;

	// Head
	[SerializeField] private GameObject main;
	[SerializeField] public GameObject container;
	/// <summary>
	/// Main character, drawn at sorting order 10; its animations fill motionGrid.
	/// </summary>
	[SerializeField] public SpineUtility character;
	/// <summary>
	/// Overlay copy of the character that OnCopySpine creates with the Multiply shader at sorting
	/// order 11.
	/// </summary>
	[SerializeField] public SpineUtility baseChara;
	/// <summary>
	/// Parent flipped on X by OnFlipChara.
	/// </summary>
	[SerializeField] public GameObject charaContainer;
	[SerializeField] public SpineUtility effect;
	/// <summary>
	/// Effect layers drawn at sorting orders 12, 13 and 14, below the effect at 15.
	/// </summary>
	[SerializeField] public EffectAnimation aria;
	[SerializeField] public EffectAnimation aura;
	[SerializeField] public EffectAnimation awake;
	[SerializeField] private UISlider scaleSlider;
	[SerializeField] private UISlider speedSlider;
	[SerializeField] private UISlider mixSlider;
	[SerializeField] private UILabel scaleLabel;
	[SerializeField] private UILabel speedLabel;
	[SerializeField] private UILabel mixLabel;
	[SerializeField] private UIToggle checkLoop;
	[SerializeField] private UIToggle checkRotate;
	[SerializeField] private UIToggle defaultMotion;
	[SerializeField] private UIScrollablePopupList charaList;
	[SerializeField] private UIScrollablePopupList effectList;
	[SerializeField] private UIScrollablePopupList effectAnimList;
	[SerializeField] private UIScrollablePopupList ariaList;
	[SerializeField] private UIScrollablePopupList ariaAnimList;
	[SerializeField] private UIScrollablePopupList auraList;
	[SerializeField] private UIScrollablePopupList auraAnimList;
	[SerializeField] private UIScrollablePopupList awakeList;
	[SerializeField] private UIScrollablePopupList awakeAnimList;
	[SerializeField] private UIToggle checkFade;
	[SerializeField] private UIScrollablePopupList fadeList;
	[SerializeField] private UIToggle checkFlipChara;
	[SerializeField] private UIToggle checkFlipAria;
	[SerializeField] private UIToggle checkFlipAura;
	[SerializeField] private UIToggle checkFlipAwake;
	[SerializeField] private UIToggle checkFlipEffect;
	/// <summary>
	/// Time readout and bar, updated every frame by Update while isPlay is set.
	/// </summary>
	[SerializeField] private UILabel timeLabel;
	[SerializeField] private UISlider timeProgress;
	/// <summary>
	/// Played while rotate mode is on and stopped when it is turned off.
	/// </summary>
	[SerializeField] private Animation rotateAnimation;
	/// <summary>
	/// FadeOutLabel children of these two objects, inactive ones included, become the ring buffers
	/// charaEvent and effectEvent in Awake.
	/// </summary>
	[SerializeField] private GameObject charaEventContainer;
	[SerializeField] private GameObject effectEventContainer;

	/// <summary>
	/// Ring buffers of labels used to show Spine event names; each needs at least one label,
	/// because the handlers index slot 0 after wrapping.
	/// </summary>
	private List<FadeOutLabel> charaEvent = new List<FadeOutLabel>();
	private List<FadeOutLabel> effectEvent = new List<FadeOutLabel>();

	// Ext
	[SerializeField] private UITexture bgTexture;
	/// <summary>
	/// Moves the container vertically between 0 and 600 rather than changing a colour; see
	/// OnBgcolorChange.
	/// </summary>
	[SerializeField] private UISlider colorSlider;
	[SerializeField] private GameObject extPanel;
	[SerializeField] private GameObject normalBg;
	[SerializeField] private GameObject stagePanel;
	[SerializeField] private UISlider stageScaleSlider;
	[SerializeField] private UILabel stageScaleLabel;
	[SerializeField] private UISlider baseScaleSlider;
	[SerializeField] private UILabel baseScaleLabel;
	[SerializeField] private UILabel stageAlphaLabel;
	[SerializeField] private GameObject ctrlPanel;
	[SerializeField] private UIScrollView scrollView;
	[SerializeField] private UIGrid motionGrid;
	[SerializeField] private UISlider motionSlider;
	[SerializeField] private GameObject itemPrefab;
	[SerializeField] private UISprite backSprite;
	[SerializeField] private UISprite foreSprite;

	// noitem
	private static List<string> noitem = new List<string>(){"none"};
	/// <summary>
	/// Clip chosen by GetSE for the selected effect and animation; it plays when the effect fires
	/// an "se" event.
	/// </summary>
	private AudioClip currentSE = null;

	/// <summary>
	/// Sliders map linearly onto these ranges. A scale of 1 sits at slider InverseLerp(0.75, 4, 1)
	/// = 0.25 / 3.25 ≈ 0.077.
	/// </summary>
	private static float CHARASCALE_MIN = 0.75f;
	private static float CHARASCALE_MAX = 4f;
	/// <summary>
	/// Stage scale range; 100% is at the right end of the slider.
	/// </summary>
	private static float STAGESCALE_MIN = 0.2f;
	private static float STAGESCALE_MAX = 1f;

	/// <summary>
	/// Colours of the time bar background and fill, swapped each time a looping animation wraps.
	/// </summary>
	private static Color backColor = new Color(0.3f, 0.3f, 0.3f);
	private static Color foreColor = new Color(1f, 0.5f, 0);

	/// <summary>
	/// Skeleton tints for damage (191/255 ≈ 0.75 red) and death (102/255 = 0.4 grey), applied by
	/// OnStart.
	/// </summary>
	public static Color damageColor = (Color)new Color32(191, 0, 0, 255);
	public static Color deadColor = (Color)new Color32(102, 102, 102, 255);

	/// <summary>
	/// Fade shaders, matched by index to the fadeList entries in shaderNames.
	/// </summary>
	[SerializeField] private List<Shader> shaders = new List<Shader>();

	/// <summary>
	/// Last bar value and which colour pair is showing; Update uses them to detect a loop wrap.
	/// </summary>
	private float prevProgress = 0;
	private bool flipProgress = false;

	/// <summary>
	/// File names of a character or effect served as loose files; an entry is kept only with a
	/// name, an atlas, a json and at least one texture.
	/// </summary>
	private class TextAssetInfo {
		public string name;
		public string atlas;
		public string json;
		public string scale;
		public List<string> texs = new List<string>();
	}

	/// <summary>
	/// Links an effect name and animation ("spine", "anim") to a sound id "se"; int.Parse throws if
	/// "type" or "se" is not numeric.
	/// </summary>
	public class ManageInfo {
		public int type;
		public int se;
		public string name = string.Empty;
		public string spine = string.Empty;
		public string anim = string.Empty;
		public AudioClip clip;

		public ManageInfo(IDictionary<string, object> data) {
			// Null data keeps the defaults, so name stays empty and OnReceiveCharaList drops the
			// entry.
			if( data == null ) return;

			object val;
			if( data.TryGetValue("name", out val) )
				this.name = val.ToString();
			if( data.TryGetValue("type", out val) )
				this.type = int.Parse(val.ToString());
			if( data.TryGetValue("spine", out val) )
				this.spine = val.ToString();
			if( data.TryGetValue("anim", out val) )
				this.anim = val.ToString();
			if( data.TryGetValue("se", out val) )
				this.se = int.Parse(val.ToString());
		}
	}

	/// <summary>
	/// Animation picked in the motion list; it is cleared on every character load and replayed by
	/// PlayMotion.
	/// </summary>
	private string currentAnimationName = string.Empty;

	private List<string> shaderNames = new List<string>();

	private Dictionary<string, TextAssetInfo> charaTexinfo = new Dictionary<string, TextAssetInfo>();
	private Dictionary<string, TextAssetInfo> effectTexinfo = new Dictionary<string, TextAssetInfo>();

	private List<ManageInfo> manageInfo = new List<ManageInfo>();

	/// <summary>
	/// Character popup items: "*"-marked text entries first, then bundle names, in server order.
	/// </summary>
	private List<string> charas = new List<string>();
	/// <summary>
	/// -1 means OnCharaSelect uses the popup value; 0 or more is the position OnChange cycles
	/// through.
	/// </summary>
	private int currentIndex = -1;

	/// <summary>
	/// Keeps the stage hidden until the first character has loaded; OnLoadChara and OnLoadCharaText
	/// show it again.
	/// </summary>
	void Awake () {
		main.gameObject.SetActive(false);

		foreach(var l in charaEventContainer.GetComponentsInChildren<FadeOutLabel>(true))
			charaEvent.Add(l);
		foreach(var l in effectEventContainer.GetComponentsInChildren<FadeOutLabel>(true))
			effectEvent.Add(l);
	}

	/// <summary>
	/// Emptying currentChara keeps the equality check in OnCharaSelect from skipping the first
	/// selection after a restart.
	/// </summary>
	private void OnStartScene(object param) {
		currentChara = string.Empty;

		extPanel.SetActive(false);
		// Places all three scale sliders at 100%, e.g. stage slider at InverseLerp(0.2, 1, 1) = 1.
		scaleSlider.value = Mathf.InverseLerp(CHARASCALE_MIN, CHARASCALE_MAX, 1);
		baseScaleSlider.value = Mathf.InverseLerp(CHARASCALE_MIN, CHARASCALE_MAX, 1);
		stageScaleSlider.value = Mathf.InverseLerp(STAGESCALE_MIN, STAGESCALE_MAX, 1);
		// Slider 0.5 gives timeScale 0.5 × 2 = 1 in getTimeScale, i.e. normal speed.
		speedSlider.value = 0.5f;
		mixSlider.value = 0.2f;
		defaultMotion.value = true;
		checkRotate.value = false;

		// Requests the debug list for this platform and language; the reply arrives in
		// OnReceiveCharaList, and the loading overlay stays up until a later load hides it.
		var p = new ProtocolService.DefaultService();
		p.url = "debug/charlist/";
		p.onRecieveResponse += OnReceiveCharaList;
		p.request.param.Add("platform", ApplicationManager.platform);
		p.request.param.Add("language", ApplicationManager.language);
		p.isLoading = false;
		ProtocolManager.Request(p);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	/// <summary>
	/// Rebuilds every list from the reply, so the clears come first; without them a second reply
	/// would duplicate entries and keep stale bundles.
	/// </summary>
	public void OnReceiveCharaList(ProtocolService.ProtocolServiceBase service) {
		loader.Clear();
		charaLoader.Clear();

		charas.Clear();
		charaTexinfo.Clear();
		effectTexinfo.Clear();
		manageInfo.Clear();

		object val;
		// Each "texts" element is a dictionary of file names; a "texs" value is read as an array
		// of names.
		if( service.responseObject.param.TryGetValue("texts", out val) ) {
			var data = val as object[];
			foreach(var obj in data) {
				var dict = obj as Dictionary<string, object>;
				TextAssetInfo texinfo = new TextAssetInfo();
				object v;
				if( dict.TryGetValue("name", out v) ) {
					texinfo.name = v.ToString();
				}
				if( dict.TryGetValue("atlas", out v) ) {
					texinfo.atlas = v.ToString();
				}
				if( dict.TryGetValue("json", out v) ) {
					texinfo.json = v.ToString();
				}
				if( dict.TryGetValue("scale", out v) ) {
					texinfo.scale = v.ToString();
				}
				if( dict.TryGetValue("texs", out v) ) {
					var data2 = v as object[];
					foreach(var obj2 in data2) {
						texinfo.texs.Add(obj2.ToString());
					}
				}

				// Incomplete entries are dropped silently. A repeated name overwrites the
				// dictionary slot but still adds a second popup item.
				if( !string.IsNullOrEmpty(texinfo.name) 
				&& !string.IsNullOrEmpty(texinfo.atlas) 
				&& !string.IsNullOrEmpty(texinfo.json) 
				&& texinfo.texs.Count > 0) {
					charaTexinfo[texinfo.name] = texinfo;
					// The "*" marker is what later sends this entry down the text-file path
					// instead of the bundle path.
					charas.Add("*" + texinfo.name);
				}
			}
		}

		if( service.responseObject.param.TryGetValue("chars", out val) ) {
			var data = val as object[];
			foreach(var obj in data) {
				charas.Add(obj.ToString());
			}
		}

		// Only sound entries with a name and a nonzero id are kept; each queues bundle "se/<id>"
		// so OnLoadAsset can fetch the clip.
		if( service.responseObject.param.TryGetValue("manage", out val) ) {
			var dataManage = val as object[];
			foreach(var obj in dataManage) {
				var info = new ManageInfo(obj as IDictionary<string, object>);
				if( !string.IsNullOrEmpty(info.name) && info.se != 0) {
					manageInfo.Add(info);
					loader.Add("se/" + info.se);
				}
			}
		}

		{
			// Every popup list starts with the "none" entry, which the select handlers treat as
			// hiding that layer.
			List<string> items = new List<string>(noitem);

			// Effect text entries follow the same rules and "*" marking as character text entries.
			if( service.responseObject.param.TryGetValue("etexts", out val) ) {
				var data = val as object[];
				foreach(var obj in data) {
					var dict = obj as Dictionary<string, object>;
					TextAssetInfo texinfo = new TextAssetInfo();
					object v;
					if( dict.TryGetValue("name", out v) ) {
						texinfo.name = v.ToString();
					}
					if( dict.TryGetValue("atlas", out v) ) {
						texinfo.atlas = v.ToString();
					}
					if( dict.TryGetValue("json", out v) ) {
						texinfo.json = v.ToString();
					}
					if( dict.TryGetValue("scale", out v) ) {
						texinfo.scale = v.ToString();
					}
					if( dict.TryGetValue("texs", out v) ) {
						var data2 = v as object[];
						foreach(var obj2 in data2) {
							texinfo.texs.Add(obj2.ToString());
						}
					}

					if( !string.IsNullOrEmpty(texinfo.name) 
					&& !string.IsNullOrEmpty(texinfo.atlas) 
					&& !string.IsNullOrEmpty(texinfo.json) 
					&& texinfo.texs.Count > 0) {
						effectTexinfo[texinfo.name] = texinfo;
						items.Add("*" + texinfo.name);
					}
				}
			}
			if( service.responseObject.param.TryGetValue("effect", out val) ) {
				var data = val as object[];
				foreach(var obj in data) {
					items.Add(obj.ToString());
				}
			}

			if( items.Count > 0 ) {
				effectList.items = items;
				effectList.value = items[0];
			} else {
				effectList.items = noitem;
				effectList.value = noitem[0];
			}

			// Animation lists reset to "none" until an asset is picked and created.
			effectAnimList.items = noitem;
			effectAnimList.value = noitem[0];
		}

		{
			List<string> items = new List<string>(noitem);

			if( service.responseObject.param.TryGetValue("aria", out val) ) {
				var data = val as object[];
				foreach(var obj in data) {
					items.Add(obj.ToString());
					// Registers the aria asset with EffectAnimation and queues the bundle name it
					// returns; aura and awake below do the same.
					loader.Add(EffectAnimation.AddAriaAsset(obj.ToString()).assetName);
				}
			}

			if( items.Count > 0 ) {
				ariaList.items = items;
				ariaList.value = items[0];
			} else {
				ariaList.items = noitem;
				ariaList.value = noitem[0];
			}

			ariaAnimList.items = noitem;
			ariaAnimList.value = noitem[0];
		}

		{
			List<string> items = new List<string>(noitem);

			if( service.responseObject.param.TryGetValue("aura", out val) ) {
				var data = val as object[];
				foreach(var obj in data) {
					items.Add(obj.ToString());
					loader.Add(EffectAnimation.AddAuraAsset(obj.ToString()).assetName);
				}
			}

			if( items.Count > 0 ) {
				auraList.items = items;
				auraList.value = items[0];
			} else {
				auraList.items = noitem;
				auraList.value = noitem[0];
			}

			auraAnimList.items = noitem;
			auraAnimList.value = noitem[0];
		}

		{
			List<string> items = new List<string>(noitem);

			if( service.responseObject.param.TryGetValue("awake", out val) ) {
				var data = val as object[];
				foreach(var obj in data) {
					items.Add(obj.ToString());
					loader.Add(EffectAnimation.AddAwakeAsset(obj.ToString()).assetName);
				}
			}

			if( items.Count > 0 ) {
				awakeList.items = items;
				awakeList.value = items[0];
			} else {
				awakeList.items = noitem;
				awakeList.value = noitem[0];
			}

			awakeAnimList.items = noitem;
			awakeAnimList.value = noitem[0];
		}

		// Shows only the part after the last '/', e.g. "Custom/Fade/Wipe" becomes "Wipe"; order
		// matches shaders so indexes line up.
		shaderNames.Clear();

		foreach(var sh in shaders) {
			var n = sh.name.Split('/');
			if( n != null && n.Length > 0)
				shaderNames.Add(n[n.Length-1]);
		}

		fadeList.items = shaderNames;
		// Relies on at least one shader being assigned, since it reads element 0.
		fadeList.value = shaderNames[0];

		loader.Add("battle_bg/battle_bg_7");

		// Starts loading every queued bundle; OnLoadAsset reads the results.
		loader.Load(true);
	}

	/// <summary>
	/// Reads the shared bundles: EffectAnimation takes its assets, the background gets bg.png, and
	/// each sound entry gets its clip.
	/// </summary>
	public void OnLoadAsset() {
		EffectAnimation.LoadAssetAll(loader);
		bgTexture.mainTexture = loader.LoadObject("battle_bg/battle_bg_7", "bg.png") as Texture2D;

		foreach(var info in manageInfo) {
			// A sound id of 105 reads asset "105" from bundle "se/105"; a missing asset leaves
			// clip null and GetSE returns null.
			info.clip = loader.LoadObject("se/" + info.se, info.se.ToString()) as AudioClip;
		}

		// Selecting the first name drives the first character load; with no characters only the
		// value "1" is set.
		if( charas.Count > 0 ) {
			charaList.items = charas;
			charaList.value = charas[0];
		} else {
			charaList.value = "1";
		}
	}

	/// <summary>
	/// Choosing "none" hides the effect and clears its animation list; any other choice starts an
	/// asynchronous load.
	/// </summary>
	public void OnEffectSelect() {
		if( effectList.value == noitem[0] ) {
			effect.gameObject.SetActive(false);
			effectAnimList.items = noitem;
			effectAnimList.value = noitem[0];
			return;
		}

		var value = effectList.value;

		// Bundle effects load through effectLoader and finish in OnLoadEffect.
		if ( !value.StartsWith("*")) {
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			effectLoader.Clear();

			effect.SetAsset("effect/", value, "effect");
			effectLoader.Add(effect.asset.assetName);
			effectLoader.Load(true);
		} else {
			// Replace removes every "*", so text entry names must not otherwise contain one.
			value = value.Replace("*", string.Empty);
			TextAssetInfo texInfo;
			if( effectTexinfo.TryGetValue(value, out texInfo) ) {
				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
				// Request order is atlas, json, textures, then the optional scale file, all
				// relative to "web/effect/<name>/"; OnLoadEffectText looks each one up by the same
				// name.
				List<string> texPaths = new List<string>();
				texPaths.Add(texInfo.atlas);
				texPaths.Add(texInfo.json);
				foreach(var tex in texInfo.texs)
					texPaths.Add(tex);
				if( !string.IsNullOrEmpty(texInfo.scale))
					texPaths.Add(texInfo.scale);

				effectTextLoader.LoadTextFiles("web/effect/" + texInfo.name + "/", texPaths);
			}
		}
	}

	/// <summary>
	/// Builds the effect from the bundle and fills its animation list with "none" first; the effect
	/// stays hidden until an animation is picked.
	/// </summary>
	public void OnLoadEffect() {
		MonoSingleton<SceneManager>.instance.HideLoading();
		effect.LoadAsset(effectLoader);
		effect.sortingOrder = 15;
		effect.Create(string.Empty);
		effect.defaultMix = mixSlider.value;
		if( effect.isValid ) {
			List<string> items = new List<string>(noitem);
			foreach(var a in effect.skeletonAnimation.skeleton.data.animations) {
				items.Add(a.name);
			}
			effectAnimList.items = items;
			effectAnimList.value = items[0];

			effect.gameObject.SetActive(false);
		} else {
			effect.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Builds the effect from the loose files; it looks the entry up again from the popup value, so
	/// a changed selection picks a different entry.
	/// </summary>
	public void OnLoadEffectText() {
		MonoSingleton<SceneManager>.instance.HideLoading();
		var value = effectList.value.Replace("*", string.Empty);
		TextAssetInfo texInfo;
		if( effectTexinfo.TryGetValue(value, out texInfo) ) {
			// Clears the previous asset fields so nothing from an earlier effect carries into this
			// one.
			effect.asset.textures.Clear();
			effect.asset.atlas = null;
			effect.asset.json = null;
			effect.asset.enable = false;
			effect.asset.baseScale = 1f;

			TextAssetEx textAsset = effectTextLoader.LoadObject(texInfo.atlas);
			if( textAsset != null ) {
				effect.asset.atlas = textAsset;
			}
			textAsset = effectTextLoader.LoadObject(texInfo.json);
			if( textAsset != null ) {
				effect.asset.json = textAsset;
			}
			foreach(var tex in texInfo.texs) {
				// Only names whose text after the first '.' is "png" become textures: "body.png"
				// gives a texture named "body", while "a.b.png" is skipped because that text is
				// "b".
				var wrk = tex.Split('.');
				if( wrk.Length > 1 && wrk[1].ToLower() == "png" ) {
					textAsset = effectTextLoader.LoadObject(tex);
					if(textAsset != null ) {
						// LoadImage resizes this 1×1 texture to the decoded PNG.
						var texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
						texture.LoadImage(textAsset.bytes);
						texture.name = wrk[0];
						effect.asset.textures.Add(texture);
					}
				}
			}
			if( !string.IsNullOrEmpty(texInfo.scale) ) {
				textAsset = effectTextLoader.LoadObject(texInfo.scale);
				if(textAsset != null ) {
					// A scale file that does not parse leaves baseScale at 1.
					try {
						effect.asset.baseScale = float.Parse(textAsset.text);
					} catch (System.Exception e) {
						// no error
					}
				}
			}

			effect.sortingOrder = 15;
			effect.Create(string.Empty);
			effect.defaultMix = mixSlider.value;
			if( effect.isValid ) {
				List<string> items = new List<string>(noitem);
				foreach(var a in effect.skeletonAnimation.skeleton.data.animations) {
					items.Add(a.name);
				}
				effectAnimList.items = items;
				effectAnimList.value = items[0];

				effect.gameObject.SetActive(false);
			} else {
				effect.gameObject.SetActive(false);
			}
		}
	}

	// Ext

	public void OnBgcolorChange() {
		// Slider 0.5 gives y = 300 and the label "300".
		var colorPos = Mathf.Lerp(0, 600, colorSlider.value);
		container.transform.localPosition = new Vector3(0, colorPos, 0);
		stageAlphaLabel.text = ((int)colorPos).ToString();
	}

	public void OnEffectAnimSelect() {
		if( effectAnimList.value == noitem[0] ) {
			effect.gameObject.SetActive(false);
			return;
		}

		// Looks up the sound before playing so the "se" event in OnEffectSpineEvent plays the
		// matching clip.
		currentSE = GetSE(effectList.value, effectAnimList.value);

		PlayEffect();
	}

	/// <summary>
	/// CreateAria reports success; only then are its animations listed, and the layer stays hidden
	/// until an animation is chosen.
	/// </summary>
	public void OnAriaSelect() {
		if( ariaList.value == noitem[0] ) {
			aria.gameObject.SetActive(false);
			ariaAnimList.items = noitem;
			ariaAnimList.value = noitem[0];
			return;
		}

		if( aria.CreateAria(ariaList.value) ) {
			List<string> items = new List<string>(noitem);
			foreach(var a in aria.skeletonAnimation.skeleton.data.animations) {
				items.Add(a.name);
			}
			ariaAnimList.items = items;
			ariaAnimList.value = items[0];

			aria.gameObject.SetActive(false);
		} else {
			aria.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// PlayAria shows and starts the aria; "none" only hides it.
	/// </summary>
	public void OnAriaAnimSelect() {
		if( ariaAnimList.value == noitem[0] ) {
			aria.gameObject.SetActive(false);
			return;
		}

		PlayAria();
	}

	/// <summary>
	/// Same flow as OnAriaSelect, using CreateAura.
	/// </summary>
	public void OnAuraSelect() {
		if( auraList.value == noitem[0] ) {
			aura.gameObject.SetActive(false);
			auraAnimList.items = noitem;
			auraAnimList.value = noitem[0];
			return;
		}

		if( aura.CreateAura(auraList.value) ) {
			List<string> items = new List<string>(noitem);
			foreach(var a in aura.skeletonAnimation.skeleton.data.animations) {
				items.Add(a.name);
			}
			auraAnimList.items = items;
			auraAnimList.value = items[0];

			aura.gameObject.SetActive(false);
		} else {
			aura.gameObject.SetActive(false);
		}
	}

	public void OnAuraAnimSelect() {
		if( auraAnimList.value == noitem[0] ) {
			aura.gameObject.SetActive(false);
			return;
		}

		PlayAura();
	}

	/// <summary>
	/// Same flow as OnAriaSelect, using CreateAwake.
	/// </summary>
	public void OnAwakeSelect() {
		if( awakeList.value == noitem[0] ) {
			awake.gameObject.SetActive(false);
			awakeAnimList.items = noitem;
			awakeAnimList.value = noitem[0];
			return;
		}

		if( awake.CreateAwake(awakeList.value) ) {
			List<string> items = new List<string>(noitem);
			foreach(var a in awake.skeletonAnimation.skeleton.data.animations) {
				items.Add(a.name);
			}
			awakeAnimList.items = items;
			awakeAnimList.value = items[0];

			awake.gameObject.SetActive(false);
		} else {
			awake.gameObject.SetActive(false);
		}
	}

	public void OnAwakeAnimSelect() {
		if( awakeAnimList.value == noitem[0] ) {
			awake.gameObject.SetActive(false);
			return;
		}

		PlayAwake();
	}

	/// <summary>
	/// Shader index comes from the popup position, which matches shaders because shaderNames is
	/// built in the same order; IndexOf returns the first match if two names repeat.
	/// </summary>
	public void OnFadeValueChange() {
		if( checkFade.value ) {
			var index = fadeList.items.IndexOf(fadeList.value);
			if( index >= 0 && index < shaders.Count ) {
				MonoSingleton<SceneManager>.instance.ResetCameraFade();
				MonoSingleton<SceneManager>.instance.SetCameraFadeShader(shaders[index]);
				// Starts an endless 2-second ping-pong: fade out calls OnFadeOut, which fades in
				// and calls OnFadeIn, which fades out again, until ResetCameraFade stops it.
				MonoSingleton<SceneManager>.instance.CameraFadeOut(2, new EventDelegate(OnFadeOut));
			}
		} else {
			MonoSingleton<SceneManager>.instance.ResetCameraFade();
		}
	}

	public void OnFadeSelect() {		
	}

	private void OnFadeOut() {
		MonoSingleton<SceneManager>.instance.CameraFadeIn(2, new EventDelegate(OnFadeIn));
	}

	private void OnFadeIn() {
		MonoSingleton<SceneManager>.instance.CameraFadeOut(2, new EventDelegate(OnFadeOut));
	}

	/// <summary>
	/// Restores the global time scale changed by OnSpeedChange and stops any fade loop when leaving
	/// the scene.
	/// </summary>
	private void OnRemoveScene() {
		Time.timeScale = 1f;
		MonoSingleton<SceneManager>.instance.ResetCameraFade();
	}

	// Effect

	private void PlayEffect() {
		// Needs both an effect and an animation chosen. The setup pose resets bones before replay,
		// and the handlers attach to the entry returned for this play.
		if( effectAnimList.value == noitem[0] || effectList.value == noitem[0] ) {
			return;
		}

		effect.gameObject.SetActive(true);
		effect.skeletonAnimation.skeleton.SetToSetupPose();
		var e = effect.SetAnimation(effectAnimList.value, true);
		if( e != null ) {
			e.Event += OnEffectSpineEvent;
			e.Complete += OnEffectComplete;
		}
	}

	private void OnEffectComplete(AnimationState state, int trackIndex, int loopCount) {
	}

	// Aria

	private void PlayAria() {
		if( ariaAnimList.value == noitem[0] || ariaList.value == noitem[0] ) {
			return;
		}

		// Effect layers get fixed sorting orders so aria, aura, awake and effect stack in that
		// order above the character.
		aria.sortingOrder = 12;
		var e = aria.SetAria(false, ariaList.value, 0, ariaAnimList.value, true);
	}

	// Aura

	private void PlayAura() {
		if( auraAnimList.value == noitem[0] || auraList.value == noitem[0] ) {
			return;
		}

		aura.sortingOrder = 13;
		var e = aura.PlayAura(auraList.value, auraAnimList.value);
	}

	// Awake
	private void PlayAwake() {
		if( awakeAnimList.value == noitem[0] || awakeList.value == noitem[0] ) {
			return;
		}

		awake.sortingOrder = 14;
		var e = awake.PlayAwake(awakeList.value, awakeAnimList.value);
	}

	// Animation

	private string currentChara;
	/// <summary>
	/// True while a character animation entry exists; Update shows its time only then.
	/// </summary>
	private bool isPlay;

	/// <summary>
	/// Uses the list entry at currentIndex while cycling and the popup value otherwise; choosing
	/// the name already loaded does nothing.
	/// </summary>
	public void OnCharaSelect() {
		string value;
		if( currentIndex >= 0 && currentIndex < charaList.items.Count) {
			value = charaList.items[currentIndex];
		} else {
			value = charaList.value;
		}

		if( currentChara == value ) {
			return;
		}

		currentChara = value;
		isPlay = false;
		// Resets the time bar and turns loop on before loading the new character.
		ResetProgress();
		checkLoop.value = true;
		if ( !value.StartsWith("*")) {
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			// Bundle characters finish in OnLoadChara; "*" entries request files from
			// "web/char/<name>/" and finish in OnLoadCharaText.
			character.SetAsset("char", value, "motion");
			charaLoader.Add(character.asset.assetName);
			charaLoader.Load(true);
		} else {
			value = value.Replace("*", string.Empty);
			TextAssetInfo texInfo;
			if( charaTexinfo.TryGetValue(value, out texInfo) ) {
				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
				List<string> texPaths = new List<string>();
				texPaths.Add(texInfo.atlas);
				texPaths.Add(texInfo.json);
				foreach(var tex in texInfo.texs)
					texPaths.Add(tex);
				if( !string.IsNullOrEmpty(texInfo.scale))
					texPaths.Add(texInfo.scale);

				charaTextLoader.LoadTextFiles("web/char/" + texInfo.name + "/", texPaths);
			}
		}
	}

	/// <summary>
	/// Shows the stage, builds the character from the bundle, and rebuilds the motion list before
	/// hiding the loading overlay.
	/// </summary>
	public void OnLoadChara() {
		main.gameObject.SetActive(true);
		character.LoadAsset(charaLoader);
		character.sortingOrder = 10;
		character.Create(string.Empty);
		character.defaultMix = mixSlider.value;
		OnLoadCharacter();
		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	/// <summary>
	/// Uses currentChara rather than the popup value, because rotate mode picks entries by index.
	/// </summary>
	public void OnLoadCharaText() {
		main.gameObject.SetActive(true);
		var value = currentChara.Replace("*", string.Empty);
		TextAssetInfo texInfo;
		if( charaTexinfo.TryGetValue(value, out texInfo) ) {
			// Same file handling as OnLoadEffectText: stale fields cleared, PNG names become
			// textures, and an unparsable scale leaves 1.
			character.asset.textures.Clear();
			character.asset.atlas = null;
			character.asset.json = null;
			character.asset.enable = false;
			character.asset.baseScale = 1f;

			TextAssetEx textAsset = charaTextLoader.LoadObject(texInfo.atlas);
			if( textAsset != null ) {
				character.asset.atlas = textAsset;
			}
			textAsset = charaTextLoader.LoadObject(texInfo.json);
			if( textAsset != null ) {
				character.asset.json = textAsset;
			}
			foreach(var tex in texInfo.texs) {
				var wrk = tex.Split('.');
				if( wrk.Length > 1 && wrk[1].ToLower() == "png" ) {
					textAsset = charaTextLoader.LoadObject(tex);
					if(textAsset != null ) {
						var texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
						texture.LoadImage(textAsset.bytes);
						texture.name = wrk[0];
						character.asset.textures.Add(texture);
					}
				}
			}
			if( !string.IsNullOrEmpty(texInfo.scale) ) {
				textAsset = charaTextLoader.LoadObject(texInfo.scale);
				if(textAsset != null ) {
					try {
						character.asset.baseScale = float.Parse(textAsset.text);
					} catch (System.Exception e) {
						// no error
					}
				}
			}
			character.sortingOrder = 10;
			character.Create(string.Empty);
			character.defaultMix = mixSlider.value;
			OnLoadCharacter();
		}
		// Hides the overlay even when the name is not found, so a failed lookup does not block the
		// screen.
		MonoSingleton<SceneManager>.instance.HideLoading();
	}


	/// <summary>
	/// Replaces the motion list with one row per animation; a click comes back through
	/// OnSelectItem.
	/// </summary>
	private void OnLoadCharacter() {
		currentAnimationName = string.Empty;

		NGUITools.DestroyChildren(motionGrid.transform);
		
		if( character.isValid ) {
			foreach(var a in character.skeletonAnimation.skeleton.data.animations) {
				GameObject c = NGUITools.AddChild(motionGrid.gameObject, itemPrefab);
				var item = c.GetComponent<DebugMosionItem>();
				item.animName = a.name;
				item.onSelectItem = OnSelectItem;
			}
		}
		// Reposition lays out the new rows, and ResetPosition scrolls back to the top.
		motionGrid.Reposition();
		scrollView.ResetPosition();
	}

	/// <summary>
	/// Restores the bar's normal colour pair so wrap detection starts fresh.
	/// </summary>
	private void ResetProgress() {
		backSprite.color = backColor;
		foreSprite.color = foreColor;
		prevProgress = 0;
		flipProgress = false;
		timeLabel.text = "0s";
		timeProgress.value = 0;
	}

	public void OnSelectItem(DebugMosionItem item) {
		currentAnimationName = item.animName;
		ResetProgress();
		PlayMotion();
	}

	public void OnMotionChange(UIToggle toggle) {
	}

	/// <summary>
	/// Toggles the overlay: if it already shares the character's atlas object, it is removed;
	/// otherwise it gets copies of the asset references, sharing the same texture objects.
	/// </summary>
	public void OnCopySpine() {
		if( !character.created ) {
			return;
		}

		if( baseChara.asset.atlas == character.asset.atlas ) {
			baseChara.Reset();
			baseChara.asset.atlas = null;
			return;
		}

		baseChara.asset.atlas = character.asset.atlas;
		baseChara.asset.json = character.asset.json;
		baseChara.asset.baseScale = character.asset.baseScale;
		baseChara.asset.enable = false;
		baseChara.asset.textures.Clear();
		foreach(var t in character.asset.textures) {
			baseChara.asset.textures.Add(t);
		}
		baseChara.sortingOrder = 11;
		// Multiply shader draws the overlay tinted over the character, playing the same animation
		// and loop setting.
		baseChara.Create(string.Empty, "Particles/Multiply");
		baseChara.defaultMix = mixSlider.value;
		baseChara.SetAnimation(currentAnimationName, checkLoop.value);
	}

	/// <summary>
	/// Advances to the next character, wrapping to 0 after the last one.
	/// </summary>
	public void OnChange() {
		currentIndex ++;
		if( currentIndex >= charaList.items.Count ) {
			currentIndex = 0;
		}

		OnCharaSelect();
	}

	private void OnDestroy() {
		EffectAnimation.Clear();
	}

	private Color startColor = Color.white;
	private Color targetColor = Color.white;
	/// <summary>
	/// With t = 0 the colour is set at once and any running tween stops; with t &gt; 0 a tween runs
	/// from the skeleton's current colour to charaCol over t seconds after a delay d, driven by
	/// Update.
	/// </summary>
	public void SetColor(Color charaCol, float t = 0, float d = 0) {
		var sk = character.skeletonAnimation.skeleton;
		if( sk != null ) {
			if( t != 0 ) {
				startTime = Time.time;
				duration = t;
				delay = d;
				startColor = new Color(sk.r, sk.g, sk.b, sk.a);
				targetColor = charaCol;
			} else {
				startTime = 0;
				sk.SetColor(charaCol);
			}
		}
	}

	/// <summary>
	/// Updates the time bar first, then advances the colour tween; startTime 0 means no tween is
	/// running.
	/// </summary>
	void Update()
	{
		if (isPlay) {
			if( character.state != null ) {
				var track = character.state.GetCurrent(0);
				if( track != null ) {
					// A finished non-looping animation stays at its full length on a full bar.
					if( track.loop == false && track.time >= track.endTime ) {
						timeLabel.text = string.Format("{0:F2}s", track.endTime);
						timeProgress.value = 1;
					} else {
						// Loops wrap by modulo: endTime 2 and time 5.3 give "1.30s" and a bar
						// value of 0.65.
						timeLabel.text = string.Format("{0:F2}s", track.time % track.endTime);
						timeProgress.value = Mathf.Lerp(0, 1, (track.time % track.endTime)/track.endTime);
						// A bar value lower than the last one means a new loop began, so the two
						// colours swap to make each pass visible.
						if( timeProgress.value < prevProgress ) {
							if( flipProgress ) {
								backSprite.color = backColor;
								foreSprite.color = foreColor;
								flipProgress = false;
							} else {
								backSprite.color = foreColor;
								foreSprite.color = backColor;
								flipProgress = true;
							}
						}
						prevProgress = timeProgress.value;
					}
				}
			}
		} else {
			timeLabel.text = "0.0s";
			timeProgress.value = 0;
		}

		if( startTime != 0 ) {
			var sk = character.skeletonAnimation.skeleton;
			if( sk != null ) {
				if( duration > 0 ) {
					// Tween example from a death animation with endTime 2: delay 0.8 and duration
					// 1.2, so 1.4 s after the start runTime is 0.6 and ratio is 0.5.
					float runTime = Time.time - startTime - delay;

					if( runTime > 0 ) {
						float ratio = runTime/duration;
						// Clamping at 1 lands exactly on the target colour and ends the tween.
						if( ratio >= 1 ) {
							ratio = 1;
							startTime = 0;
						}
						sk.r = startColor.r + (targetColor.r - startColor.r) * ratio;
						sk.g = startColor.g + (targetColor.g - startColor.g) * ratio;
						sk.b = startColor.b + (targetColor.b - startColor.b) * ratio;
						sk.a = startColor.a + (targetColor.a - startColor.a) * ratio;
					}
				} else {
					// A zero duration snaps to the target at once.
					sk.SetColor(targetColor);
					startTime = 0;
				}
			} else {
				startTime = 0;
			}
		}
	}

	/// <summary>
	/// Death first resets to white, then fades to grey over the last 60% of the animation after a
	/// 40% delay. Damage snaps to red and fades back to white over 28/30 of the length, e.g. 1.4 s
	/// for endTime 1.5. Any other animation is white.
	/// </summary>
	public void OnStart(AnimationState state, int trackIndex) {
		TrackEntry entry = state.GetCurrent(trackIndex);
		var name = entry.animation.Name;
		if( CHRANIM.DEAD.IsEqual(name) ) {
			SetColor(Color.white);
			SetColor(deadColor, entry.endTime * 0.6f, entry.endTime * 0.4f);
		} else if( CHRANIM.DAMAGE.IsEqual(name) ) {
			SetColor(damageColor);
			SetColor(Color.white, entry.endTime * (28f/30f));
		} else {
			SetColor(Color.white);
		}
	}

	/// <summary>
	/// Tween state written by SetColor and read by Update.
	/// </summary>
	private float startTime = 0;
	private float duration = 0;
	private float delay = 0;

	private bool rotate = false;

	/// <summary>
	/// Acts only on an actual change. Clearing currentIndex makes the next selection start from the
	/// popup value, and the popup is disabled while rotating.
	/// </summary>
	public void OnRotateChange(UIToggle toggle) {
		if (toggle.value != rotate) {
			rotate = toggle.value;
			currentIndex = -1;
			if( toggle.value) {
				rotateAnimation.Rewind();
				rotateAnimation.Play();
				charaList.GetComponent<UIButton>().isEnabled = false;
				OnCharaSelect();
			} else {
				// Restores full panel alpha when the rotation stops.
				rotateAnimation.GetComponent<UIPanel>().alpha = 1;
				rotateAnimation.Stop();
				charaList.GetComponent<UIButton>().isEnabled = true;
				OnCharaSelect();
			}
		}
	}

	/// <summary>
	/// Reapplies the colour effect at the end of each loop, so a looping damage or death animation
	/// flashes every pass.
	/// </summary>
	public void OnComplete(AnimationState state, int trackIndex, int loopCount) {
		TrackEntry entry = state.GetCurrent(trackIndex);
		if( entry.loop ) {
			OnStart(state, trackIndex);
		}
	}

	/// <summary>
	/// Plays the chosen animation on the character and attaches the event and complete handlers to
	/// the new entry. OnStart is called directly to apply the colour effect, and isPlay stays false
	/// when no entry is returned.
	/// </summary>
	private void PlayMotion() {
		if (!string.IsNullOrEmpty(currentAnimationName)) {
			var e = character.SetAnimation(currentAnimationName, checkLoop.value);
			if( e != null ) {
				e.Event += OnCharaSpineEvent;
				isPlay = true;
				e.Complete += OnComplete;
				OnStart(character.state, 0);
			} else {
				isPlay = false;
			}
		}
	}

	/// <summary>
	/// State for stacking character event labels.
	/// </summary>
	private int charaLabelIndex = 0;
	private float charaPrevTime = 0;
	private float charaLabelOffset = 0;

	/// <summary>
	/// Events fired in the same frame stack upward by 10: three events in one frame get offsets 0,
	/// 10 and 20. Labels are reused round-robin.
	/// </summary>
	private void OnCharaSpineEvent (AnimationState state, int trackIndex, Spine.Event e)
	{
		if( charaLabelIndex >= charaEvent.Count ) {
			charaLabelIndex = 0;
		}

		if( charaPrevTime == Time.time ) {
			charaLabelOffset += 10;
		} else {
			charaLabelOffset = 0;
		}

		charaPrevTime = Time.time;
		charaEvent[charaLabelIndex].Play(e.ToString(), charaLabelOffset);
		charaLabelIndex++;
	}

	/// <summary>
	/// Same stacking state for effect event labels.
	/// </summary>
	private int effectLabelIndex = 0;
	private float effectPrevTime = 0;
	private float effectLabelOffset = 0;

	private void OnEffectSpineEvent (AnimationState state, int trackIndex, Spine.Event e)
	{
		if( effectLabelIndex >= effectEvent.Count ) {
			effectLabelIndex = 0;
		}

		if( effectPrevTime == Time.time ) {
			effectLabelOffset += 10;
		} else {
			effectLabelOffset = 0;
		}

		effectPrevTime = Time.time;
		effectEvent[effectLabelIndex].Play(e.ToString(), effectLabelOffset);
		effectLabelIndex++;

		// An event whose string form is "se" plays the sound found by GetSE for this effect.
		if( e.ToString() == "se" && currentSE != null ) {
			MonoSingleton<SoundManager>.instance.PlaySE(currentSE);
		}
	}

	// Scale
	public void OnScaleChange() {
		// Slider 0.5 gives 0.75 + 0.5 × 3.25 = 2.375, shown as "237%".
		var scale = Mathf.Lerp(CHARASCALE_MIN, CHARASCALE_MAX, scaleSlider.value);
		container.transform.localScale = new Vector3(scale, scale, 1f);
		scaleLabel.text = ((int)(scale * 100)).ToString() + "%";
	}

	// Speed
	private float getTimeScale() {
		// Maps the slider from 0..1 onto a time scale of 0..2.
		return speedSlider.value * 2f;
	}

	public void OnSpeedChange() {
		var speed = getTimeScale();
		speedLabel.text = ((int)(speed * 100)).ToString() + "%";
		// Time.timeScale is global, so every animation and tween in the scene changes speed;
		// OnRemoveScene sets it back to 1.
		Time.timeScale = speed;
	}

	public void OnMixChange() {
		mixLabel.text = mixSlider.value.ToString("F2") + "s";
		// Only the character gets the new mix; the effect and overlay take the slider value when
		// they are created.
		character.defaultMix = mixSlider.value;
	}

	/// <summary>
	/// A press on this object closes every open popup list.
	/// </summary>
	private void OnPress(bool isDown) {
		if (isDown) {
			charaList.CloseSelf();
			effectList.CloseSelf();
			effectAnimList.CloseSelf();
			ariaList.CloseSelf();
			ariaAnimList.CloseSelf();
			auraList.CloseSelf();
			auraAnimList.CloseSelf();
			awakeList.CloseSelf();
			awakeAnimList.CloseSelf();
			fadeList.CloseSelf();
		}
	}

	public void OnFlipChara() {
		// A negative X scale mirrors the character; the motion restarts so the colour effect and
		// timer start again.
		charaContainer.transform.localScale = new Vector3(checkFlipChara.value ? -1 : 1, 1, 1);
		PlayMotion();
	}

	public void OnFlipAria() {
		aria.transform.localScale = new Vector3(checkFlipAria.value ? -1 : 1, 1, 1);
	}

	public void OnFlipAura() {
		aura.transform.localScale = new Vector3(checkFlipAura.value ? -1 : 1, 1, 1);
	}

	public void OnFlipAwake() {
		awake.transform.localScale = new Vector3(checkFlipAwake.value ? -1 : 1, 1, 1);
	}

	public void OnFlipEffect() {
		effect.transform.localScale = new Vector3(checkFlipEffect.value ? -1 : 1, 1, 1);
	}

	/// <summary>
	/// Returns the clip of the first entry whose spine and anim match exactly, including a leading
	/// "*" for text effects, or null if none match.
	/// </summary>
	public AudioClip GetSE(string spine, string anim) {
		foreach(var info in manageInfo) {
			if( info.spine == spine && info.anim == anim ) {
				return info.clip;
			}
		}

		return null;
	}

	// ExitMenuScene
	public void OnExit() {
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
	}

	public void OnPressShow(UIToggle toggle) {
		ctrlPanel.SetActive(toggle.value);
	}

	/// <summary>
	/// The extended panel and the normal background are shown one at a time.
	/// </summary>
	public void OnPressShowExt(UIToggle toggle) {
		extPanel.SetActive(toggle.value);
		normalBg.SetActive(!toggle.value);
	}

	public void OnStageScaleChange() {
		// Slider 0.5 gives 0.2 + 0.5 × 0.8 = 0.6, shown as "60%".
		var scale = Mathf.Lerp(STAGESCALE_MIN, STAGESCALE_MAX, stageScaleSlider.value);
		stagePanel.transform.localScale = new Vector3(scale, scale, 1f);
		stageScaleLabel.text = ((int)(scale * 100)).ToString() + "%";
	}

	public void OnBaseScaleChange() {
		var scale = Mathf.Lerp(CHARASCALE_MIN, CHARASCALE_MAX, baseScaleSlider.value);
		baseChara.transform.localScale = new Vector3(scale, scale, 1f);
		baseScaleLabel.text = ((int)(scale * 100)).ToString() + "%";
	}

	/// <summary>
	/// Handlers are called explicitly after setting the sliders so transforms and labels update to
	/// 100% and position 0.
	/// </summary>
	public void OnResetScale() {
		scaleSlider.value = Mathf.InverseLerp(CHARASCALE_MIN, CHARASCALE_MAX, 1);
		baseScaleSlider.value = Mathf.InverseLerp(CHARASCALE_MIN, CHARASCALE_MAX, 1);
		stageScaleSlider.value = Mathf.InverseLerp(STAGESCALE_MIN, STAGESCALE_MAX, 1);
		colorSlider.value = 0f;
		OnScaleChange();
		OnBaseScaleChange();
		OnStageScaleChange();
		OnBgcolorChange();
	}
}
