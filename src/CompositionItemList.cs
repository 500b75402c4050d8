/*
 * Popup list that shows either skills or skill books for a composition, tinted by whether the type
 * is an ability. ShowSkill copies its data and builds rows immediately. ShowBook prepares icon
 * data, queues the icons on the loader and starts loading, but it does not build rows itself; rows
 * appear only once OnLoadAsset is called. OnLoadAsset rebuilds the table from whichever list the
 * last Show call selected. Any press on the popup hides it and destroys the rows.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using MasterData;
using CompositionData;


public class CompositionItemList : MonoBehaviour
{
    [SerializeField] private AssetBundleLoader loader;

    [SerializeField] private UIScrollView scrollView;
    [SerializeField] private UITable table;
    [SerializeField] private GameObject skillPrefab;
    [SerializeField] private GameObject bookPrefab;
    [SerializeField] private UISprite bgSprite;
    [SerializeField] private UILabel titleLabel;

    /// <summary>
    /// Created once on the first ShowBook call and reused for every later book list, so all book
    /// rows share it.
    /// </summary>
    private CharacterIconAsset charAsset = null;

    private enum TYPE
    {
        SKILL = 0,
        BOOK,
    }
    /// <summary>
    /// Set by the last Show call; OnLoadAsset uses it to choose between the book list and the skill
    /// list.
    /// </summary>
    private TYPE contentType = TYPE.SKILL;

    private readonly static Color SkillColor1 = new Color32(10, 255, 85, 255); //0AFF55
    private readonly static Color SkillColor2 = new Color32(14, 144, 0, 255);  //0E9000
    private readonly static Color AbilityColor1 = new Color32(224, 14, 176, 255);   //E00EB0
    private readonly static Color AbilityColor2 = new Color32(151, 0, 110, 255);   //97006E

    private List<Skill2> skillItemData = new List<Skill2>();
    private List<SkillBookInfo> bookItemData = new List<SkillBookInfo>();
    /// <summary>
    /// Applied to every row's line sprite, while bgSprite takes the darker companion colour.
    /// </summary>
    private Color lineColor = Color.white;

    public void ShowSkill(Composition.TYPE type, List<Skill2> skills, string prefix)
    {
        contentType = TYPE.SKILL;

        if (type == Composition.TYPE.ABILITY)
        {
            lineColor = AbilityColor1;
            bgSprite.color = AbilityColor2;
            titleLabel.text = prefix + Localization.Get("CMN_ABILITY");
        }
        else
        {
            lineColor = SkillColor1;
            bgSprite.color = SkillColor2;
            titleLabel.text = prefix + Localization.Get("CMN_SKILL");
        }

        this.skillItemData.Clear();
        this.skillItemData.AddRange(skills);

        OnLoadAsset();
    }

    public void ShowBook(Composition.TYPE type, List<SkillBookInfo> books)
    {
        contentType = TYPE.BOOK;

        if (type == Composition.TYPE.ABILITY)
        {
            lineColor = AbilityColor1;
            bgSprite.color = AbilityColor2;
            titleLabel.text = Localization.Get("CMN_ABILITY_BOOK");
        }
        else
        {
            lineColor = SkillColor1;
            bgSprite.color = SkillColor2;
            titleLabel.text = Localization.Get("CMN_SKILL_BOOK");
        }

        // loader.Clear runs after the asset is created, so each call drops earlier load requests
        // before queuing the new icons.
        if (charAsset == null)
        {
            charAsset = new CharacterIconAsset(loader);
        }
        loader.Clear();

        bookItemData.Clear();
        // Select is lazy, but AddRange enumerates it at once, so every book's iconData is assigned
        // and its icon queued before loader.Load runs. These books are the caller's objects, so
        // their iconData is changed in place.
        bookItemData.AddRange(
            books.Select(
                data =>
                {
                    data.iconData = new CharacterIconBase.Data
                    {
                        mid = data.mid,
                        cid = data.cid,
                        attr = data.master.attr,
                        rare = data.master.rare
                    };

                    charAsset.AddLoadMasterId(data.mid);
                    return data;
                }
            )
        );

        loader.Load(true);
    }

    public void OnLoadAsset()
    {
        this.gameObject.SetActive(true);
        // Old rows are destroyed first so that repeated calls do not stack duplicates.
        NGUITools.DestroyChildren(table.transform);

        switch (contentType)
        {
            case TYPE.BOOK:
                {
                    foreach (SkillBookInfo book in bookItemData)
                    {
                        GameObject go = NGUITools.AddChild(table.gameObject, bookPrefab);
                        CompositionItemBook script = go.GetComponent<CompositionItemBook>();

                        // Asset goes in before data because the book's data setter uses it to
                        // initialise the icon.
                        script.asset = charAsset;
                        script.data = book;
                        script.lineColor = lineColor;
                    }
                }
                break;
            default:
                {
                    foreach (Skill2 skill in skillItemData)
                    {
                        GameObject go = NGUITools.AddChild(table.gameObject, skillPrefab);
                        CompositionItemSkill script = go.GetComponent<CompositionItemSkill>();

                        script.data = skill;
                        script.lineColor = lineColor;
                    }

                }
                break;
        }

        // The table is repositioned before the scroll view is reset, so the reset works from the
        // laid-out row sizes.
        table.Reposition();

        scrollView.ResetPosition();
    }

    public void Hide()
    {
        NGUITools.DestroyChildren(table.transform);
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// NGUI sends OnPress to this object's collider; any press-down closes the popup, and the
    /// release is ignored.
    /// </summary>
    void OnPress(bool isDown)
    {
        if (isDown)
        {
            Hide();
        }
    }
}
