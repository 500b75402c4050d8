/*
 * Fills one character slot of a party card with an icon and level, hp, atk, def and agi labels. A
 * null character leaves the slot's icon and labels as they were.
 */
using UnityEngine;

public class ColosseumPartyChar : MonoBehaviour
{
    public CharacterIcon icon;
    public UILabel level;
    public UILabel hp;
    public UILabel atk;
    public UILabel def;
    public UILabel agi;

    public void Init(CharacterIconAsset asset, ColosseumData.Char data)
    {
        if (data == null)
        {
            return;
        }

        icon.Init(data, asset);
        level.text = data.level.ToString();
        hp.text = data.hp.ToString();
        atk.text = data.atk.ToString();
        def.text = data.def.ToString();
        agi.text = data.agi.ToString();
    }

    public void SetIconNameColor(Color color)
    {
        icon.SetNameColor(color);
    }
}
