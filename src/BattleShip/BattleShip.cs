using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Commons;

namespace BattleShip
{
	/// <summary>The two ships: the normal one and the rookies' one.</summary>
	public enum BattleShipType
	{
		NORMAL,
		ROOKIE,
	}

	/// <summary>A stage of the ship one may enter.</summary>
	internal class AreaData
	{
		public int aid;
		public string name = string.Empty;

		public AreaData(IDictionary<string, object> data)
		{
			object v;
			if (data.TryGetValue("aid", out v)) aid = int.Parse(v.ToString());
			if (data.TryGetValue("name", out v)) name = v.ToString();
		}
	}

	/// <summary>The player's standing on the ship: battles left, rank, score, and the parties to fight with.</summary>
	internal class UserData
	{
		public int remain;
		public int rank;
		public string score = "0";
		public string unit = string.Empty;
		public PartySelector.Data partyData;
		public int lastPartyIndex;

		public UserData(CharacterIconAsset iconAsset, IDictionary<string, object> data)
		{
			object v;
			if (data == null) data = new Dictionary<string, object>();
			if (data.TryGetValue("remain", out v)) remain = int.Parse(v.ToString());
			if (data.TryGetValue("rank", out v)) rank = int.Parse(v.ToString());
			if (data.TryGetValue("score", out v)) score = v.ToString();
			if (data.TryGetValue("unit", out v)) unit = v.ToString();
			if (data.TryGetValue("last_party_index", out v)) lastPartyIndex = int.Parse(v.ToString());
			var parties = new List<ColosseumData.Party>();
			if (data.TryGetValue("parties", out v))
				foreach (var p in (object[])v) parties.Add(new ColosseumData.Party(iconAsset, p as IDictionary<string, object>));
			partyData = ColosseumData.PartySelectorData.Create(parties);
		}
	}

	/// <summary>The ship's top (battleship/): its state and time limit, the stages, the top rankers and the player's standing.</summary>
	internal class TopData
	{
		public BattleShipState state = BattleShipState.NO_DATA;
		public DateTime timeLimit = DateTime.UtcNow;
		public string lockedReason = string.Empty;
		public List<AreaData> areaList = new List<AreaData>();
		public List<BattleShipRankingPrefab.Data> rankingList = new List<BattleShipRankingPrefab.Data>();
		public UserData userData;
		public bool entered;

		public TopData(CharacterIconAsset iconAsset, IDictionary<string, object> data)
		{
			object v;
			if (data.TryGetValue("state", out v)) state = (BattleShipState)int.Parse(v.ToString());
			if (data.TryGetValue("time_limit", out v)) timeLimit = DateTimeOffset.FromUnixTimeSeconds(long.Parse(v.ToString())).UtcDateTime;
			if (data.TryGetValue("locked_reason", out v)) lockedReason = v.ToString();
			if (data.TryGetValue("areas", out v)) areaList = ((object[])v).Select(a => new AreaData(a as IDictionary<string, object>)).ToList();
			if (data.TryGetValue("rankers", out v)) rankingList = ((object[])v).Select(r => new BattleShipRankingPrefab.Data(iconAsset, r as IDictionary<string, object>)).ToList();
			if (data.TryGetValue("entered", out v)) entered = v.ToString() == "1";
			userData = new UserData(iconAsset, data.TryGetValue("user", out v) ? v as IDictionary<string, object> : null);
		}
	}

	/// <summary>
	/// The battle ship scene (BattleShip.BattleType as boot parameter): the entry (pick a stage and
	/// enter), then the main view (rank, score, battles left), the party to fight with, the battles'
	/// history (replayed), the ranking and the rewards. Battles are played by the BattleLoader.
	/// </summary>
	public class BattleShip : MonoBehaviour
	{
		/// <summary>MyPage's name for the ship kinds (the same numbers as the namespace's BattleShipType).</summary>
		public enum BattleShipType
		{
			NORMAL,
			ROOKIE,
		}

		[SerializeField] AssetBundleLoader loader;
		[SerializeField] BattleLoader battleLoader;
		[SerializeField] BattleShipEntryView entryView;
		[SerializeField] BattleShipMainView mainView;
		[SerializeField] BattleShipPartyView partyView;
		[SerializeField] BattleShipHistoryView historyView;
		[SerializeField] BattleShipRankingView rankingView;
		[SerializeField] BattleShipRewardView rewardView;
		[SerializeField] GameObject navi;

		global::BattleShip.BattleShipType type;
		TopData top;

		/// <summary>The ship's name as the texts show it.</summary>
		public static string GetShipName(global::BattleShip.BattleShipType type)
		{
			return Localization.Get(type == global::BattleShip.BattleShipType.ROOKIE ? "BTLSHP_ROOKIE_SHIP" : "BTLSHP_BATTLE_SHIP");
		}

		void OnStartScene(object param)
		{
			type = param == null ? global::BattleShip.BattleShipType.NORMAL : (global::BattleShip.BattleShipType)Convert.ToInt32(param);
			battleLoader.onFinish.Clear();
			// After a battle the ship's top opens anew: the main view builds its ranker rows once.
			EventDelegate.Add(battleLoader.onFinish, () => MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleShip, type));
			RequestTop();
		}

		void Request(string url, Action<IDictionary<string, object>> onReceive, params object[] keyValues)
		{
			var service = new ProtocolService.DefaultService();
			service.url = url;
			service.request.param.Add("type", (int)type);
			for (int i = 0; i + 1 < keyValues.Length; i += 2) service.request.param.Add((string)keyValues[i], keyValues[i + 1]);
			service.onRecieveResponse += s => onReceive(s.responseObject.param);
			ProtocolManager.Request(service);
		}

		/// <summary>Asks for the ship's state (at the start and after the entry).</summary>
		public void RequestTop()
		{
			Request("battleship/", OnReceiveTop);
		}

		void OnReceiveTop(IDictionary<string, object> param)
		{
			top = new TopData(new CharacterIconAsset(loader), param);
			entryView.Init(loader, type, top, OnEntry);
			mainView.Init(loader, type, top);
			partyView.Init(loader, top, OnExecuteBattle);
			historyView.Init(loader, type, OnReplay);
			rankingView.Init(loader, type);
			rewardView.Init(loader, type);
			partyView.Hide();
			historyView.Hide();
			rankingView.Hide();
			rewardView.Hide();
			if (top.entered)
			{
				entryView.Hide();
				mainView.Show();
			}
			else
			{
				mainView.Hide();
				entryView.Show();
			}
		}

		void OnEntry(int aid)
		{
			Request("battleship/entry/", p => RequestTop(), "aid", aid);
		}

		void OnExecuteBattle(int pid)
		{
			if (top.userData.remain <= 0)
			{
				Alert.cautionDesc = Localization.Get("BTLSHP_NO_MORE_BATTLE");
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
				return;
			}
			Request("battleship/battle/", OnReceiveBattle, "pid", pid);
		}

		void OnReplay(long id)
		{
			Request("battleship/replay/", OnReceiveBattle, "id", id);
		}

		void OnReceiveBattle(IDictionary<string, object> param)
		{
			object battle;
			param.TryGetValue("battle", out battle);
			partyView.Hide();
			battleLoader.BattleStart(new BattleData.BattleDirection(battle as IDictionary<string, object>));
		}

		public void OnTapBattleButton()
		{
			mainView.Hide();
			partyView.Show();
		}

		public void OnTapHistoryButton()
		{
			mainView.Hide();
			navi.SetActive(false);
			historyView.Show();
		}

		public void OnTapRankingButton()
		{
			rankingView.Show();
		}

		public void OnTapRewardButton()
		{
			rewardView.Show();
		}

		public void OnTapReturn()
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
		}
	}
}
