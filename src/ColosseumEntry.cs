/*
 * Runs the colosseum entry in a chain of steps. OnStartScene picks the entry view and requests its
 * data. OnReceiveEntry queues the view's assets and the background, and OnLoadAsset shows the view
 * once they are loaded. The view's start buttons call OnClickStartSelect or OnClickStartShinou,
 * and both end in RequestBattle. OnReceiveBattle then builds the result's boot param and plays the
 * battle, and OnBattleFinished opens the result. param, current and resultParam carry the state
 * between these callbacks.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The colosseum's entry scene: shows the entry view the mode asks for (opponent selection, or
/// the SHINOU battalion entry), sends the battle request, plays the battle and opens the result.
/// A random entry outside SHINOU fights at once with the main party.
/// </summary>
public class ColosseumEntry : MonoBehaviour
{
	[SerializeField] private AssetBundleLoader loader;
	[SerializeField] private ColosseumEntrySelect entrySelect;
	[SerializeField] private ColosseumEntryShinou entryShinou;
	[SerializeField] private BattleLoader battleLoader;
	[SerializeField] private UITexture bgTexture;

	private ColosseumData.EntryBootParam param;
	private ColosseumEntryBase current;
	private System.Action returnHook;
	private ColosseumResult.BootParam resultParam;

	private void Awake()
	{
		entrySelect.gameObject.SetActive(false);
		entryShinou.gameObject.SetActive(false);
	}

	public void OnStartScene(object bootParam)
	{
		// A missing or wrongly typed boot param falls back to a SELECT entry.
		param = bootParam as ColosseumData.EntryBootParam ?? new ColosseumData.EntryBootParam(ColosseumData.ENTRYTYPE.SELECT, false);
		// SHINOU mode is checked before the entry type, so even a random SHINOU entry shows the
		// battalion view.
		if (Colosseum.bootParam.mode == ColosseumData.MODE.SHINOU) current = entryShinou;
		else if (param.type == ColosseumData.ENTRYTYPE.SELECT) current = entrySelect;
		else current = null;

		// With no view, the entry data is never requested and OnReceiveEntry and OnLoadAsset never
		// run. CreateResult then uses an empty Party and no ticket message.
		if (current == null)
		{
			RequestBattle(new Dictionary<string, object> { { "type", "random" } });
			return;
		}
		current.entryParam = param;
		var request = current.CreateRequest();
		request.onRecieveResponse += OnReceiveEntry;
		request.isLoading = false;
		ProtocolManager.Request(request);
		// The connect loading stays up until OnLoadAsset hides it, once the view's assets have
		// loaded.
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveEntry(ProtocolService.ProtocolServiceBase service)
	{
		// The view's assets and the background are queued on an emptied loader and loaded
		// together. EventDelegate.Set replaces any earlier onLoad handler rather than adding
		// another one.
		loader.Clear();
		current.AddAssets(loader, service.responseObject.param);
		loader.Add(BackgroundName());
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load();
	}

	public void OnLoadAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading();
		bgTexture.mainTexture = loader.LoadObject(BackgroundName(), "bg.png") as Texture2D;
		current.Activate(this);
		current.LoadAssets(loader);
	}

	private string BackgroundName()
	{
		// For example, backgroundID 3 gives "common_bg/common_bg_3", and OnLoadAsset reads
		// "bg.png" from that bundle.
		return "common_bg/common_bg_" + param.backgroundID;
	}

	/// <summary>While set, the back button calls the hook (the entry view's own step back) instead of leaving.</summary>
	public void SetReturnButtonHook(System.Action hook)
	{
		returnHook = hook;
	}

	public void OnClickReturn()
	{
		// Without a hook, the back button returns to the Colosseum scene with its current boot
		// param.
		if (returnHook != null) returnHook();
		else MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Colosseum, Colosseum.bootParam);
	}

	public void OnClickStartSelect(int pid, long uid, int type, int mainpid, int retry)
	{
		RequestBattle(new Dictionary<string, object> { { "type", "select" }, { "pid", pid }, { "uid", uid }, { "utype", type }, { "mainpid", mainpid }, { "retry", retry } });
	}

	public void OnClickStartShinou(int pgid)
	{
		// The leader's uid goes only with a leader challenge (a SELECT entry); a random entry names no opponent.
		RequestBattle(new Dictionary<string, object> { { "type", "shinou" }, { "pgid", pgid }, { "uid", param.type == ColosseumData.ENTRYTYPE.SELECT ? Colosseum.bootParam.uid : 0 } });
	}

	private void RequestBattle(Dictionary<string, object> values)
	{
		var request = new ProtocolService.DefaultService();
		request.url = "colosseum/battle/";
		// Every value is sent as its ToString text. evid and use are added to every battle request
		// whichever button started it.
		foreach (var kv in values) request.request.param.Add(kv.Key, kv.Value.ToString());
		request.request.param.Add("evid", Colosseum.bootParam.eventID.ToString());
		request.request.param.Add("use", param.useTotal.ToString());
		request.onRecieveResponse += OnReceiveBattle;
		request.isLoading = false;
		ProtocolManager.Request(request);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	/// <summary>Reads the battle and its outcome; the result opens once the battle has played.</summary>
	public void OnReceiveBattle(ProtocolService.ProtocolServiceBase service)
	{
		var p = service.responseObject.param;
		object value;
		// The loading is hidden before the check, so a response without a battle leaves the entry
		// view usable.
		MonoSingleton<SceneManager>.instance.HideLoading();
		if (!p.TryGetValue("battle", out value) || !(value is IDictionary<string, object>))
		{
			// No battle (no ticket or energy left, or a refused entry): stay on the entry.
			return;
		}
		var direction = new BattleData.BattleDirection(value as IDictionary<string, object>);
		// The result is built now, from this response and the current view, and held in
		// resultParam until the battle has played.
		resultParam = CreateResult(p, direction);
		EventDelegate.Set(battleLoader.onFinish, OnBattleFinished);
		battleLoader.BattleStart(direction);
	}

	private ColosseumResult.BootParam CreateResult(IDictionary<string, object> p, BattleData.BattleDirection direction)
	{
		var result = new ColosseumResult.BootParam();
		result.type = param.type;
		result.win = Int(p, "win") != 0;
		result.swins = Int(p, "swins");
		result.navi_id = Int(p, "navi_id");
		result.resultType = Int(p, "result_type");
		result.directions = new List<BattleData.BattleDirection> { direction };
		// A random entry outside SHINOU has no view, so the result gets an empty party.
		result.party = current != null ? current.GetPartyData() : new ColosseumData.Party();
		result.classResultInfo = new ColosseumData.ClassResultInfo(null, Map(p, "class_result"));
		result.userResultInfo = new ColosseumData.UserResultInfo(Map(p, "user_result"));
		object list;
		if (p.TryGetValue("card_info", out list) && list is object[])
		{
			foreach (var c in (object[])list) result.charResultList.Add(new ColosseumData.CharResultInfo(c as IDictionary<string, object>));
		}
		result.naviActions = new List<ColosseumData.NaviAction>();
		if (p.TryGetValue("naviact", out list) && list is object[])
		{
			foreach (var a in (object[])list) result.naviActions.Add(new ColosseumData.NaviAction(a as IDictionary<string, object>));
		}
		result.ticket = Int(p, "ticket_num");
		result.energy = Int(p, "energy");
		result.energy_flg = Int(p, "energy_flg") != 0;
		result.multi_flg = Int(p, "multi_flg") != 0;
		// The result's use count is one less but never below 1. For example, 3 gives 2 and 1 stays
		// 1.
		result.useTotal = System.Math.Max(1, param.useTotal - 1);
		result.ticketMessage = current != null ? current.GetTicketMessage() : null;
		result.cardGetExp = Int(p, "card_get_exp");
		result.backgroundId = param.backgroundID;
		// The SHINOU event's points got, total, place, group, the points' detail and the group-up action.
		result.evpoint = Int(p, "evpoint");
		result.evtotalpoint = Int(p, "evtotalpoint");
		result.evrank = Int(p, "evrank");
		object text;
		if (p.TryGetValue("evgname", out text) && text != null) result.evgname = text.ToString();
		if (p.TryGetValue("evpoint_detail", out text) && text != null) result.evpointDetail = text.ToString();
		// The group action is made only when group_action is present and is a dictionary.
		if (Map(p, "group_action") != null) result.groupAction = new ColosseumResult.Action(Map(p, "group_action"));
		return result;
	}

	public void OnBattleFinished()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ColosseumResult, resultParam);
	}

	private static int Int(IDictionary<string, object> p, string key)
	{
		object v;
		// A missing or null key reads as 0. Any other value is parsed from its text, so "12" and a
		// boxed 12 both give 12.
		return p.TryGetValue(key, out v) && v != null ? int.Parse(v.ToString()) : 0;
	}

	private static IDictionary<string, object> Map(IDictionary<string, object> p, string key)
	{
		object v;
		// Gives null when the key is missing or its value is not a dictionary.
		return p.TryGetValue(key, out v) ? v as IDictionary<string, object> : null;
	}
}
