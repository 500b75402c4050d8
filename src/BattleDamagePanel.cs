/*
 * Builds and plays one entry of a max-damage ranking: rank graphic, character, skill plate and
 * damage number, over a blue or red frame. Init fills the widgets and picks either an icon or a
 * Spine model for the character. StartAnimation, which depends on the choice made in Init, reveals
 * the panels after an optional delay, mirrors the enemy side and plays the UIAnimation. OnFinished
 * passes completion on to the onFinished handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleDamagePanel : MonoBehaviour
{
	public delegate void OnAnimationFinished();

	public OnAnimationFinished onFinished;

	//--------------------------------------------------
    [SerializeField]
    private UIAnimation animation;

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
    private UISprite rankSprite;

    [SerializeField]
    private UILabel nameLabel;

	[SerializeField]
	private UILabel dmgLabel;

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
    public void Init(BattleData.BattleParty chara, BattleData.MaxDamageRanking dmg, CharacterIconAsset asset, AssetBundleLoader loader, int number, int order)
	{
        // Reactivating here lets a panel hidden by Hide be refilled and shown again.
        gameObject.SetActive(true);

        //--------------------------------------------
        use_icon = asset != null;

        // The panels stay hidden until CoStart turns them on.
        foreach (var o in panels)
        {
            o.SetActive(false);
        }

        //--------------------------------------------
        if (dmg.master != null)
        {
            plateSprite.spriteName = "type_" + CommonAtlasSprite.ConvertAttr(dmg.master.attr).ToString();
            rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(dmg.master.rare, true);
            skillLabel.text = dmg.master.name;
        }
        else
        {
            // With no skill master data, a fallback plate sprite is used and the rarity and skill
            // text are cleared.
            plateSprite.spriteName = "no_ability2";
            rareSprite.spriteName = string.Empty;
            skillLabel.text = string.Empty;
        }
        plateSprite.MakePixelPerfect();

        // The sprite name is built from the rank number, so rank 3 selects "ranking_text_3".
        // MakePixelPerfect then resizes the sprite to match.
        rankSprite.spriteName = string.Format("ranking_text_{0}", dmg.rank);
        rankSprite.MakePixelPerfect();

        //--------------------------------------------
        nameLabel.text = chara.name;
		// The damage value is shown exactly as ToString renders it, with no extra formatting.
		dmgLabel.text = dmg.damage.ToString();

        //--------------------------------------------
        if (use_icon)
        {
            icon.gameObject.SetActive(true);
            spineChara.gameObject.SetActive(false);
            spineMask.gameObject.SetActive(false);

            // With an asset, only the icon is shown; loader, number and order are ignored.
            icon.Init(chara, asset);
        }
        else
        {
            icon.gameObject.SetActive(false);
            spineChara.gameObject.SetActive(true);
            spineMask.gameObject.SetActive(true);

            // The same number is passed to Create and written to the mask's stencilNumber, which
            // pairs each model with its own mask. Unlike the action panel, no upper panel sorting
            // order is adjusted here.
            spineChara.SetAsset("char", chara.mid, "motion");
            spineChara.Create(loader, string.Empty, SpineUtility.spineShaderame, number);
            spineChara.sortingOrder = order;

            // Every Spine-path Init creates a fresh mask Material.
            spineMask.material = new Material(Shader.Find(SpineUtility.spriteMaskShaderame));
            if (spineMask.material.HasProperty("stencilNumber"))
            {
                spineMask.material.SetInt("stencilNumber", number);
            }
        }
    }

    public void StartAnimation(bool is_player, float delay)
    {
        StartCoroutine(CoStart(is_player, delay));
    }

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
            // Each model plays at a random speed in the range 0.8 to 1.2.
            spineChara.timeScale = Random.Range(0.8f, 1.2f);
            spineChara.SetAnimation(CHRANIM.ABILITY.ToText(), true, !is_player);
            // Yields one frame after the Spine animation is set.
            yield return 0;
        }

        if (is_player)
		{
			bgSprite.spriteName = "battle_frame_ranking_list_blue";
		}
		else
		{
			foreach (var o in inverts)
			{
				// Flips the current x scale, so repeated enemy starts on the same panel toggle the
				// mirroring.
				o.localScale = new Vector3(- o.localScale.x, o.localScale.y, o.localScale.z);
			}
			bgSprite.spriteName = "battle_frame_ranking_list_red";
		}

        animation.Play();
    }

	/// <summary>
	/// Has no effect unless a handler has been assigned to onFinished.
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
