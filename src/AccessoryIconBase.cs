using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The picture part of an accessory icon: the accessory's sprite from its icon atlas, a numbered
/// selection mark (which may blink), a lock mark, a disabled cover and the awakening mark. A tap
/// calls onClickCallback with the icon.
/// </summary>
public class AccessoryIconBase : MonoBehaviour
{
	public delegate void OnClickCallback(AccessoryIconBase icon);

	/// <summary>Which state mark the icon shows.</summary>
	public enum STATUS
	{
		NONE,
		PARTY,
	}

	/// <summary>The accessory an icon shows, read from the server's dictionary (missing keys keep defaults).</summary>
	public class Data
	{
		public string eid;
		public long mid;
		public int rare;
		public int awake;
		public int flock;
		/// <summary>The accessory's kind, its selling price, and whether the list shows it disabled.</summary>
		public int type;
		public int price;
		public bool disable;
		/// <summary>The selection number (0 none).</summary>
		public int select;
		public STATUS status;
		public CharacterIconBase.JOIN_PARTY joinParty;
		/// <summary>The accessory's master row (set by the data classes that look it up).</summary>
		public MasterData.Equipment master;
		/// <summary>Set when the data changed and the icon must be drawn again.</summary>
		public bool dirty;

		public Data()
		{
		}

		public Data(IDictionary<string, object> data)
		{
			object v;
			if (data.TryGetValue("eid", out v)) eid = v.ToString();
			if (data.TryGetValue("mid", out v)) mid = long.Parse(v.ToString());
			if (data.TryGetValue("rare", out v)) rare = int.Parse(v.ToString());
			if (data.TryGetValue("awake", out v)) awake = int.Parse(v.ToString());
			if (data.TryGetValue("flock", out v)) flock = int.Parse(v.ToString());
		}

		public Data(Data src)
		{
			eid = src.eid;
			mid = src.mid;
			rare = src.rare;
			awake = src.awake;
			flock = src.flock;
			type = src.type;
			price = src.price;
			disable = src.disable;
			select = src.select;
			status = src.status;
			joinParty = src.joinParty;
			master = src.master;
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

	private Data _data;
	private AccessoryIconAsset asset;
	private int selectedNumber;
	private bool disabled;
	private bool _enableAwakeMark = true;
	private BoxCollider _collider;

	public Data data { get { return _data; } }

	/// <summary>Shows the accessory of data (null hides the picture); a given onClick replaces onClickCallback.</summary>
	public void Init(Data data, AccessoryIconAsset asset, OnClickCallback onClick = null)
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

	public AccessoryIconAsset GetIconAsset()
	{
		return asset;
	}

	/// <summary>The icon's tap (its button's onTap).</summary>
	public void OnTap()
	{
		if (onClickCallback != null) onClickCallback(this);
	}

	/// <summary>Shows the selection mark with its number; with flash it blinks, one blink each time seconds.</summary>
	public void SelectMark(int number, bool flash = false, float time = 1f)
	{
		selectedNumber = number;
		// The number is kept as the data's select too: the lists count the picks by it.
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
		if (selectNumber != null) selectNumber.text = number > 0 ? number.ToString() : string.Empty;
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

	/// <summary>Turns the icon button's long tap off (true) or on.</summary>
	public void DisableLongTap(bool disable)
	{
		var button = GetComponent<Commons.LongTap>();
		if (button != null) button.disableLongTap = disable;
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

	public bool enableCollider
	{
		get { return collider != null && collider.enabled; }
		set { if (collider != null) collider.enabled = value; }
	}

	/// <summary>Whether an awakened accessory shows the awakening mark.</summary>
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
