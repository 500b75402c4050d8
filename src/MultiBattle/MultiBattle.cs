using System.Collections.Generic;
using UnityEngine;

namespace MultiBattle
{
	/// <summary>How the MultiBattle scene opens: the panel to show first and its parameter (a room id for BATTLEREADY).</summary>
	public class BootParam
	{
		public MultiBattlePanel.CONTENT content;
		public object param;

		public BootParam(MultiBattlePanel.CONTENT content, object param = null)
		{
			this.content = content;
			this.param = param;
		}
	}

	/// <summary>Who holds the room, as the waiting room reads it: USER, the player (the room's owner).</summary>
	public static class ROOMOWNER
	{
		public const OWNERSHIP USER = OWNERSHIP.OWNER;
	}

	/// <summary>
	/// The MultiBattle scene: holds the state its panels share (room, area, level, results), shows one panel
	/// at a time, keeps the room's stamp chat while the player is in a room and plays battles.
	/// </summary>
	public class MultiBattle : MonoBehaviour
	{
		[SerializeField] List<MultiBattlePanel> panels = new List<MultiBattlePanel>();
		// The scene's panels, one of each kind; each shows the content its kind stands for.
		[SerializeField] MultiBattleHome home;
		[SerializeField] MultiBattleRoomSelect roomSelect;
		[SerializeField] MultiBattleRoomFind roomFind;
		[SerializeField] MultiBattleModeSelect modeSelect;
		[SerializeField] MultiBattleAreaSelect areaSelect;
		[SerializeField] MultiBattleTypeSelect typeSelect;
		[SerializeField] MultiBattleRoomCreate roomCreate;
		[SerializeField] MultiBattleBattleReady battleReady;
		[SerializeField] MultiBattleBattleWait battleWait;
		[SerializeField] MultiBattleBattlePlay battlePlay;
		[SerializeField] MultiBattleBattleResult battleResult;
		[SerializeField] MultiBattlePlay play;
		[SerializeField] GameObject chatPrefab;
		/// <summary>The scene's panel, that the room's chat raises above the others while a battle plays.</summary>
		[SerializeField] UIPanel mainPanel;

		public ROOMTYPE roomType = ROOMTYPE.PRIVATE;
		public BATTLEMODE battleMode = BATTLEMODE.NORMAL;
		public OWNERSHIP roomOwner = OWNERSHIP.OWNER;
		public MultiBattleData battleData;
		public RoomListData roomData;
		public AreaData areaData;
		public RoomStatus roomStatus;
		public MultiResultData resultData;
		public TicketIconAsset ticketAsset;
		public LevelData battleLevel;
		public string roomName = string.Empty;
		internal MultiBattleChatStamp chat { get; private set; }

		/// <summary>True while a battle of the room is being followed (from its start until its result).</summary>
		public bool isChecking { get; private set; }

		MultiBattlePanel current, previous;
		MultiBattlePanel.CONTENT nextContent = MultiBattlePanel.CONTENT.HOME;
		object nextParam;

		/// <summary>A room request's answer as the scene reads it (rcode, err_info, status).</summary>
		public class RoomInfo : global::MultiBattle.RoomInfo
		{
			public RoomInfo(IDictionary<string, object> data) : base(data) { }
		}

		/// <summary>Fetches the multi battle data, then shows the panel the boot parameter names (the home by default).</summary>
		public void OnStartScene(object param)
		{
			AddPanel(home, MultiBattlePanel.CONTENT.HOME);
			AddPanel(roomSelect, MultiBattlePanel.CONTENT.ROOMSELECT);
			AddPanel(roomFind, MultiBattlePanel.CONTENT.ROOMFIND);
			AddPanel(modeSelect, MultiBattlePanel.CONTENT.MODESELECT);
			AddPanel(areaSelect, MultiBattlePanel.CONTENT.AREASELECT);
			AddPanel(typeSelect, MultiBattlePanel.CONTENT.TYPESELECT);
			AddPanel(roomCreate, MultiBattlePanel.CONTENT.ROOMCREATE);
			AddPanel(battleReady, MultiBattlePanel.CONTENT.BATTLEREADY);
			AddPanel(battleWait, MultiBattlePanel.CONTENT.BATTLEWAIT);
			AddPanel(battlePlay, MultiBattlePanel.CONTENT.BATTLEPLAY);
			AddPanel(battleResult, MultiBattlePanel.CONTENT.BATTLERESULT);
			foreach (var p in panels) p.Init(this);
			var boot = param as BootParam;
			if (boot != null)
			{
				nextContent = boot.content;
				nextParam = boot.param;
			}
			RequestMultiBattle();
		}

		void AddPanel(MultiBattlePanel panel, MultiBattlePanel.CONTENT content)
		{
			if (panel == null || panels.Contains(panel)) return;
			panel.content = content;
			panels.Add(panel);
		}

		/// <summary>Asks the server for the areas, tickets and settings again; the home panel (or the boot's) shows them.</summary>
		public void RequestMultiBattle()
		{
			var service = new ProtocolService.DefaultService();
			service.url = "multibattle/";
			service.onRecieveResponse += OnReceiveMultiBattle;
			ProtocolManager.Request(service);
		}

		void OnReceiveMultiBattle(ProtocolService.ProtocolServiceBase service)
		{
			if (ticketAsset == null) ticketAsset = new TicketIconAsset();
			battleData = new MultiBattleData(service.responseObject.param, ticketAsset);
			var content = nextContent;
			var param = nextParam;
			nextContent = MultiBattlePanel.CONTENT.HOME;
			nextParam = null;
			SetContent(previous != current ? previous : null, content, param);
		}

		void OnRemoveScene()
		{
			StopCheck();
			DestroyChatUI();
		}

		public void SetContent(MultiBattlePanel from, MultiBattlePanel.CONTENT content, object param)
		{
			SetContent(from, panels.Find(p => p.content == content), param);
		}

		/// <summary>Shows panel (the one before it is hidden); the footer follows the panel, and rooms' panels get the chat.</summary>
		public void SetContent(MultiBattlePanel from, MultiBattlePanel panel, object param)
		{
			if (panel == null) return;
			if (from == null) from = current;
			previous = from;
			current = panel;
			var sm = MonoSingleton<SceneManager>.instance;
			if (panel.IsFooter()) sm.ShowFooter(false); else sm.HideFooter(false);
			panel.Show(from, null, param);
		}

		/// <summary>Puts the room's stamp chat on the scene (a room's panels call it once they have the room's status).</summary>
		public void InstantiateChatInterface(RoomStatus status)
		{
			if (chat != null || chatPrefab == null) return;
			chat = NGUITools.AddChild(gameObject, chatPrefab).GetComponent<MultiBattleChatStamp>();
			chat.Init(status, mainPanel);
		}

		public void StartCheck()
		{
			isChecking = true;
		}

		public void StopCheck()
		{
			isChecking = false;
		}

		public void DestroyChatUI()
		{
			if (chat != null) Destroy(chat.gameObject);
			chat = null;
		}

		/// <summary>The room's battle begins: its panel follows the one the room waited on.</summary>
		public void StartMultiBattle(MultiBattlePanel curr)
		{
			SetContent(curr, MultiBattlePanel.CONTENT.BATTLEPLAY, null);
		}

		/// <summary>Plays the battle direct describes; onFinished runs when it ends.</summary>
		public void PlayBattle(BattleData.BattleDirection direct, MultiBattlePlay.Callbak onFinished)
		{
			play.Play(direct, onFinished);
		}
	}
}
