using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs one event of a quest run: asks the server what happens (quest/play/event/: a battle, an
/// item found, or the lines before the boss), plays it (a battle through the BattleLoader, an item
/// in a short popup) and reports back: onBattleReady before a battle (the scene fades, then calls
/// BattleStart), onEndBattle after it, onEndEvent at the end (boss true for the lines before the
/// boss), onRetire when a lost battle ends the run. AdvanceRequest asks for the next event early.
/// </summary>
public class QuestPlayEvent : MonoBehaviour
{
	public delegate void OnEvent(QuestData.PlayEvent ev);
	public delegate void OnEndEvent(bool boss, QuestData.PlayEvent ev);
	public delegate void OnCallback();

	public BattleLoader battleLoader;
	[SerializeField] GameObject itemPopup;
	[SerializeField] UILabel itemName;

	public OnEvent onBattleReady;
	public OnEndEvent onEndEvent;
	public OnCallback onRetire;
	public OnCallback onEndBattle;

	public float itemShowTime = 1f;

	/// <summary>The bundle of the treasure box that item events show.</summary>
	public string TreasureBoxAsset { get { return "quest/treasure_box"; } }

	QuestData.PlayEvent current;
	BattleData.BattleDirection battle;
	bool retire;
	readonly Dictionary<int, IDictionary<string, object>> prefetched = new Dictionary<int, IDictionary<string, object>>();

	public void AddAssets(AssetBundleLoader loader)
	{
		loader.Add(TreasureBoxAsset);
	}

	public void LoadAssets(AssetBundleLoader loader)
	{
		itemPopup.SetActive(false);
		battleLoader.onFinish.Clear();
		EventDelegate.Add(battleLoader.onFinish, OnBattleFinish);
	}

	public void StartEvent(bool restart, QuestData.PlayEvent ev, float x, float y)
	{
		current = ev;
		IDictionary<string, object> answer;
		if (prefetched.TryGetValue(ev.id, out answer))
		{
			prefetched.Remove(ev.id);
			Play(answer);
			return;
		}
		Request(ev, OnReceiveEvent);
	}

	public void RestartEvent(bool restart, QuestData.PlayEvent ev, QuestData.Play play)
	{
		StartEvent(true, ev, 0f, 0f);
	}

	/// <summary>Asks for the event's outcome now, so it is at hand when the event is reached.</summary>
	public void AdvanceRequest(QuestData.PlayEvent ev)
	{
		if (prefetched.ContainsKey(ev.id)) return;
		Request(ev, service => prefetched[ev.id] = service.responseObject.param);
	}

	void Request(QuestData.PlayEvent ev, ProtocolService.ProtocolServiceBase.OnRecieveResponse onReceive)
	{
		var service = new ProtocolService.DefaultService();
		service.url = MonoSingleton<ProtocolManager>.instance.isTutorial ? "tutorial/quest/play/event/" : "quest/play/event/";
		service.request.param.Add("evno", ev.id + 1);
		service.request.param.Add("cids", ev.cids ?? new List<string>());
		service.onRecieveResponse += onReceive;
		service.isLoading = false;
		ProtocolManager.Request(service);
	}

	public void OnReceiveEvent(ProtocolService.ProtocolServiceBase service)
	{
		Play(service.responseObject.param);
	}

	void Play(IDictionary<string, object> answer)
	{
		object v;
		if (answer.TryGetValue("quest_info", out v)) current.info = new QuestData.QuestInfo(v as IDictionary<string, object>);
		if (answer.TryGetValue("next_pid", out v)) current.nextPid = int.Parse(v.ToString());
		retire = answer.TryGetValue("retire", out v) && v.ToString() == "1";
		switch (current.type)
		{
			case QuestData.EVENTTYPE.BATTLE:
				battle = new BattleData.BattleDirection(answer.TryGetValue("battle", out v) ? v as IDictionary<string, object> : null);
				if (onBattleReady != null) onBattleReady(current);
				break;
			case QuestData.EVENTTYPE.ITEM:
				itemName.text = answer.TryGetValue("drop", out v) ? ItemName(v as IDictionary<string, object>) : string.Empty;
				itemPopup.SetActive(true);
				Invoke("EndItem", itemShowTime);
				break;
			default:
				End(true);
				break;
		}
	}

	static string ItemName(IDictionary<string, object> drop)
	{
		object v;
		return drop != null && drop.TryGetValue("name", out v) ? v.ToString() : string.Empty;
	}

	void EndItem()
	{
		itemPopup.SetActive(false);
		End(false);
	}

	void End(bool boss)
	{
		if (onEndEvent != null) onEndEvent(boss, current);
	}

	/// <summary>The scene has faded out: the battle begins.</summary>
	public void BattleStart()
	{
		battleLoader.BattleStart(battle);
	}

	/// <summary>The BattleLoader's onFinish: back on the road, or out of the run when the lost battle ended it.</summary>
	public void OnBattleFinish()
	{
		if (onEndBattle != null) onEndBattle();
		if (retire)
		{
			if (onRetire != null) onRetire();
			return;
		}
		End(false);
	}
}
