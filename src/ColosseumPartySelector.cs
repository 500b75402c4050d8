/*
 * Builds a scrollable list of party cards and tracks which one is selected. Init creates one card
 * per party, once, and centres on the card whose pid matches selectedPid. UICenterOnChild then
 * reports each settled card to OnCenter, which updates the shown bpt and raises onChange, and to
 * OnFinished, which raises onSelect. The previous and next buttons step positionindex and centre
 * on that card.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// クエストのパーティ選択セレクター.
/// </summary>
public class ColosseumPartySelector : MonoBehaviour
{
    public delegate void SelectorCallback(ColosseumData.Party party);
    public UILabel currentBpt;

    private ColosseumParty currentParty;
    /// <summary>
    /// Makes Init run only once; later calls keep the existing cards.
    /// </summary>
    private bool initialized;
    /// <summary>
    /// Stays false until the first OnFinished. While it is false, OnCenter does not overwrite
    /// positionindex, so the index found by Init survives the first settle.
    /// </summary>
    private bool positionset;
    /// <summary>
    /// Index in questParties of the card that the buttons treat as current.
    /// </summary>
    private int positionindex;
    private List<ColosseumParty> questParties = new List<ColosseumParty>();
    public GameObject partyPrefab;
    public UICenterOnChild centerOnChild;
    public UIScrollView scrollView;

    public SelectorCallback onChange;
    public SelectorCallback onSelect;

    /// <summary>
    /// 初期化.
    /// </summary>
    /// <param name="asset">Icon asset.</param>
    /// <param name="parties">Parties.</param>
    /// <param name="selectedPid">Selected pid.</param>
    public void Init(
        CharacterIconAsset asset,
        List<ColosseumData.Party> parties,
        int selectedPid = 1)
    {
        int i = 0;
        if (!initialized)
        {
            ColosseumParty selectparty = null;
            foreach (ColosseumData.Party party in parties)
            {
                var createparty = CreateParty(asset, party);
                // A selectedPid of 0 never matches, so no card is centred and positionindex keeps
                // its value, 0 on a fresh object.
                if (selectedPid != 0 && selectedPid == party.pid)
                {
                    selectparty = createparty;
                    positionindex = i;
                }
                ++i;
            }

            if (selectparty != null)
            {
                centerOnChild.CenterOn(selectparty.gameObject.transform);
            }

            initialized = true;
        }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // Hooked in Awake so the callbacks are in place before Init triggers any centring.
        centerOnChild.onCenter = OnCenter;
        centerOnChild.onFinished = OnFinished;
    }

    /// <summary>
    /// パーティを作成.
    /// </summary>
    /// <returns>The party.</returns>
    private ColosseumParty CreateParty(CharacterIconAsset asset, ColosseumData.Party data)
    {
        var obj = GameObject.Instantiate(partyPrefab) as GameObject;
        // Parenting under the centring object makes the card one of the children it can centre on.
        obj.transform.parent = centerOnChild.gameObject.transform;
        obj.transform.localScale = Vector3.one;
        ColosseumParty party = obj.GetComponent<ColosseumParty>();
        party.Init(asset, data);
        // index is taken before the add, so it equals the card's position in questParties;
        // OnCenter uses it to sync positionindex.
        party.index = questParties.Count;
        questParties.Add(party);

        obj.SetActive(true);

        return party;
    }

    // 次ページ
    public void OnClickNextButton()
    {
        // Does nothing until a card has been centred. The index is stepped and then undone if it
        // is out of range: with 3 cards at index 2, next gives 3, fails the check and goes back to
        // 2.
        if (currentParty != null)
        {
            ++positionindex;
            if (positionindex < questParties.Count)
            {
                centerOnChild.CenterOn(questParties[positionindex].gameObject.transform);
            }
            else
            {
                --positionindex;
            }
        }
    }

    // 前ページ
    public void OnClickPrevButton()
    {
        if (currentParty != null)
        {
            // At index 0, previous gives -1, which is restored to 0.
            --positionindex;
            if (0 <= positionindex)
            {
                centerOnChild.CenterOn(questParties[positionindex].gameObject.transform);
            }
            else
            {
                ++positionindex;
            }
        }
    }

    // 画面の中央オブジェクト決定時
    public void OnCenter(GameObject obj)
    {
        if (obj != null)
        {
            var party = obj.GetComponent<ColosseumParty>();
            currentParty = party;
            // After the first settle, syncs the paging position to the centred card's slot, so
            // paging continues from a card reached by dragging.
            if (positionset)
            {
                positionindex = currentParty.index;
            }

            if (currentParty.data != null)
            {
                currentBpt.text = currentParty.data.bpt.ToString();

                if (onChange != null)
                {
                    onChange(currentParty.data);
                }
            }
        }
    }

    public void OnFinished()
    {
        if (onSelect != null && currentParty != null)
        {
            onSelect(currentParty.data);
        }

        // On the first settle only, centring is repeated on positionindex; after that, OnCenter
        // keeps positionindex in step with the card shown. This requires at least one card in
        // questParties.
        if (!positionset)
        {
            int pos = positionindex;
            centerOnChild.CenterOn(questParties[pos].gameObject.transform);
            positionset = true;
        }
    }

    public ColosseumData.Party GetSelected()
    {
        ColosseumData.Party ret = null;
        // Unity's bool conversion is false for a destroyed component as well as for null.
        if (currentParty)
        {
            ret = currentParty.data;
        }

        return ret;
    }
}
