/// <summary>
/// A character's picture alone (drag images, battle panels, effects): the icon part of
/// CharacterIconBase, shown with Init(data, asset), with no list of its own around it.
/// </summary>
public class PlainCharacterIcon : CharacterIconBase
{
	/// <summary>Whether taps reach the picture (its collider on), as the fusion animations set it.</summary>
	public bool enableCollider { get { return enbableCollider; } set { enbableCollider = value; } }
}
