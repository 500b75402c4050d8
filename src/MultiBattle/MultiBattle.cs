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

	/// <summary>
	/// The MultiBattle scene: holds the state its panels share (room, area, level, results), shows one panel
	/// at a time, keeps the room's stamp chat while the player is in a room and plays battles.
	/// </summary>
	public class MultiBattle : MonoBehaviour
	{
		[SerializeField] List<MultiBattlePanel> panels = new List<MultiBattlePanel>();
		[SerializeField] MultiBattlePlay play;
		[SerializeField] GameObject chatPrefab;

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

		MultiBattlePanel current;

		public void OnStartScene(object param)
		{
			foreach (var p in panels) p.Init(this);
			var boot = param as BootParam;
			if (boot != null) SetContent(null, boot.content, boot.param);
			else SetContent(null, MultiBattlePanel.CONTENT.HOME, null);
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
			current = panel;
			var sm = MonoSingleton<SceneManager>.instance;
			if (panel.IsFooter()) sm.ShowFooter(false); else sm.HideFooter(false);
			if (chat == null && chatPrefab != null && roomStatus != null && panel.content >= MultiBattlePanel.CONTENT.BATTLEREADY
				&& panel.content <= MultiBattlePanel.CONTENT.BATTLERESULT)
			{
				chat = NGUITools.AddChild(gameObject, chatPrefab).GetComponent<MultiBattleChatStamp>();
				chat.Init(roomStatus, GetComponent<UIPanel>());
			}
			panel.Show(from, null, param);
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
