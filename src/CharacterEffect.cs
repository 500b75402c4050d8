using UnityEngine;

/// <summary>
/// A card frame of the gacha effect: it shows the character either as a sprite or as a texture
/// (GachaEffect hides the sprite and shows the texture once the illustration is loaded).
/// </summary>
public class CharacterEffect : MonoBehaviour
{
	public GameObject _characterSpriteObject;
	public GameObject _characterTextureObject;
}
