using UnityEngine;

/// <summary>
/// A quest's rewards: the first-clear bonus, the stamp bonus and every drop of the quest as item
/// icons, with how many times the player cleared it.
/// </summary>
public class QuestDetailRewardPopup : MonoBehaviour
{
	[SerializeField] UIGrid grid;
	[SerializeField] GameObject iconPrefab;
	[SerializeField] MultiTypeIcon clearBonusIcon;
	[SerializeField] MultiTypeIcon stampBonusIcon;
	[SerializeField] UILabel clearNum;

	public void Show(QuestData.Loaders loaders, QuestData.DetailData data)
	{
		gameObject.SetActive(true);
		clearBonusIcon.gameObject.SetActive(data.clearBonus != null);
		if (data.clearBonus != null) clearBonusIcon.Init(loaders, data.clearBonus, true);
		stampBonusIcon.gameObject.SetActive(data.stampBonus != null);
		if (data.stampBonus != null) stampBonusIcon.Init(loaders, data.stampBonus, true);
		if (clearNum != null) clearNum.text = data.userClearNum.ToString();
		NGUITools.DestroyChildren(grid.transform);
		foreach (var item in data.drops)
		{
			NGUITools.AddChild(grid.gameObject, iconPrefab).GetComponent<MultiTypeIcon>().Init(loaders, item, true);
		}
		grid.Reposition();
	}
}
