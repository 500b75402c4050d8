/*
 * Shows one colosseum party as a card. Init stores the party data and fills each slot from the
 * party's character at the same index, resetting the slot's name colour to white.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// コロシアムカード.
/// </summary>
public class ColosseumParty : MonoBehaviour
{
    [HideInInspector]
    public int index;

    [HideInInspector]
    public ColosseumData.Party data;

    public List<ColosseumPartyChar> chars = new List<ColosseumPartyChar>();

    public void Init(CharacterIconAsset asset, ColosseumData.Party data)
    {
        this.data = data;

        for (int i = 0; i < chars.Count; ++i)
        {
            chars[i].SetIconNameColor(Color.white);
            chars[i].Init(asset, data.GetChar(i));
        }
    }
}
