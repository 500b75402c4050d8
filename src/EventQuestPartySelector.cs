/*
 * Builds one battalion card per battalion under a centring scroll view and keeps the name, battle
 * points and toggles in step with the centred card. Awake wires the centring callbacks: OnCenter
 * updates the labels and raises onChange, and OnFinished raises onSelect. Init runs only once, so
 * later calls change nothing. The first finished centring jumps to the requested party's card;
 * after that, next, prev and toggle taps move between cards.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventQuestPartySelector : MonoBehaviour
{
	public List<UIToggle> partyToggles = new List<UIToggle>();
	public UILabel currentName;
	public UILabel currentBpt;
	public GameObject partyPrefab;
	public UICenterOnChild centerOnChild;
	public UIScrollView scrollView;
	public SelectorCallback onChange;
	public SelectorCallback onSelect;

	/// <summary>
	/// Cards in creation order; each card's index is its position here and matches the toggle it
	/// lights.
	/// </summary>
	List<BattalionContainer> questParties = new List<BattalionContainer>();
	BattalionContainer currentParty = null;
	bool initialized = false;
	bool positionset = false;
	/// <summary>
	/// The card to centre on: first the one matching selectedPid, then the current card once
	/// positionset is true.
	/// </summary>
	int positionindex = 0;
	private void Awake()
	{
		centerOnChild.onCenter = OnCenter;
		centerOnChild.onFinished = OnFinished;
	}
	public void Init(CharacterIconAsset asset, List<QuestData.BattalionData> bnDatas, QuestData.Area area, int selectedPid = 1)
	{
		var index = 0;
		if (!initialized)
		{
			//小隊クラスを生成
			foreach (var data in bnDatas)
			{
				CreateBattalionParty(asset, data);
				// A selectedPid of 0 matches nothing, which leaves the first card. int.Parse
				// throws if pgid is not numeric.
				if (selectedPid != 0 && selectedPid == int.Parse(data.pgid))
				{
					positionindex = index;
				}
				index++;
			}

			//セレクター初期化
			for (var i = 0; i < partyToggles.Count; i++)
			{
				// Toggles past the number of cards lose their collider so they cannot be tapped.
				// With 3 cards, toggles 3 and up are disabled.
				if (questParties.Count <= i)
				{
					partyToggles[i].gameObject.GetComponent<BoxCollider>().enabled = false;
				}
			}
			initialized = true;
		}
	}
	/// <summary>
	/// 小隊クラスを生成し、データをセット
	/// </summary>
	private void CreateBattalionParty(CharacterIconAsset asset, QuestData.BattalionData data)
	{
		var obj = Instantiate(partyPrefab);
		obj.transform.parent = centerOnChild.gameObject.transform;
		obj.transform.localScale = Vector3.one;
		var bn = obj.GetComponent<BattalionContainer>();
		bn.Init(asset, data);
		bn.index = questParties.Count;
		questParties.Add(bn);
		obj.SetActive(true);
	}

	public void OnClickChangeButton()
	{
		foreach (var party in questParties)
		{
			party.requestChangeStatus();
		}
	}

	public void OnClickNextButton()
	{
		if (currentParty != null)
		{
			// Steps one card and undoes the step past the end, so the index stays within the list.
			positionindex++;
			if (positionindex < questParties.Count)
				centerOnChild.CenterOn(questParties[positionindex].gameObject.transform);
			else
				positionindex--;
		}
	}
	public void OnClickPrevButton()
	{
		if (currentParty != null)
		{
			positionindex--;
			if (0 <= positionindex)
				centerOnChild.CenterOn(questParties[positionindex].gameObject.transform);
			else
				positionindex++;
		}
	}
	public void OnClickPartyToggle(GameObject obj)
	{
		// The toggle's object name must be its card index written as a number.
		int to = int.Parse(obj.name);
		if (0 <= to && to < questParties.Count)
			centerOnChild.CenterOn(questParties[to].gameObject.transform);
	}
	public void OnCenter(GameObject obj)
	{
		if (obj != null)
		{
			var bn = obj.GetComponent<BattalionContainer>();
			currentParty = bn;
			// After the first centring pass, positionindex follows the centred card so the
			// next/prev buttons step from it.
			if (positionset)
				positionindex = currentParty.index;
			currentName.text = currentParty.GetName();
			currentBpt.text = currentParty.GetBpt().ToString();
			if (onChange != null)
				onChange(currentParty.GetData());
			partyToggles[currentParty.index].value = true;
		}
	}

	public void OnFinished()
	{
		if (onSelect != null && currentParty != null)
			onSelect(currentParty.GetData());
		// The first finished centring moves to the positionindex set by Init; positionset then
		// lets OnCenter track the centred card.
		if (!positionset)
		{
			centerOnChild.CenterOn(questParties[positionindex].gameObject.transform);
			positionset = true;
		}
	}
	public QuestData.BattalionData GetSelected()
	{
		return currentParty != null ? currentParty.GetData() : null;
	}

	public delegate void SelectorCallback(QuestData.BattalionData battalion);
}
