/*
 * Provides the base for one screen of the composition flow. Each instance stores its CONTENT kind
 * and sends its shared state, data and icon assets through to the parent Composition set in Init.
 * Init must therefore run before any of those properties are read. Sound effects pass through
 * three steps: AddSE registers them by id, LoadSE fills them from the loader, and PlaySE plays
 * them. OnFinish stops sound, clears the list and then calls the callback given to Show.
 */
using System.Collections.Generic;
using System.Linq;
using CompositionData;
using UnityEngine;
#pragma warning disable 0649
public class CompositionContents : PopupParentInterface
{
    /// <summary>
    /// Selects the screen kind. Show uses it to choose background visibility and alpha, and the
    /// implicit conversion below lets an instance stand in wherever a CONTENT is expected.
    /// </summary>
    public enum CONTENT
    {
        BASE = 0,
        MATERIAL,
        CONFIRM,
        SKILLCONFIRM,
        ACCSCONFIRM,
        AWAKECONFIRM,
        CHARACTION,
        ACCSACTION,
        AWAKECHARACTION,
        AWAKEACCSACTION,
        CHARRESULT,
        ACCSRESULT,
    }

    [SerializeField]
    CONTENT content;

    public delegate void OnFinishCallback(object obj);
    public OnFinishCallback onFinish;
    Composition parent;

    [SerializeField]
    protected GameObject normalPanel;
    [SerializeField]
    protected GameObject awakePanel;

    /// <summary>
    /// Maps sound effect ids to clips. A null value means the id is registered but not yet loaded,
    /// and PlaySE treats such an entry as unplayable.
    /// </summary>
    public Dictionary<int, AudioClip> seList = new Dictionary<int, AudioClip>();

    public CompositionData.Composition compData { get { return parent.compData; } }
    public CompositionExecute exeData { get { return parent.exeData; } }
    public CompositionData.CompositionConfirm confirmData { get { return parent.confirmData; } }
    public CompositionData.CompositionAccsConfirm accsConfirmData { get { return parent.accsConfirmData; } }
    public CompositionAccsExecute accExeData { get { return parent.accExeData; } }

    public CharacterIconAsset charaAsset { get { return parent.loaders.iconAsset; } }
    public AccessoryIconAsset accsAsset { get { return parent.loaders.accsAsset; } }
    public ItemIconAsset itemAsset { get { return parent.loaders.itemAsset; } }

    public Composition.MODE cmpMode
    {
        get { return parent.cmpMode; }
        set { parent.cmpMode = value; }
    }
    public Composition.AWAKE awakeMode
    {
        get { return parent.awakeMode; }
        set { parent.awakeMode = value; }
    }
    public Composition.MATTYPE matType
    {
        get { return parent.matType; }
        set { parent.matType = value; }
    }
    public Composition.COMPTYPE cmpType
    {
        get { return parent.cmpType; }
        set { parent.cmpType = value; }
    }
    public bool skillSetContinue
    {
        get { return parent.skillSetContinue; }
        set { parent.skillSetContinue = value; }
    }
    public bool resetFilter
    {
        get { return parent.resetFilter; }
        set { parent.resetFilter = value; }
    }

    public bool background
    {
        get { return parent.bgTexture.gameObject.activeSelf; }
        set
        {
            // SetActive is called only when the requested state differs from the current one.
            if (parent.bgTexture.gameObject.activeSelf != value)
                parent.bgTexture.gameObject.SetActive(value);
        }
    }
    public float backgroundAlpha
    {
        get { return parent.bgTexture.alpha; }
        set { parent.bgTexture.alpha = value; }
    }

    public static implicit operator CONTENT(CompositionContents c) { return c.content; }

    public virtual void Init(Composition comp)
    {
        parent = comp;

        // Drops sound entries left from earlier use, so only ids added after Init are loaded.
        seList.Clear();
    }
    public void AddSE(AssetBundleLoader loader, List<int> ids)
    {
        foreach (var i in ids)
        {
            // Null marks the id as pending. The same "se/<id>" path is queued on the loader and
            // later read back by LoadSE.
            seList[i] = null;
            loader.Add("se/" + i.ToString());
        }
    }
    public void LoadSE(AssetBundleLoader loader)
    {
        // Keys are copied to an array first because the loop writes into the same dictionary it
        // would otherwise be enumerating.
        foreach (var i in seList.Keys.ToArray())
        {
            // The cast uses "as", so an object that is missing or is not an AudioClip leaves the
            // entry null.
            seList[i] = loader.LoadObject("se/" + i.ToString(), i.ToString()) as AudioClip;
        }
    }

    public virtual void AddAsset(AssetBundleLoader loader)
    {
    }

    public virtual void Show(AssetBundleLoader loader, OnFinishCallback callback)
    {
        onFinish = callback;
        gameObject.SetActive(true);

        // For example, SKILLCONFIRM keeps the background on at 0.1 alpha, the four action screens
        // hide it, and every other kind shows it fully opaque.
        switch (content)
        {
            case CONTENT.CONFIRM:
            case CONTENT.ACCSCONFIRM:
            case CONTENT.AWAKECONFIRM:
                background = true;
                backgroundAlpha = 1f;
                break;
            case CONTENT.SKILLCONFIRM:
                background = true;
                backgroundAlpha = 0.1f;
                break;
            case CONTENT.CHARACTION:
            case CONTENT.ACCSACTION:
            case CONTENT.AWAKECHARACTION:
            case CONTENT.AWAKEACCSACTION:
                background = false;
                backgroundAlpha = 1f;
                break;
            default:
                background = true;
                backgroundAlpha = 1f;
                break;
        }

        // The panels are swapped only when both are assigned. With awakeMode ON the awake panel is
        // shown; any other mode shows the normal panel.
        if (normalPanel != null && awakePanel != null)
        {
            if (awakeMode == Composition.AWAKE.ON)
            {
                normalPanel.gameObject.SetActive(false);
                awakePanel.gameObject.SetActive(true);
            }
            else
            {
                normalPanel.gameObject.SetActive(true);
                awakePanel.gameObject.SetActive(false);
            }
        }
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnFinish(object obj = null)
    {
        // Sound is stopped and clips are released before the callback runs, so a later Show starts
        // with an empty list.
        SoundManager.instance.StopSE();
        seList.Clear();
        if (onFinish != null)
            onFinish(obj);
    }
    public bool PlaySE(int id)
    {
        AudioClip clip = null;
        // Returns true only when the id was registered and loaded to a non-null clip.
        if (seList.TryGetValue(id, out clip) && clip != null)
        {
            SoundManager.instance.PlaySE(clip);
            return true;
        }
        return false;
    }
    public void OnPressReturn()
    {
        // The return button is handled entirely by the parent Composition.
        parent.OnClickReturn();
    }
}
