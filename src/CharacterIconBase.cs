using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The picture part of a character icon: the character's sprite from its icon atlas, a numbered
/// selection mark (which may blink), a lock mark, a disabled cover and the awakening mark.
/// </summary>
public class CharacterIconBase : MonoBehaviour
{
	public delegate void OnClickCallback(CharacterIconBase icon);

	/// <summary>Whether a tap opens the character's detail.</summary>
	public enum DETAIL
	{
		NONE,
		TAP,
	}

	/// <summary>Whether a tap opens the owner's profile.</summary>
	public enum PROFILE
	{
		NONE,
		TAP,
	}

	private static readonly string[] attrNames = { "fire", "water", "tree", "light", "dark", "god" };

	/// <summary>The attribute's name in asset names (1 fire, 2 water, 3 tree, 4 light, 5 dark, 6 god).</summary>
	public static string ResourceAttrName(int attr)
	{
		return 1 <= attr && attr <= attrNames.Length ? attrNames[attr - 1] : attr.ToString();
	}

	/// <summary>Which state mark the icon shows.</summary>
	public enum STATUS
	{
		NONE,
		PARTY,
		FAVCHAR,
		MIKO,
	}

	/// <summary>Whether the character is in a party (server value join_party).</summary>
	public enum JOIN_PARTY
	{
		NONE,
		JOIN,
	}

	/// <summary>The character an icon shows, read from the server's dictionary (missing keys keep defaults).</summary>
	public class Data
	{
		public string cid;
		public long mid;
		public int rare;
		public int attr;
		public int awake;
		public int flock;
		public int skillid;
		public int level;
		/// <summary>The character's selling price; system: the user is the game's own (server value 1).</summary>
		public int price;
		public bool system;
		/// <summary>The selection number (0 none) and whether the list shows it disabled.</summary>
		public int select;
		public bool disable;
		public STATUS status;
		public JOIN_PARTY joinParty;
		/// <summary>Set when the data changed and the icon must be drawn again.</summary>
		public bool dirty;

		public Data()
		{
		}

		/// <summary>The master character mid (one not owned).</summary>
		public Data(long mid)
		{
			this.mid = mid;
		}

		public Data(IDictionary<string, object> data)
		{
			object v;
			if (data.TryGetValue("cid", out v)) cid = v.ToString();
			if (data.TryGetValue("mid", out v)) mid = long.Parse(v.ToString());
			if (data.TryGetValue("rare", out v)) rare = int.Parse(v.ToString());
			if (data.TryGetValue("attr", out v)) attr = int.Parse(v.ToString());
			if (data.TryGetValue("awake", out v)) awake = int.Parse(v.ToString());
			if (data.TryGetValue("flock", out v)) flock = int.Parse(v.ToString());
			if (data.TryGetValue("skillid", out v)) skillid = int.Parse(v.ToString());
			if (data.TryGetValue("level", out v)) level = int.Parse(v.ToString());
		}

		public Data(Data src)
		{
			cid = src.cid;
			mid = src.mid;
			rare = src.rare;
			attr = src.attr;
			awake = src.awake;
			flock = src.flock;
			skillid = src.skillid;
			level = src.level;
			price = src.price;
			system = src.system;
			select = src.select;
			disable = src.disable;
			status = src.status;
			joinParty = src.joinParty;
		}
	}

	[SerializeField] private UISprite icon;
	[SerializeField] private GameObject selectMark;
	[SerializeField] private UILabel selectNumber;
	[SerializeField] private TweenAlpha selectFlash;
	[SerializeField] private GameObject lockMark;
	[SerializeField] private GameObject disableCover;
	[SerializeField] private GameObject awakeMark;

	public OnClickCallback onClickCallback;
	public OnClickCallback onLongClickCallback;
	public DETAIL detail = DETAIL.NONE;
	public PROFILE profile = PROFILE.NONE;
	/// <summary>The owned character's id, for its detail.</summary>
	public string charaID;
	/// <summary>The owner's user id, for the profile.</summary>
	public string userID;
	/// <summary>The selection mark then shows no number.</summary>
	public bool disableSelectNumber;

	private Data _data;
	private CharacterIconAsset asset;
	private int selectedNumber;
	private bool disabled;
	private bool _enableAwakeMark = true;
	private BoxCollider _collider;

	public Data data { get { return _data; } }

	/// <summary>
	/// Shows the character of data, its sprite taken from the asset's atlas (null data hides the
	/// picture); a given onClick replaces onClickCallback.
	/// </summary>
	public void Init(Data data, CharacterIconAsset asset, OnClickCallback onClick = null)
	{
		_data = data;
		this.asset = asset;
		if (onClick != null) onClickCallback = onClick;
		if (icon != null)
		{
			icon.gameObject.SetActive(data != null);
			if (data != null && asset != null)
			{
				var atlas = asset.LoadAtlas(data.mid);
				if (atlas != null) icon.atlas = atlas;
				icon.spriteName = asset.GetSpriteName(data.mid);
			}
		}
		LockMark(data != null && data.flock == 1);
		SetDisable(data != null && data.disable);
		UpdateAwakeMark();
	}

	/// <summary>As Init; with no asset given, the atlas comes from loader.</summary>
	public void Init(Data data, CharacterIconAsset asset, AssetBundleLoader loader, OnClickCallback onClick = null)
	{
		Init(data, asset ?? (loader != null ? new CharacterIconAsset(loader) : null), onClick);
	}

	public CharacterIconAsset GetIconAsset()
	{
		return asset;
	}

	/// <summary>The icon's tap: the callback, then the owner's profile or the character's detail when asked for.</summary>
	public void OnTap()
	{
		if (onClickCallback != null) onClickCallback(this);
		if (profile == PROFILE.TAP && !string.IsNullOrEmpty(userID) && userID != "0")
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, userID);
		}
		else if (detail == DETAIL.TAP && _data != null && _data.mid != 0)
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, new CharacterDetailData.BootParam { mid = _data.mid, cid = charaID, uid = userID ?? "0" });
		}
	}

	/// <summary>The icon's long press.</summary>
	public void OnLongTap()
	{
		if (onLongClickCallback != null) onLongClickCallback(this);
	}

	/// <summary>Turns the long press of the icon's button off (or on again).</summary>
	public void DisableLongTap(bool disable)
	{
		var button = GetComponent<Commons.LongTap>();
		if (button != null) button.disableLongTap = disable;
	}

	/// <summary>Shows the selection mark with its number (kept as the data's select, as the lists count the picks);
	/// with flash it blinks, one blink each time seconds.</summary>
	public void SelectMark(int number, bool flash = false, float time = 1f)
	{
		selectedNumber = number;
		if (_data != null) _data.select = number;
		if (selectMark != null) selectMark.SetActive(true);
		Renumber(number);
		if (selectFlash != null)
		{
			if (flash)
			{
				selectFlash.from = 1f;
				selectFlash.to = 0f;
				selectFlash.duration = time;
				selectFlash.style = UITweener.Style.PingPong;
				selectFlash.ResetToBeginning();
				selectFlash.PlayForward();
			}
			else StopFlash();
		}
	}

	/// <summary>Clears the selection mark; with fromData shows again the number the data holds (its select).</summary>
	public void ResetSelect(bool fromData)
	{
		int number = _data != null ? _data.select : 0;
		DeselectMark();
		if (fromData && number > 0) SelectMark(number);
	}

	public void DeselectMark()
	{
		selectedNumber = 0;
		if (_data != null) _data.select = 0;
		StopFlash();
		if (selectMark != null) selectMark.SetActive(false);
	}

	public void Renumber(int number)
	{
		selectedNumber = number;
		if (selectNumber != null) selectNumber.text = number > 0 && !disableSelectNumber ? number.ToString() : string.Empty;
	}

	public bool IsSelected()
	{
		return selectedNumber > 0;
	}

	/// <summary>Shows the selection mark again with the number it had.</summary>
	public void ReSelect()
	{
		if (IsSelected()) SelectMark(selectedNumber);
	}

	public void StopFlash()
	{
		if (selectFlash == null) return;
		selectFlash.enabled = false;
		selectFlash.value = 1f;
	}

	public void LockMark(bool on)
	{
		if (lockMark != null) lockMark.SetActive(on);
	}

	public void SetDisable(bool disable)
	{
		disabled = disable;
		if (disableCover != null) disableCover.SetActive(disable);
	}

	public bool IsDisable()
	{
		return disabled;
	}

	public bool enbableCollider
	{
		get { return collider != null && collider.enabled; }
		set { if (collider != null) collider.enabled = value; }
	}

	/// <summary>Whether an awakened character shows the awakening mark.</summary>
	public bool enableAwakeMark
	{
		get { return _enableAwakeMark; }
		set { _enableAwakeMark = value; UpdateAwakeMark(); }
	}

	private BoxCollider collider
	{
		get { return _collider != null ? _collider : (_collider = GetComponent<BoxCollider>()); }
	}

	private void UpdateAwakeMark()
	{
		if (awakeMark != null) awakeMark.SetActive(_enableAwakeMark && _data != null && _data.awake > 0);
	}
}
