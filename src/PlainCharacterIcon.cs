/// <summary>
/// A character's picture alone (drag images, battle panels, effects): the icon part of
/// CharacterIconBase, shown with Init(data, asset), with no list of its own around it.
/// </summary>
public class PlainCharacterIcon : CharacterIconBase
{
}
