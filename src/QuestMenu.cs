using UnityEngine;

/// <summary>
/// The quest run's menu: the quest's name and progress (turn, gran gained, drops) and the retire
/// button, which asks the server to end the run.
/// </summary>
public class QuestMenu : MonoBehaviour
{
	[SerializeField] UILabel questName;
	[SerializeField] UILabel turn;
	[SerializeField] UILabel dropNum;

	public void OnLoadAssets(QuestData.Loaders loaders, QuestData.Play play)
	{
		questName.text = play.master == null ? play.questId.ToString() : MasterQuestName(play);
		if (play.questInfo != null) UpdateQuestInfo(play.questInfo);
		gameObject.SetActive(false);
	}

	static string MasterQuestName(QuestData.Play play)
	{
		var area = play.master.GetArea(play.areaId);
		var quest = area == null ? null : area.GetQuest(play.questId);
		return quest == null ? play.questId.ToString() : quest.name;
	}

	public void UpdateQuestInfo(QuestData.QuestInfo info)
	{
		turn.text = info.turn.ToString();
		dropNum.text = info.dropNum.ToString();
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void OnClickClose()
	{
		gameObject.SetActive(false);
	}

	/// <summary>Ends the run: quest/play/retire/, then the quest play scene leaves.</summary>
	public void OnClickRetire()
	{
		var service = new ProtocolService.DefaultService();
		service.url = "quest/play/retire/";
		service.onRecieveResponse += OnReceiveRetire;
		ProtocolManager.Request(service);
	}

	public void OnReceiveRetire(ProtocolService.ProtocolServiceBase service)
	{
		gameObject.SetActive(false);
		var play = GetComponentInParent<QuestPlay>();
		if (play != null) play.OnRetire();
	}
}
