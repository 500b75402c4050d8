/*
 * Loads character, accessory and item icon assets from asset bundles, fades and letterboxes
 * cameras, plays campaign voice clips, and draws character icons with alternating name labels.
 * Loaders groups one AssetBundleLoader with the three icon asset wrappers so their atlas caches
 * can be cleared together. CharacterIconAsset and CharacterIconAssetStatic map a character master
 * id to an atlas bundle. Callers first queue that bundle with AddLoad* or AddAsset, then read it
 * with LoadAtlas or OnLoadAsset after the loader has run. CharacterIcon delegates drawing and
 * selection to its CharacterIconBase and handles only the name label, input callbacks and redraw
 * on dirty data.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MasterData;
using UnityEngine;

namespace BonusData {
/// <summary>
/// Every asset wrapper shares the same loader, so queued bundles are loaded once for all of them.
/// </summary>
public class Loaders {
  public AssetBundleLoader loader;
  public CharacterIconAsset iconAsset;
  public AccessoryIconAsset accsAsset;
  public ItemIconAsset itemAsset;
  /// <summary>
  /// Leaves every member null, so ClearCache needs an instance built with the loader constructor.
  /// </summary>
  public Loaders() {
    loader = null;
    iconAsset = null;
    accsAsset = null;
    itemAsset = null;
  }
  public Loaders(AssetBundleLoader baseLoader) {
    loader = baseLoader;
    iconAsset = new CharacterIconAsset(baseLoader);
    accsAsset = new AccessoryIconAsset(baseLoader);
    itemAsset = new ItemIconAsset(baseLoader);
  }
  /// <summary>
  /// Only the atlas caches are dropped; the loader and the bundles it holds are left as they are.
  /// </summary>
  public void ClearCache() {
    iconAsset.ClearCache();
    accsAsset.ClearCache();
    itemAsset.ClearCache();
  }
}
} // namespace BonusData

[RequireComponent(typeof(TweenCameraShaderValue))]
public class CameraFade : MonoBehaviour
{
  private TweenCameraShaderValue mTween;
  [HideInInspector]
  public List<EventDelegate> onFadeIn = new List<EventDelegate>();
  [HideInInspector]
  public List<EventDelegate> onFadeOut = new List<EventDelegate>();
  [HideInInspector]
  public bool autoActivate = true;
	
  /// <summary>
  /// A fade-in tweens the shader value from 1 to 0, and a fade-out from 0 to 1.
  /// </summary>
  public void FadeIn(float duration, float delay = 0f) { PlayAnimation(true,duration,delay); }
  public void FadeOut(float duration, float delay = 0f) { PlayAnimation(false,duration,delay); }

  private void PlayAnimation(bool forward, float duration, float delay)
  {
    if (mTween == null)
    {
      mTween = GetComponent<TweenCameraShaderValue>();
    }
    
    // While a tween is running, a new fade request is ignored until the tween finishes or Stop is
    // called.
    if (mTween.enabled)
      return;

    if (autoActivate)
    {
      gameObject.SetActive(true);
    }

    mTween.style = UITweener.Style.Once;

    if (forward)
    {
      mTween.value = 1f;
      mTween.from = 1f;
      mTween.to = 0f;
    }
    else
    {
      mTween.value = 0f;
      mTween.from = 0f;
      mTween.to = 1f;
    }
		
    mTween.duration = duration;
    mTween.delay = delay;
    // Clearing first means OnFade is registered exactly once per play, and any other listeners on
    // the tween are dropped.
    mTween.onFinished.Clear();
    EventDelegate.Add(mTween.onFinished, new EventDelegate.Callback(OnFade));
    // Resetting makes the tween start again from the new from value instead of resuming where it
    // stopped.
    mTween.ResetToBeginning();
    mTween.PlayForward();
  }

  /// <summary>
  /// The direction is read from mTween.to: a target of 0 means a fade-in finished, anything else a
  /// fade-out. With autoActivate the object is deactivated before the delegate lists run.
  /// </summary>
  public void OnFade()
  {
    if (mTween == null)
    {
      mTween = GetComponent<TweenCameraShaderValue>();
    }

    if (autoActivate)
    {
      gameObject.SetActive(false);
    }

    if (mTween.to == 0f)
    {
      EventDelegate.Execute(onFadeIn);
      return;
    }
    EventDelegate.Execute(onFadeOut);
  }
	
  /// <summary>
  /// Disabling the tween directly does not raise onFinished, so neither onFadeIn nor onFadeOut runs
  /// after a Stop.
  /// </summary>
  public void Stop()
  {
    if (mTween == null)
    {
      mTween = GetComponent<TweenCameraShaderValue>();
    }
    mTween.enabled = false;

    if (autoActivate)
    {
      gameObject.SetActive(false);
    }
  }
}

public class CameraScaler : MonoBehaviour
{
  public float contentWidth = 640f;
  public float contentHeight = 1136f;
  public bool contentHeightFit = true;
  public bool contentWidthFit = false;
  public float viewportWidth = 640f;
  public float viewportHeight = 1136f;
  public float viewportX = 0f;
  public float viewportY = 0f;
  public bool fitSize = false;
  public bool update = false;

  private Camera _camera;
  private Camera camera
  {
    get { return _camera ?? (_camera = GetComponent<Camera>()); }
  }

  private void Awake()
  {
    AdjustCamera();
  }

  void Update()
  {
    if (update)
    {
      AdjustCamera();
    }
  }

  /// <summary>
  /// ratio is content units per screen pixel along the fitted axis. Example: a 1280x1136 screen is
  /// wider than 640/1136, and with contentHeightFit the ratio is 1136/1136 = 1. That gives width
  /// 640/1280 = 0.5, height 1, x (1-0.5)*0.5 = 0.25 and y 0, a centred pillarboxed rect.
  /// </summary>
  private void AdjustCamera()
  {
    // Awake runs even on a disabled component, so this check keeps a disabled scaler from changing
    // the camera.
    if (!enabled)
    {
      return;
    }

        float ratio = 0f;
		if ((float)Screen.width / (float)Screen.height > contentWidth / contentHeight) {
            if (contentHeightFit) {
                ratio = contentHeight / (float)Screen.height;
            } else {
                ratio = contentWidth / (float)Screen.width;
            }
		} else {
            // On a screen narrower than the content, height is still fitted unless contentWidthFit
            // is set.
            if (contentWidthFit) {
                ratio = contentWidth / (float)Screen.width;
            } else {
                ratio = contentHeight / (float)Screen.height;
            }
		}

    float viewportAdjustWidth = viewportWidth / ((float)Screen.width * ratio);
    float viewportAdjustHeight = viewportHeight / ((float)Screen.height * ratio);
    // viewportX and viewportY are in content units and are converted to screen fractions, which
    // moves the centred rect off centre.
    float viewportAdjustX = (1f - viewportAdjustWidth) * 0.5f + viewportX / ((float)Screen.width * ratio);
    float viewportAdjustY = (1f - viewportAdjustHeight) * 0.5f + viewportY / ((float)Screen.height * ratio);
    
    camera.rect = new Rect(viewportAdjustX, viewportAdjustY, viewportAdjustWidth, viewportAdjustHeight);
    
    // With fitSize the transform moves to the viewport offset and the normalized viewport height
    // becomes the orthographic size.
    if(fitSize) {
		transform.localPosition = new Vector3 (viewportX, viewportY, 0);
		camera.orthographicSize = viewportAdjustHeight;
    }
	}
}

public class CampaignVoice
{
	private string seId;

	private bool isEnabled;

	private bool isPlayOnce;

	private AudioClip audioClip;

	/// <summary>
	/// A voice made this way stays enabled and plays on every Play call.
	/// </summary>
	public CampaignVoice(IDictionary<string, object> data, AssetBundleLoader loader = null)
	{
		ParseData(data);
		isEnabled = true;
		if (loader != null)
		{
			AddAsset(loader);
		}
	}

	/// <summary>
	/// The voice is enabled, and plays only once, only when force is 1 or the footer's last tapped
	/// type equals type. Otherwise it stays disabled and AddAsset, OnLoadAsset and Play do nothing.
	/// </summary>
	public CampaignVoice(Footer.TYPE type, IDictionary<string, object> data, AssetBundleLoader loader = null)
	{
		bool flag = ParseData(data);
		if (flag || MonoSingleton<SceneManager>.instance.GetFooter().lastTapType == type)
		{
			isEnabled = true;
			isPlayOnce = true;
			if (loader != null)
			{
				AddAsset(loader);
			}
		}
	}

	/// <summary>
	/// Returns true only when "force" parses to 1; int.Parse throws on non-numeric text. A missing
	/// "seid" leaves seId null, which disables loading and playing.
	/// </summary>
	private bool ParseData(IDictionary<string, object> data)
	{
		bool result = false;
		object value;
		if (data.TryGetValue("seid", out value))
		{
			seId = value.ToString();
		}
		if (data.TryGetValue("force", out value))
		{
			result = int.Parse(value.ToString()) == 1;
		}
		return result;
	}

	public void AddAsset(AssetBundleLoader loader)
	{
		if (isEnabled && !string.IsNullOrEmpty(seId))
		{
			// OnLoadAsset reads the asset named seId from this same "se/" bundle, so it must be
			// queued here before the loader runs.
			loader.Add("se/" + seId);
		}
	}

	public void OnLoadAsset(AssetBundleLoader loader, bool play = false)
	{
		if (isEnabled && !string.IsNullOrEmpty(seId))
		{
			audioClip = loader.LoadObject("se/" + seId, seId) as AudioClip;
			if (play)
			{
				Play();
			}
		}
	}

	/// <summary>
	/// Plays only after OnLoadAsset has produced a clip; a one-shot voice disables itself after its
	/// first successful play.
	/// </summary>
	public void Play()
	{
		if (isEnabled && !(audioClip == null))
		{
			MonoSingleton<SoundManager>.instance.PlaySE(audioClip);
			if (isPlayOnce)
			{
				isEnabled = false;
			}
		}
	}
}

public class CharacterIcon : MonoBehaviour, IconInterface
{
  /// <summary>
  /// Each flag is parsed with int.Parse; any nonzero value sets miko or fav, and missing keys keep
  /// the defaults 0 and false.
  /// </summary>
  public class Data : CharacterIconBase.Data
	{
		public int party;

		public bool fav;

		public bool miko;

		public string sortDispParam;

		public Data()
		{
		}

		public Data(IDictionary<string, object> data)
			: base(data)
		{
			object value;
			if (data.TryGetValue("party", out value))
			{
				party = int.Parse(value.ToString());
			}
			if (data.TryGetValue("mikocard", out value))
			{
				miko = int.Parse(value.ToString()) != 0;
			}
			if (data.TryGetValue("favcard", out value))
			{
				fav = int.Parse(value.ToString()) != 0;
			}
			if (data.TryGetValue("join_party", out value))
			{
				joinParty = (CharacterIconBase.JOIN_PARTY)int.Parse(value.ToString());
			}
		}

		/// <summary>
		/// Copies party, sortDispParam and joinParty on top of the base copy; fav and miko keep
		/// their default of false.
		/// </summary>
		public Data(Data src)
			: base(src)
		{
			party = src.party;
			sortDispParam = src.sortDispParam;
			joinParty = src.joinParty;
		}

		/// <summary>
		/// Priority is party, then favourite, then miko; for example party 2 with fav true gives
		/// PARTY.
		/// </summary>
		public void UpdateState()
		{
			if (party > 0)
			{
				status = CharacterIconBase.STATUS.PARTY;
			}
			else if (fav)
			{
				status = CharacterIconBase.STATUS.FAVCHAR;
			}
			else if (miko)
			{
				status = CharacterIconBase.STATUS.MIKO;
			}
			else
			{
				status = CharacterIconBase.STATUS.NONE;
			}
		}
	}

	public delegate void OnClickCallback(CharacterIcon icon);

	[SerializeField]
	private CharacterIconBase iconBase;

	[SerializeField]
	private UILabel _name;

	[SerializeField]
	private TweenAlpha _nameAlpha;

	/// <summary>
	/// Both fields are static, so the icon list and the cached base icon are shared by every
	/// CharacterIcon.
	/// </summary>
	private static List<CharacterIcon> icons = new List<CharacterIcon>();

	private static CharacterIcon baseIcon = null;

	public OnClickCallback onClickCallback;

	public OnClickCallback onClickLongCallback;

	public bool enableName = true;

	private string foreName;

	private string backName;

	[HideInInspector]
	public List<EventDelegate> onSelect = new List<EventDelegate>();

	private bool nameToggle;

	private float nameInterval = 1f;

	private Data _data;

	Transform IconInterface.transform
	{
		get
		{
			return transform;
		}
	}

	GameObject IconInterface.gameObject
	{
		get
		{
			return base.gameObject;
		}
	}

	T IconInterface.GetComponent<T>()
	{
		return GetComponent<T>();
	}

	public string secondNameText
	{
		set
		{
			backName = value;
		}
		get
		{
			return backName;
		}
	}

	private void Awake()
	{
		SetEnableName(enableName);
		_nameAlpha.enabled = false;
	}

	/// <summary>
	/// Caches the first listed icon whose name tween is enabled; once found it is never searched
	/// for again, even if that tween later stops.
	/// </summary>
	private CharacterIcon FindBaseIcon()
	{
		if (baseIcon == null)
		{
			foreach (CharacterIcon icon in icons)
			{
				if (icon._nameAlpha.enabled)
				{
					baseIcon = icon;
					break;
				}
			}
		}
		return baseIcon;
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	public void SetEnableName(bool enable)
	{
		enableName = enable;
		_name.gameObject.SetActive(enable);
	}

	/// <summary>
	/// Assigning data re-runs Init with the current icon asset, so the icon is redrawn on every
	/// set.
	/// </summary>
	public Data data
	{
		get
		{
			return _data;
		}
		set
		{
			Init(value, iconBase.GetIconAsset());
		}
	}

	/// <summary>
	/// Copies mid, attr, rare, awake and flock and sets party to 0; every other field keeps its
	/// default.
	/// </summary>
	public static Data ConvertBaseData(CharacterIconBase.Data baseData)
	{
		Data data = new Data();
		data.mid = baseData.mid;
		data.attr = baseData.attr;
		data.rare = baseData.rare;
		data.awake = baseData.awake;
		data.flock = baseData.flock;
		data.party = 0;
		return data;
	}

	/// <summary>
	/// Null data hides the label. For a SKILL character the skill's name is shown, falling back to
	/// the character name when skillid has no skill. An unknown mid leaves the label text
	/// unchanged.
	/// </summary>
	public void Init(Data data = null, CharacterIconAsset asset = null)
	{
		iconBase.Init(data, asset);
		iconBase.enbableCollider = false;
		_data = data;
		foreName = _name.text;
		if (_data == null)
		{
			_name.gameObject.SetActive(false);
		}
		else
		{
			Character character = MonoSingleton<DataManager>.instance.GetCharacter(_data.mid);
			if (character != null)
			{
				if (character.type == Character.TYPE.SKILL)
				{
					Skill2 skill = MonoSingleton<DataManager>.instance.GetSkill2(_data.skillid);
					if (skill == null)
					{
						_name.text = character.name;
					}
					else
					{
						_name.text = skill.name;
					}
				}
				else
				{
					_name.text = character.name;
				}
			}
			foreName = _name.text;
			if (enableName)
			{
				_name.gameObject.SetActive(true);
			}
		}
		// SetSecondName writes backName into the label, so an icon with a second name shows it in
		// place of the character name until the name tween swaps them.
		if (!string.IsNullOrEmpty(backName))
		{
			SetSecondName(backName);
		}
	}

	public void SetSecondName(string name)
	{
		backName = name;
		UpdateName(false);
	}

	public void SetNameColor(Color color)
	{
		_name.color = color;
	}

	/// <summary>
	/// true shows the fore name (character or skill), false shows the second name.
	/// </summary>
	private void UpdateName(bool toggle)
	{
		_name.text = ((!toggle) ? backName : foreName);
	}

	/// <summary>
	/// Each finished alpha tween swaps the label and restarts, so the two names alternate.
	/// nameToggle starts false, so the first swap shows backName.
	/// </summary>
	public void OnFinishedNameAlpha()
	{
		UpdateName(nameToggle);
		nameToggle = !nameToggle;
		_nameAlpha.ResetToBeginning();
		_nameAlpha.PlayForward();
	}

	/// <summary>
	/// Enlarges the icon 5% while pressed; OnUp restores the scale.
	/// </summary>
	public void OnDown()
	{
		iconBase.transform.localScale = new Vector3(1.05f, 1.05f, 1f);
	}

	public void OnUp()
	{
		iconBase.transform.localScale = Vector3.one;
	}

	public void OnTap()
	{
		if (onClickCallback != null)
		{
			onClickCallback(this);
		}
		EventDelegate.Execute(onSelect);
	}

	public void OnLongTap()
	{
		if (onClickLongCallback != null)
		{
			onClickLongCallback(this);
		}
	}

	public UILabel label
	{
		get
		{
			return _name;
		}
	}

	public void SelectMark(int number, bool flash = false, float time = 1f)
	{
		iconBase.SelectMark(number, flash, time);
	}

	public void DeselectMark()
	{
		iconBase.DeselectMark();
	}

	public void Renumber(int number)
	{
		iconBase.Renumber(number);
	}

	public bool IsSelected()
	{
		return iconBase.IsSelected();
	}

	public void StopFlash()
	{
		iconBase.StopFlash();
	}

	public void LockMark(bool on)
	{
		iconBase.LockMark(on);
	}

	public void SetDisable(bool disable)
	{
		iconBase.SetDisable(disable);
	}

	public bool IsDisable()
	{
		return iconBase.IsDisable();
	}

	public void ReSelect()
	{
		iconBase.ReSelect();
	}

	/// <summary>
	/// The collider and LongTap component are looked up once and cached on first use.
	/// </summary>
	private BoxCollider _collider;
	public BoxCollider collider
	{
		get { return _collider ?? (_collider = GetComponent<BoxCollider>()); }
	}

	public bool enbableCollider
	{
		get
		{
			return collider.enabled;
		}
		set
		{
			collider.enabled = value;
		}
	}

	private Commons.LongTap _iconButton;
	public Commons.LongTap iconButton
	{
		get { return _iconButton ?? (_iconButton = gameObject.GetComponent<Commons.LongTap>()); }
	}

	public bool disableLongTap
	{
		get
		{
			return iconButton.disableLongTap;
		}
		set
		{
			iconButton.disableLongTap = value;
		}
	}

	public float infoDuration
	{
		get
		{
			return iconButton.infoDuration;
		}
		set
		{
			iconButton.infoDuration = value;
		}
	}

	public float expireTime
	{
		get
		{
			return iconButton.expireTime;
		}
		set
		{
			iconButton.expireTime = value;
		}
	}

	public Vector3 TouchPos
	{
		get
		{
			return iconButton.TouchPos;
		}
	}

	public UICamera.MouseOrTouch Touch
	{
		get
		{
			return iconButton.Touch;
		}
	}

	public CharacterIconBase GetIconBase()
	{
		return iconBase;
	}

	public CharacterIconAsset GetIconAsset()
	{
		return iconBase.GetIconAsset();
	}

	public bool enableAwakeMark
	{
		get
		{
			return iconBase.enableAwakeMark;
		}
		set
		{
			iconBase.enableAwakeMark = value;
		}
	}

	/// <summary>
	/// Does nothing unless data is marked dirty. It then re-inits, shows sortDispParam as the
	/// second name when set, and clears the flag so the next call is a no-op.
	/// </summary>
	public void Redraw()
	{
		if (data != null && data.dirty)
		{
			Init(data, iconBase.GetIconAsset());
			if (!string.IsNullOrEmpty(data.sortDispParam))
			{
				SetSecondName(data.sortDispParam);
			}
			data.dirty = false;
		}
	}
}

public class CharacterIconAsset
{
	public AssetBundleLoader loader;

	private Dictionary<int, UIAtlas> atlasCache = new Dictionary<int, UIAtlas>();

	public CharacterIconAsset(AssetBundleLoader loader)
	{
		this.loader = loader;
	}

	/// <summary>
	/// Each bundle covers 100 characters, so the count is rounded up: 250 characters give
	/// (249)/100+1 = 3 bundles, numbered 1 to 3. A count of 0 still queues bundle 1 because integer
	/// division truncates toward zero.
	/// </summary>
	public void AddLoadAll()
	{
		int num = MonoSingleton<DataManager>.instance.CharacterTotalCount();
		int num2 = (num - 1) / 100 + 1;
		for (int i = 1; i <= num2; i++)
		{
			loader.Add(AssetName(i));
		}
	}

	public void AddLoadMasterId(long mid)
	{
		loader.Add(AssetName(AssetId(mid)));
	}

	/// <summary>
	/// Atlases are cached by bundle id, not by master id, so characters sharing a bundle share one
	/// atlas. A failed load is not cached and is retried on the next call.
	/// </summary>
	public UIAtlas LoadAtlas(long mid)
	{
		UIAtlas uIAtlas = null;
		int num = AssetId(mid);
		if (atlasCache.ContainsKey(num))
		{
			return atlasCache[num];
		}
		string localName = string.Format("CharIcon{0}.prefab", num);
		GameObject val = loader.LoadObject(AssetName(num), localName) as GameObject;
		if (val == null)
		{
			return uIAtlas;
		}
		uIAtlas = val.GetComponent<UIAtlas>();
		// The ContainsKey check above guarantees this Add never meets a duplicate key.
		atlasCache.Add(num, uIAtlas);
		return uIAtlas;
	}

	public string GetSpriteName(long mid)
	{
		return CharacterIconAssetStatic.GetSpriteName(mid);
	}

	public int AssetId(long mid)
	{
		return CharacterIconAssetStatic.AssetId(mid);
	}

	public string AssetName(int assetId)
	{
		return CharacterIconAssetStatic.AssetName(assetId);
	}

	public void ClearCache()
	{
		atlasCache.Clear();
	}
}

/// <summary>
/// Same mapping as CharacterIconAsset but stateless. The cache is optional, and a null cache loads
/// the prefab on every call.
/// </summary>
public class CharacterIconAssetStatic
{
	public class AtlasCache
	{
		private Dictionary<int, UIAtlas> cache = new Dictionary<int, UIAtlas>();

		public void Add(int assetId, UIAtlas atlas)
		{
			cache.Add(assetId, atlas);
		}

		public UIAtlas Get(int assetId)
		{
			// The indexer throws for an unknown id, so callers check Exists first, as LoadAtlas
			// does.
			return cache[assetId];
		}

		public bool Exists(int assetId)
		{
			return cache.ContainsKey(assetId);
		}
	}

	public static void AddLoadMasterId(AssetBundleLoader loader, int mid)
	{
		loader.Add(AssetName(AssetId(mid)));
	}

	public static UIAtlas LoadAtlas(AssetBundleLoader loader, int mid, AtlasCache cache = null)
	{
		UIAtlas uIAtlas = null;
		int num = AssetId(mid);
		if (cache != null && cache.Exists(num))
		{
			return cache.Get(num);
		}
		string localName = string.Format("CharIcon{0}.prefab", num);
		GameObject val = loader.LoadObject(AssetName(num), localName) as GameObject;
		if (val == null)
		{
			return uIAtlas;
		}
		uIAtlas = val.GetComponent<UIAtlas>();
		if (cache != null)
		{
			cache.Add(num, uIAtlas);
		}
		return uIAtlas;
	}

	/// <summary>
	/// The sprite inside an atlas is named by the master id in decimal, e.g. mid 1203 gives "1203".
	/// </summary>
	public static string GetSpriteName(long mid)
	{
		return mid.ToString();
	}

	/// <summary>
	/// Unknown characters and SKILL characters both fall back to bundle 1; otherwise the
	/// character's icon value chooses the bundle.
	/// </summary>
	public static int AssetId(long mid)
	{
		Character character = MonoSingleton<DataManager>.instance.GetCharacter(mid);
		if (character == null)
		{
			return 1;
		}
		if (character.type == Character.TYPE.SKILL)
		{
			return 1;
		}
		return character.icon;
	}

	public static string AssetName(int assetId)
	{
		return "char_icon/char_icon_" + assetId;
	}
}
