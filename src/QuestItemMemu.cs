using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The quest run's item menus: heal (items that restore the party's HP) and power-up (items that
/// raise drops, experience or stats for the run). Using one asks the server (quest/play/item/),
/// which answers the new quest state and the items left; an item none of which is held cannot be used.
/// </summary>
public class QuestItemMemu : MonoBehaviour
{
	[SerializeField] GameObject healPanel;
	[SerializeField] GameObject buildPanel;
	[SerializeField] UIGrid healGrid;
	[SerializeField] UIGrid buildGrid;
	[SerializeField] UIGrid buffGrid;
	[SerializeField] GameObject itemPrefab;
	[SerializeField] GameObject buffPrefab;
	[SerializeField] UILabel message;

	QuestData.Play play;

	public void AddAssets(QuestData.Loaders loaders, QuestData.Play play)
	{
		this.play = play;
		foreach (var mid in play.items.Keys) loaders.loader.Add("item/" + mid);
	}

	public void OnLoadAssets(QuestData.Loaders loaders, QuestData.Play play)
	{
		this.play = play;
		healPanel.SetActive(false);
		buildPanel.SetActive(false);
		ShowBuffs();
	}

	static bool IsHeal(MasterData.Item item) { return item != null && item.ef_type == MasterData.ITEM_EFFECT.HEAL; }
	static bool IsBuild(MasterData.Item item) { return item != null && item.ef_type >= MasterData.ITEM_EFFECT.DROP_UP; }

	public void HealShow()
	{
		Show(healPanel, healGrid, IsHeal);
	}

	public void BuildShow()
	{
		Show(buildPanel, buildGrid, IsBuild);
	}

	void Show(GameObject panel, UIGrid grid, System.Func<MasterData.Item, bool> kind)
	{
		panel.SetActive(true);
		message.text = string.Empty;
		NGUITools.DestroyChildren(grid.transform);
		foreach (var kv in play.items)
		{
			var master = MonoSingleton<DataManager>.instance.getItemData(kv.Key);
			if (!kind(master)) continue;
			var row = NGUITools.AddChild(grid.gameObject, itemPrefab);
			row.name = "item" + kv.Key;
			var label = row.GetComponentInChildren<UILabel>();
			if (label != null) label.text = string.Format("{0} x{1}", master.name, kv.Value);
		}
		grid.Reposition();
	}

	public void OnClickClose()
	{
		healPanel.SetActive(false);
		buildPanel.SetActive(false);
	}

	/// <summary>Uses one item of that master id (a row's button sends it); none held shows a message instead.</summary>
	public void OnUseItem(string mid)
	{
		long id = long.Parse(mid);
		int num;
		if (!play.items.TryGetValue(id, out num) || num <= 0)
		{
			message.text = Localization.Get("QST_ITEM_SHORTAGE");
			return;
		}
		var service = new ProtocolService.DefaultService();
		service.url = "quest/play/item/";
		service.request.param.Add("mid", id);
		service.onRecieveResponse += OnReceiveUseItem;
		ProtocolManager.Request(service);
	}

	public void OnReceiveUseItem(ProtocolService.ProtocolServiceBase service)
	{
		var param = service.responseObject.param;
		play.UpdateItems(param);
		object info;
		if (param.TryGetValue("quest_info", out info))
		{
			var questPlay = GetComponentInParent<QuestPlay>();
			if (questPlay != null) questPlay.UpdateQuestInfo(new QuestData.QuestInfo(info as IDictionary<string, object>));
		}
		OnClickClose();
		ShowBuffs();
	}

	public void UpdateQuestInfo(QuestData.QuestInfo info)
	{
		ShowBuffs();
	}

	/// <summary>The power-ups in effect.</summary>
	void ShowBuffs()
	{
		NGUITools.DestroyChildren(buffGrid.transform);
		foreach (var mid in play.buffs)
			NGUITools.AddChild(buffGrid.gameObject, buffPrefab).GetComponent<QuestBuffItem>().SetBuff(mid);
		buffGrid.Reposition();
	}
}
