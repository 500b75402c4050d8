using UnityEngine;

/// <summary>
/// Shows one Spine skeleton taken from an asset bundle and plays its animations on a
/// SkeletonAnimation of the same object: SetAnimation replaces what plays, AddAnimation queues
/// after it. Flip, colour, mix and sorting set before Create are applied when it builds.
/// </summary>
public class SpineUtility : MonoBehaviour
{
	public const string spineShaderame = "Spine/Skeleton";
	public const string spriteMaskShaderame = "Spine/SpriteMask";

	/// <summary>Where a skeleton is (bundle name, object name in it) and, once loaded, its data.</summary>
	public class SpineAsset : SkeletonDataAsset
	{
		public string assetName;
		public string objectName;
		public Object data;

		public SpineAsset()
		{
		}

		/// <summary>A numbered skeleton of a category, e.g. ("char", 1001, "motion") is "char/1001"; a category ending in
		/// '/' or '_' takes the id as it is: ("effect/", "1") is "effect/1", ("common/cursor_", "1") "common/cursor_1".</summary>
		public SpineAsset(string category, long id, string objectName) : this(category, id.ToString(), objectName)
		{
		}

		public SpineAsset(string category, string id, string objectName)
		{
			assetName = category.EndsWith("/") || category.EndsWith("_") ? category + id : category + "/" + id;
			this.objectName = objectName;
			name = assetName;
		}

		/// <summary>Loose files a skeleton is built from instead of a bundle (the debug screens' web files): atlas, json, page textures, scale.</summary>
		public TextAssetEx atlas, json;
		public System.Collections.Generic.List<Texture2D> textures = new System.Collections.Generic.List<Texture2D>();
		public float baseScale = 1f;

		/// <summary>True once loaded from a bundle that holds it; set false to drop what was loaded.</summary>
		public bool enable { get { return data != null; } set { if (!value) data = null; } }
	}

	/// <summary>A skeleton named by its bundle and object directly.</summary>
	public class SpineAssetDirect : SpineAsset
	{
		public SpineAssetDirect(string assetName, string objectName = "motion")
		{
			this.assetName = assetName;
			this.objectName = objectName;
			name = assetName;
		}
	}

	/// <summary>Takes the skeleton's object out of its loaded bundle (data stays null when the bundle holds none).</summary>
	public static SpineAsset Load(SpineAsset asset, AssetBundleLoader loader)
	{
		asset.data = loader == null ? null : loader.LoadObject(asset.assetName, asset.objectName);
		asset.skeletonJSON = asset.data as TextAsset;
		return asset;
	}

	public SpineAsset asset;
	private SkeletonAnimation anim;
	private bool flip;
	private float mix;
	private Color tint = Color.white;
	private int order;
	private float speed = 1f;

	public SkeletonAnimation skeletonAnimation { get { return anim ?? (anim = gameObject.GetComponent<SkeletonAnimation>() ?? gameObject.AddComponent<SkeletonAnimation>()); } }
	public Spine.AnimationState state { get { return skeletonAnimation.state; } }
	public bool created { get { return skeletonAnimation.valid; } }
	public bool isValid { get { return skeletonAnimation.valid; } set { skeletonAnimation.valid = value; } }

	public new Renderer renderer { get { return gameObject.GetComponent<MeshRenderer>() ?? gameObject.AddComponent<MeshRenderer>(); } }

	public int sortingOrder
	{
		get { return order; }
		set { order = value; renderer.sortingOrder = value; }
	}

	public string sortingLayerName
	{
		get { return renderer.sortingLayerName; }
		set { renderer.sortingLayerName = value; }
	}

	public bool FlipX
	{
		get { return flip; }
		set { flip = value; if (skeletonAnimation.skeleton != null) skeletonAnimation.skeleton.flipX = value; }
	}

	public float defaultMix
	{
		get { return mix; }
		set { mix = value; if (state != null) state.defaultMix = value; }
	}

	public Color color
	{
		get { return tint; }
		set { tint = value; if (skeletonAnimation.skeleton != null) skeletonAnimation.skeleton.SetColor(value); }
	}

	public float timeScale
	{
		get { return speed; }
		set { speed = value; skeletonAnimation.timeScale = value; }
	}

	public void SetAsset(SpineAsset asset)
	{
		this.asset = asset;
	}

	public void SetAsset(string category, long id, string objectName)
	{
		asset = new SpineAsset(category, id, objectName);
	}

	public void SetAsset(string category, string id, string objectName)
	{
		asset = new SpineAsset(category, id, objectName);
	}

	public void LoadAsset(AssetBundleLoader loader)
	{
		if (asset != null) Load(asset, loader);
	}

	public void Create(string skin)
	{
		Create(asset, skin, null, -1);
	}

	public void Create(string skin, string shader)
	{
		Create(asset, skin, shader, -1);
	}

	public void Create(AssetBundleLoader loader, string skin, string shader, int order)
	{
		LoadAsset(loader);
		Create(asset, skin, shader, order);
	}

	/// <summary>Takes the asset out of the loader's bundles and builds it; true when a skeleton was built.</summary>
	public bool Create(SpineAsset asset, AssetBundleLoader loader)
	{
		Load(asset, loader);
		Create(asset);
		return created;
	}

	/// <summary>As Create(asset, loader), with the default mix time between animations set first.</summary>
	public bool Create(SpineAsset asset, AssetBundleLoader loader, float mix)
	{
		this.mix = mix;
		return Create(asset, loader);
	}

	/// <summary>Builds the skeleton from the asset; an order of 0 or more sets the sorting order.</summary>
	public void Create(SkeletonDataAsset asset, string skin = "", string shader = null, int order = -1)
	{
		if (asset is SpineAsset) this.asset = (SpineAsset)asset;
		var sa = skeletonAnimation;
		sa.skeletonDataAsset = asset;
		sa.initialSkinName = skin;
		sa.Reset();
		sa.timeScale = speed;
		if (sa.skeleton != null)
		{
			sa.skeleton.flipX = flip;
			sa.skeleton.SetColor(tint);
			sa.state.defaultMix = mix;
		}
		if (order >= 0) sortingOrder = order;
	}

	public Spine.TrackEntry SetAnimation(string name, bool loop = false)
	{
		return SetAnimation(0, name, loop);
	}

	public Spine.TrackEntry SetAnimation(int trackIndex, string name, bool loop)
	{
		return state == null ? null : state.SetAnimation(trackIndex, name, loop);
	}

	/// <summary>Plays with the skeleton flipped as asked.</summary>
	public Spine.TrackEntry SetAnimation(string name, bool loop, bool flipX)
	{
		FlipX = flipX;
		return SetAnimation(0, name, loop);
	}

	public Spine.TrackEntry SetAnimation(CHRANIM anim, bool loop)
	{
		return SetAnimation(0, AnimName(anim), loop);
	}

	public Spine.TrackEntry SetAnimation(int trackIndex, CHRANIM anim, bool loop)
	{
		return SetAnimation(trackIndex, AnimName(anim), loop);
	}

	public Spine.TrackEntry AddAnimation(CHRANIM anim, bool loop, float delay = 0f)
	{
		return AddAnimation(0, AnimName(anim), loop, delay);
	}

	/// <summary>The skeleton's animation name for a character motion.</summary>
	protected virtual string AnimName(CHRANIM anim)
	{
		return anim.ToText();
	}

	public Spine.TrackEntry AddAnimation(string name, bool loop, float delay = 0f)
	{
		return AddAnimation(0, name, loop, delay);
	}

	public Spine.TrackEntry AddAnimation(int trackIndex, string name, bool loop, float delay)
	{
		return state == null ? null : state.AddAnimation(trackIndex, name, loop, delay);
	}

	/// <summary>Stops and drops the skeleton (Create builds it again).</summary>
	public void Reset()
	{
		var sa = skeletonAnimation;
		sa.skeletonDataAsset = null;
		sa.Reset();
	}
}
