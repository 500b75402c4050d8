using UnityEngine;

/// <summary>A character's skeleton: motions play under the normal or the transformed form's names (trans).</summary>
public class SpineChara : SpineUtility
{
	public bool trans;

	protected override string AnimName(CHRANIM anim)
	{
		return anim.ToText(trans ? 1 : 0);
	}

	/// <summary>True when the skeleton holds the motion for that form.</summary>
	public bool Contains(CHRANIM anim, bool loop, bool isTrans)
	{
		var sk = skeletonAnimation.skeleton;
		return sk != null && sk.data.FindAnimation(anim.ToText(isTrans ? 1 : 0)) != null;
	}
}
