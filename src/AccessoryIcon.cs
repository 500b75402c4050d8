/*
 * Builds an equipment icon in a list. It wraps AccessoryIconBase and adds a name label that can
 * alternate between the item name and a second text, along with tap, long-tap and press-scale
 * handling. Init passes the data and asset to the base, then takes the label text from the
 * equipment master record. SetSecondName stores a second text and shows it, and each finished name
 * fade calls OnFinishedNameAlpha to swap the texts and replay the fade. Most of the other members
 * forward to iconBase, or to the Commons.LongTap component on the same GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class AccessoryIcon : MonoBehaviour, IconInterface
{
    public delegate void OnClickCallback(AccessoryIcon icon);

    /// <summary>
    /// Extends the base icon data with party membership, which UpdateState reads, and an optional
    /// sort text that Redraw and the container show as the second name.
    /// </summary>
    public class Data : AccessoryIconBase.Data
    {
        public int party;

        public string sortDispParam;

        public Data() { }

        public Data(IDictionary<string, object> data) : base(data)
        {
            // Values are parsed from their string form, so both numeric and string entries are
            // accepted, but a non-numeric value makes int.Parse throw.
            if (data.TryGetValue("party", out var res))
            {
                party = int.Parse(res.ToString());
            }

            if (data.TryGetValue("join_party", out var res2))
            {
                joinParty = (CharacterIconBase.JOIN_PARTY)int.Parse(res2.ToString());
            }
        }

        public Data(AccessoryIcon.Data src) : base(src)
        {
            party = src.party;
            sortDispParam = src.sortDispParam;
        }

        /// <summary>
        /// The status depends only on party: 2 gives PARTY, while 0 or a negative value gives NONE.
        /// Call it again after changing party.
        /// </summary>
        public void UpdateState()
        {
            if (party > 0)
            {
                status = AccessoryIconBase.STATUS.PARTY;
                return;
            }
            status = AccessoryIconBase.STATUS.NONE;
        }
    }


    [SerializeField]
    private AccessoryIconBase iconBase;
    [SerializeField]
    private UILabel _name;
    [SerializeField]
    private TweenAlpha _nameAlpha;

    public AccessoryIcon.OnClickCallback onClickCallback;
    public AccessoryIcon.OnClickCallback onClickLongCallback;
    private string foreName;
    private string backName;
    private bool nameToggle;
    private bool pressed;
    private float lastTime = 0f;
    public bool enableName = true;
    private AccessoryIcon.Data _data;
    private BoxCollider _collider;
    private Commons.LongTap _iconButton;

    [HideInInspector]
    public List<EventDelegate> onSelect = new List<EventDelegate>();
    private float nameInterval = 1f;
    private float duration = 0.5f;

    /// <summary>
    /// Both statics are shared by every AccessoryIcon. FindBaseIcon keeps the first one it finds
    /// until baseIcon is set back to null.
    /// </summary>
    private static List<AccessoryIcon> icons = new List<AccessoryIcon>();
    private static AccessoryIcon baseIcon = null;

    private void Awake()
    {
        SetEnableName(enableName);
        // The name fade starts stopped, so the label does not cycle between its two texts until
        // the tween is enabled.
        _nameAlpha.enabled = false;
    }

    private AccessoryIcon FindBaseIcon()
    {
        if (baseIcon == null)
        {
            foreach (var icon in icons)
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
    { }

    private void OnDisable()
    { }

    public void SetEnableName(bool enable)
    {
        enableName = enable;
        _name.gameObject.SetActive(enable);
    }

    public AccessoryIcon.Data data
    {
        get
        {
            return _data;
        }
        set
        {
            // Assigning data re-runs Init with the asset iconBase currently holds, so the whole
            // view is rebuilt.
            Init(value, iconBase.GetIconAsset());
        }
    }

    /// <summary>
    /// Copies only mid, rare, awake and flock and sets party to 0. Every other field keeps its
    /// default, including sortDispParam and status.
    /// </summary>
    public static AccessoryIcon.Data ConvertBaseData(AccessoryIconBase.Data baseData)
    {
        AccessoryIcon.Data data = new AccessoryIcon.Data();
        data.mid = baseData.mid;
        data.rare = baseData.rare;
        data.awake = baseData.awake;
        data.flock = baseData.flock;
        data.party = 0;
        return data;
    }

    public void Init(AccessoryIcon.Data data = null, AccessoryIconAsset asset = null)
    {
        iconBase.Init(data, asset, null);
        // The base's collider is switched off on every Init, whatever data is given.
        iconBase.enableCollider = false;

        _data = data;

        // This is read before the null check, so with null data foreName keeps whatever text the
        // label already had.
        foreName = _name.text;

        if (_data == null)
        {
            _name.gameObject.SetActive(false);
        }
        else
        {
            MasterData.Equipment master = MonoSingleton<DataManager>.instance.GetEquipment(_data.mid);
            if (master != null)
            {
                // If the master record is missing, the label keeps its previous text, and that
                // text becomes foreName.
                _name.text = master.name;
            }

            foreName = _name.text;
            if (enableName)
            {
                _name.gameObject.SetActive(true);
            }
        }

        // A second name set earlier survives re-initialisation, so the label goes back to showing
        // backName rather than the item name.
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

    private void UpdateName(bool toggle)
    {
        // true shows the item name (foreName) and false shows the second name (backName).
        _name.text = toggle ? foreName : backName;
    }

    public void OnFinishedNameAlpha()
    {
        UpdateName(nameToggle);
        // The flag flips after each fade, so the fades alternate: the first shows backName, the
        // next foreName, and so on.
        nameToggle = !nameToggle;

        _nameAlpha.ResetToBeginning();
        _nameAlpha.PlayForward();
    }

    public void OnDown()
    {
        // Enlarges the icon by 5% in x and y while it is pressed; OnUp restores the scale.
        iconBase.transform.localScale = new Vector3(1.05f, 1.05f, 1.0f);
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

        // The onSelect delegates run after onClickCallback, on every tap.
        EventDelegate.Execute(onSelect);
    }

    public void OnLongTap()
    {
        if (onClickLongCallback != null)
        {
            onClickLongCallback(this);
        }
    }



    #region Public API
    public UILabel label
    {
        get
        {
            return _name;
        }
    }
    #endregion

    #region wrap
    public void SelectMark(int number)
    {
        // The one-argument overload uses the same defaults as the optional parameters of the
        // overload below.
        SelectMark(number, false, 1f);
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

    Transform IconInterface.transform
    {
        get
        {
            return this.transform;
        }
    }

    GameObject IconInterface.gameObject
    {
        get
        {
            return this.gameObject;
        }
    }

    T IconInterface.GetComponent<T>()
    {
        return GetComponent<T>();
    }

    public BoxCollider collider
    {
        get
        {
            // The BoxCollider is fetched on first use and cached after that.
            return _collider ?? (_collider = GetComponent<BoxCollider>());
        }
    }

    public bool enableCollider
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

    public Commons.LongTap iconButton
    {
        get
        {
            // Like collider, the LongTap component is looked up lazily. The button properties
            // below go through it, so they need that component on this GameObject.
            return _iconButton ?? (_iconButton = this.gameObject.GetComponent<Commons.LongTap>());
        }
    }

    public bool disableLongTap
    {
        get { return iconButton.disableLongTap; }
        set { iconButton.disableLongTap = value; }
    }

    public float infoDuration
    {
        get { return iconButton.infoDuration; }
        set { iconButton.infoDuration = value; }
    }

    public float expireTime
    {
        get { return iconButton.expireTime; }
        set { iconButton.expireTime = value; }
    }

    public Vector3 TouchPos
    {
        get { return iconButton.TouchPos; }
    }

    public UICamera.MouseOrTouch Touch
    {
        get { return iconButton.Touch; }
    }

    public AccessoryIconBase GetIconBase()
    {
        return iconBase;
    }

    public AccessoryIconAsset GetIconAsset()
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

    public void Redraw()
    {
        // Only data flagged dirty is rebuilt, and the flag is cleared afterwards, so repeated
        // calls do nothing until the data is marked dirty again.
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
    #endregion
}
