/*
 * Shows one opponent row in the colosseum list. Init fills the title, name, power, rank, friend
 * heart and leader icon from a ColosseumData.User. Icon taps, long taps and the action button are
 * forwarded to the owner's delegates with this row as the argument, and the enableButton setter
 * shows or hides the action button panel.
 */
using UnityEngine;

public class ColosseumEntryVSUser : MonoBehaviour
{
	public delegate void OnClickCallback(ColosseumEntryVSUser user);
	public OnClickCallback onClick;
	public OnClickCallback onIconClick;
	public OnClickCallback onIconLongClick;

	[SerializeField]
	CharacterIconBase icon;
	[SerializeField]
	Commons.UserTitlePrefab titlePrefab;
	[SerializeField]
	UILabel userName;
	[SerializeField]
	UILabel userBpt;
	[SerializeField]
	UILabel userRank;
	[SerializeField]
	UISprite heart;
	[SerializeField]
	GameObject buttonPanel;
	[SerializeField]
	Commons.LongTap button;

	[SerializeField]
	public UIWidget container;
	ColosseumData.User _data;
	public ColosseumData.User Data { get { return _data; } }

	public void Init(CharacterIconAsset iconAsset, ColosseumData.User data)
	{
		// Data is kept so owners can match a row to the user it shows.
		_data = data;
		titlePrefab.Init(data.title1, data.title2);
		userName.text = data.name;
		userBpt.text = data.bpt.ToString();
		userRank.text = data.rank.ToString();
		// friend 1 shows the light heart, 2 shows the full heart, and any other value shows no
		// heart.
		switch (data.friend)
		{
			case 1:
				heart.spriteName = "user_data_friend_on_light";
				break;
			case 2:
				heart.spriteName = "user_data_friend_on";
				break;
			default:
				heart.spriteName = null;
				break;
		}
		icon.Init(data, iconAsset, null);
		icon.onClickCallback = OnIconTap;
		icon.onLongClickCallback = OnIconLongTap;
	}

	/// <summary>
	/// Builds a User from battle info whose uid, rank and bpt are strings, so each must parse as a
	/// number, then reuses the main Init.
	/// </summary>
	internal void Init(CharacterIconAsset iconAsset, BattleData.UserInfo enemyData)
	{
		CharacterIconAsset asset = iconAsset;
		ColosseumData.User data = new ColosseumData.User();
		data.uid = long.Parse(enemyData.uid);
		data.name = enemyData.name;
		data.rank = int.Parse(enemyData.rank);
		data.title1 = enemyData.title1;
		data.title2 = enemyData.title2;
		data.friend = enemyData.friend;
		data.mid = enemyData.leader_data.mid;
		data.awake = enemyData.leader_data.awake;
		data.rare = enemyData.leader_data.rare;
		data.attr = enemyData.leader_data.attr;
		data.bpt = int.Parse(enemyData.bpt);
		this.Init(asset, data);
	}

	public bool enableButton
	{
		set
		{
			// Acts only on a change of state: showing replays every tween on the panel from its
			// start, and repeated calls with the same value do nothing.
			if (value && !this.buttonPanel.gameObject.activeSelf)
			{
				this.buttonPanel.gameObject.SetActive(true);
				UITweener[] components = this.buttonPanel.GetComponents<UITweener>();

				foreach (UITweener component in components)
				{

					component.ResetToBeginning();
					component.PlayForward();
				}
			}
			else if (!value && this.buttonPanel.gameObject.activeSelf)
			{
				this.buttonPanel.gameObject.SetActive(false);
			}
		}
	}

	public void OnIconTap(CharacterIconBase icon)
	{
		// Each callback is optional; a null delegate makes the tap do nothing.
		if (onIconClick != null)
			onIconClick(this);
	}

	public void OnIconLongTap(CharacterIconBase icon)
	{
		if (onIconLongClick != null)
			onIconLongClick(this);
	}

	public void OnButtonClick()
	{
		if (onClick != null)
			onClick(this);
	}

	public void SelectMark()
	{
		this.icon.SelectMark(0, true, 0f);
	}

	public void ResetSelect()
	{
		this.icon.ResetSelect(false);
	}

	public string GetUserTitle()
	{
		return titlePrefab.GetTitleText();
	}
}
