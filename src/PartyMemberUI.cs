/*
 * One slot in the member row. It shows the character stored at its Index in the shared
 * PartyMemberData and turns its toggle on when that slot is the data's EmptyIndex. Init subscribes
 * to the data's change event, so every Add, Remove or Reset redraws the subscribed slots, and
 * tapping the icon removes the slot's member.
 */
using UnityEngine;

public class PartyMemberUI : MonoBehaviour {
	[SerializeField]
	private UIToggle toggle;

	[SerializeField]
	private CharacterIconBase icon;

	[SerializeField]
	private PartyMemberData data;

	private CharacterIconAsset asset;

	public int Index { get; private set; }
	public bool IsSelect
	{
		get
		{
			return toggle.value;
		}
	}

	public void Init(int index, CharacterIconAsset asset)
	{
		Index = index;
		this.asset = asset;
		data.observer += OnChangeMember;
		OnChangeMember();
	}

	public void OnClickIcon(CharacterIconBase icon)
	{
		data.Remove(Index);
	}

	public void OnChangeMember()
	{
		SetMember(data.GetData(Index));
		toggle.Set(data.EmptyIndex == Index);
	}

	public void SetMember(CharacterIconBase.Data data)
	{
		if(data != null)
		{
			CharacterIconBase.Data iconData = new CharacterIconBase.Data(data);
			// A copy is drawn with select set to 0, so the icon shows no selection number while
			// the stored data keeps its own select value.
			iconData.select = 0;
			icon.Init(iconData, asset);
			icon.onClickCallback = OnClickIcon;
		}
		else
		{
			// The click callback is also set for an empty slot, where Remove only sets the slot to
			// null again.
			icon.Init(null, asset);
			icon.onClickCallback = OnClickIcon;
		}
	}
}
