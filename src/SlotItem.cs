using UnityEngine;

/// <summary>
/// One capsule of a skill slot (battle slot, guild chain, weekly revolver): its sprites and label,
/// and where it is on the wheel (angle turned, end angle, rest position and scale, stopped).
/// </summary>
public class SlotItem : MonoBehaviour
{
	public UISprite capsule;
	public UISprite deco;
	public UISprite fix;
	public UISprite noability;
	public UISprite type;
	public UISprite rare;
	public new UILabel name;
	public UITweener tween;

	[System.NonSerialized] public float angle;
	[System.NonSerialized] public float end;
	[System.NonSerialized] public float pos;
	[System.NonSerialized] public float scale = 1f;
	[System.NonSerialized] public bool stop;

	/// <summary>The capsule's tint.</summary>
	public Color color
	{
		get { return capsule.color; }
		set { capsule.color = value; }
	}

	/// <summary>Drawing depth: the capsule at it, its decorations and label just above.</summary>
	public int depth
	{
		get { return capsule.depth; }
		set
		{
			capsule.depth = value;
			deco.depth = noability.depth = type.depth = rare.depth = value + 1;
			fix.depth = name.depth = value + 2;
		}
	}
}
