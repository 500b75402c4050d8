/*
 * Shows the awake sprite for a level and, for a positive break count, a "+N" label.
 */
using UnityEngine;

public class AwakeMark : MonoBehaviour
{
    [SerializeField]
    UISprite awakeMark;
    [SerializeField]
    UILabel breakCount;
    public void Init(int cawake, int cbreak = 0)
    {
        awakeMark.spriteName = CommonAtlasSprite.AwakeSpriteName(cawake, CommonAtlasSprite.SCALE.NORMAL);
        // For zero or less, the label is left as it already was and is never hidden here.
        if(0 < cbreak){
            breakCount.text = "+" + cbreak.ToString();
            breakCount.gameObject.SetActive(true);
        }
    }
}
