// Stand-in for Spine's Unity runtime (spine-unity): SkeletonDataAsset, SkeletonRenderer, SkeletonAnimation, SpriteAttachmentLoader.
using Spine;
using UnityEngine;

/// <summary>A skeleton's data as an asset: read from skeletonJSON (the bundle's skeleton object) once it is set; without it, a skeleton with no animations.</summary>
public class SkeletonDataAsset : ScriptableObject
{
	public TextAsset skeletonJSON;
	SkeletonData skeletonData;
	TextAsset readFrom;

	public SkeletonData GetSkeletonData(bool quiet)
	{
		if (skeletonData == null || readFrom != skeletonJSON)
		{
			readFrom = skeletonJSON;
			skeletonData = skeletonJSON == null ? new SkeletonData { name = name } : SkeletonJson.ReadSkeletonData(name, skeletonJSON.text);
		}
		return skeletonData;
	}
}

/// <summary>Shows a skeleton; Reset (re)builds it from skeletonDataAsset.</summary>
public class SkeletonRenderer : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset;
	public string initialSkinName;
	public float zSpacing;
	public bool valid;
	public Skeleton skeleton;

	public virtual void Reset()
	{
		skeleton = null;
		valid = false;
		if (skeletonDataAsset == null) return;
		skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
		valid = true;
	}
}

/// <summary>A skeleton with an AnimationState that Update moves on by the frame's time.</summary>
public class SkeletonAnimation : SkeletonRenderer
{
	public Spine.AnimationState state;
	public float timeScale = 1f;
	public bool loop;

	public string AnimationName
	{
		get { var e = state == null ? null : state.GetCurrent(0); return e == null ? null : e.animation.name; }
		set { if (state != null && !string.IsNullOrEmpty(value)) state.SetAnimation(0, value, loop); }
	}

	public override void Reset()
	{
		base.Reset();
		state = valid ? new Spine.AnimationState(skeleton.data) : null;
	}

	public virtual void Update()
	{
		if (valid && state != null) state.Update(Time.deltaTime * timeScale);
	}
}

/// <summary>Makes region attachments showing one sprite (used to put an illustration into a slot).</summary>
public class SpriteAttachmentLoader
{
	Sprite sprite;
	Shader shader;

	public SpriteAttachmentLoader(Sprite sprite, Shader shader)
	{
		this.sprite = sprite;
		this.shader = shader;
	}

	public RegionAttachment NewRegionAttachment(Skin skin, string name, string path)
	{
		return new RegionAttachment(name) { Path = path, RendererObject = sprite };
	}
}

namespace Spine
{
	public class Skin
	{
		public string name;
	}
}

namespace Spine.Unity
{
	/// <summary>Spine-unity's namespace, named by `using Spine.Unity;` lines: its classes stand global here, as in older spine-unity.</summary>
	public static class SpineUnityNamespace
	{
	}
}
