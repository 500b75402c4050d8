/*
 * Builds and plays one ranking entry for a battle action: a character, its skill plate, a score
 * with unit, a title and a type, shown over a blue or red frame. Init must run first. It fills the
 * widgets and decides whether the character is drawn as a static icon or as a Spine model.
 * StartAnimation then reveals the panels after an optional delay and plays the UIAnimation.
 * OnFinished forwards completion to whatever handler was assigned to onFinished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleActionPanel : MonoBehaviour
{
    public delegate void OnAnimationFinished();

    public OnAnimationFinished onFinished;

    //--------------------------------------------------
    [SerializeField]
    private UIAnimation animation;

    [SerializeField]
    private UIPanel upperPanel;

    [SerializeField]
    private UISprite bgSprite;

    [SerializeField]
    private PlainCharacterIcon icon;

    [SerializeField]
    private UISprite plateSprite;

    [SerializeField]
    private UISprite rareSprite;

    [SerializeField]
    private UILabel skillLabel;

    [SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    private UILabel titleLabel;

    [SerializeField]
    private UILabel actLabel;

    [SerializeField]
    private UILabel unitLabel;

    [SerializeField]
    private UILabel typeLabel;

    [SerializeField]
    private SpineUtility spineChara;

    [SerializeField]
    private UI2DSprite spineMask;

    //--------------------------------------------------

    [SerializeField]
    private List<GameObject> panels = new List<GameObject>();

    [SerializeField]
    private List<Transform> inverts = new List<Transform>();

    //--------------------------------------------------

    // objects
    private UIWidget _widget;
    public UIWidget widget { get { return _widget ?? (_widget = GetComponent<UIWidget>()); } }

    //--------------------------------------------------

    // values
    private bool use_icon;

    //--------------------------------------------------

    // methods
    public void Init(BattleData.BattleParty chara, BattleData.ActRanking act, CharacterIconAsset asset, AssetBundleLoader loader, int number, int order)
    {
        // Init activates the object itself, so a panel hidden with Hide can be reused by calling
        // Init again.
        gameObject.SetActive(true);
        
        //--------------------------------------------
        use_icon = asset != null;

        // The panels stay hidden until CoStart turns them back on after the delay.
        foreach (var o in panels)
        {
            o.SetActive(false);
        }

        //--------------------------------------------
        if (act.master != null)
        {
            plateSprite.spriteName = "type_" + CommonAtlasSprite.ConvertAttr(act.master.attr).ToString();
            rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(act.master.rare, true);
            skillLabel.text = act.master.name;
        }
        else
        {
            // Without skill master data the plate falls back to a fixed sprite, and the rarity and
            // skill name are blanked.
            plateSprite.spriteName = "no_ability2";
            rareSprite.spriteName = string.Empty;
            skillLabel.text = string.Empty;
        }
        // Called after the sprite name changes so the plate takes the new sprite's native size.
        plateSprite.MakePixelPerfect();

        //--------------------------------------------
        nameLabel.text = chara.name;
        actLabel.text = act.score;
        unitLabel.text = act.unit;

        titleLabel.text = act.title;
        typeLabel.text = act.type;

        titleLabel.gradientBottom = act.color;
        typeLabel.gradientTop = act.type_color;

        //--------------------------------------------
        if (use_icon)
        {
            icon.gameObject.SetActive(true);
            spineChara.gameObject.SetActive(false);
            spineMask.gameObject.SetActive(false);

            // The icon path is chosen whenever an asset is passed; the loader, number and order
            // are then unused.
            icon.Init(chara, asset);
        }
        else
        {
            icon.gameObject.SetActive(false);
            spineChara.gameObject.SetActive(true);
            spineMask.gameObject.SetActive(true);

            // Spine path: the same number is given to Create and to the mask's stencilNumber, so
            // each panel's mask pairs with its own model.
            spineChara.SetAsset("char", chara.mid, "motion");
            spineChara.Create(loader, string.Empty, SpineUtility.spineShaderame, number);
            spineChara.sortingOrder = order;

            // A new Material is created on every Spine-path Init; stencilNumber is set only when
            // the mask shader exposes it.
            spineMask.material = new Material(Shader.Find(SpineUtility.spriteMaskShaderame));
            if (spineMask.material.HasProperty("stencilNumber"))
            {
                spineMask.material.SetInt("stencilNumber", number);
            }

            // Example: with order 5 the model sorts at 5 and the upper panel at 6, so the upper
            // panel draws over the model.
            upperPanel.sortingOrder = order + 1;
        }
    }

    public void StartAnimation(bool is_player, float delay)
    {
        StartCoroutine(CoStart(is_player, delay));
    }

    /// <summary>
    /// Relies on use_icon from Init, so Init must run before StartAnimation.
    /// </summary>
    IEnumerator CoStart(bool is_player, float delay)
    {
        if (delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }

        foreach (var o in panels)
        {
            o.SetActive(true);
        }

        if (!use_icon)
        {
            // Each Spine model gets a random playback speed between 0.8 and 1.2.
            spineChara.timeScale = Random.Range(0.8f, 1.2f);
            spineChara.SetAnimation(CHRANIM.ABILITY.ToText(), true, !is_player);
            // Waits one frame after setting the animation before the frame sprite is chosen and
            // the UI animation plays.
            yield return 0;
        }

        if (is_player)
        {
            bgSprite.spriteName = "battle_frame_ranking_list_blue1";
        }
        else
        {
            foreach (var o in inverts)
            {
                // Negates the current x scale rather than setting it. Init does not reset it, so a
                // second enemy start on the same panel flips the mirrored transforms back.
                o.localScale = new Vector3(-o.localScale.x, o.localScale.y, o.localScale.z);
            }
            bgSprite.spriteName = "battle_frame_ranking_list_red1";
        }

        animation.Play();
    }

    /// <summary>
    /// Public and parameterless so it can be hooked up as a callback. Does nothing when no handler
    /// is assigned.
    /// </summary>
    public void OnFinished()
    {
        if (onFinished != null)
        {
            onFinished();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
