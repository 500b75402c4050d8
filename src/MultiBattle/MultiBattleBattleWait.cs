/*
 * A waiting room for a multi-player battle that gathers room data, plays an intro and then polls
 * the server until the battle starts. IsReady resets state and calls Reload, which queues member
 * and NPC icon assets into the loader, along with the match/vs effects and sounds until the intro
 * is done. When loading ends, OnLoadAsset goes to OnActive, which binds members and NPCs to the
 * animation slots and then either plays the intro or resumes polling. After the intro, Update
 * polls room status and counts down the remaining time; when it reaches zero, the room owner sends
 * the start request. Every status, order or start reply passes through OnReceiveStatus, which
 * stores the new room status and reloads, or shows an alert that leads to a reload or to leaving;
 * a START room status switches to battle play.
 */
using UnityEngine;
using Spine;

namespace MultiBattle
{
	public class MultiBattleBattleWait : MultiBattlePanel
	{
		/// <summary>
		/// Lower bound in seconds for the poll interval; IsReady raises battleData.interval to at
		/// least this value.
		/// </summary>
		private static float CHECKTIMEPERIOD = 5.0f;

		/// <summary>
		/// IDLE before the intro, ANIM while it plays, DONE once every slot animation has finished;
		/// Update does nothing until DONE.
		/// </summary>
		public enum STATE
		{
			IDLE,
			ANIM,
			DONE,
		}

		[SerializeField]
		private AssetBundleLoader loader;
		[SerializeField]
		private UISprite titleSprite;
		[SerializeField]
		private SpineUtility spine;
		[SerializeField]
		private GameObject animMask;
		[SerializeField]
		private Commons.LongTap changeButton;
		[SerializeField]
		private Commons.LongTap startButton;
		[SerializeField]
		private BattlePartySwap partySwap;
		[SerializeField]
		private UILabel timeLabel;
		[SerializeField]
		private System.Collections.Generic.List<MultiBattleStartAnim> anims = new System.Collections.Generic.List<MultiBattleStartAnim>();

		private float checkInterval = CHECKTIMEPERIOD;
		/// <summary>
		/// Time.time at which the next status request is due; 0 means no poll is scheduled. Every
		/// request clears it, so Update sends nothing while a reply is pending, and StartWait sets
		/// it again.
		/// </summary>
		private float checkTime = 0.0f;
		private CharacterIconAsset charaAsset;
		private MonsterIconAsset monsterAsset;
		/// <summary>
		/// Kept from the last reply so OnCloseAlert can choose between reloading and leaving.
		/// </summary>
		private RCODE returnCode;
		/// <summary>
		/// Time at which roomStatus.remain was last refreshed; remainTime is measured from here.
		/// </summary>
		private float lastCheckTime = 0.0f;
		private float remainTime = 0;
		/// <summary>
		/// Whole seconds last written to the label, so the label changes only once per second.
		/// </summary>
		private int currTime = 0;
		/// <summary>
		/// Makes the zero-time handling run once per wait.
		/// </summary>
		private bool expired = false;
		/// <summary>
		/// Makes the start request go out at most once; only IsReady resets it.
		/// </summary>
		private bool started = false;
		private STATE animState = STATE.IDLE;
		/// <summary>
		/// Number of slot animations still running; OnAnimationFinished counts it down.
		/// </summary>
		private int animCount = 0;
		private System.Collections.Generic.List<AudioClip> match_se = new System.Collections.Generic.List<AudioClip>();
		private System.Collections.Generic.List<AudioClip> vs_se = new System.Collections.Generic.List<AudioClip>();
		/// <summary>
		/// Index of the next match sound to play on a spine "se" event.
		/// </summary>
		private int seIndex = 0;

		public override bool IsFooter()
		{
			return false;
		}

		/// <summary>
		/// Resets all wait state and starts loading; it returns false, and the panel carries on
		/// when OnLoadAsset is called.
		/// </summary>
		public override bool IsReady()
		{
			this.animMask.SetActive(true);
			this.partySwap.HideSwap();
			this.timeLabel.gameObject.SetActive(false);

			foreach (MultiBattleStartAnim anim in this.anims)
			{
				anim.onPressEnemy = OnPressEnemy;
			}

			this.match_se.Clear();
			this.vs_se.Clear();
			this.currTime = 0;
			this.expired = false;
			this.started = false;
			this.animState = STATE.IDLE;
			this.animCount = 0;
			// Counting starts from now, so remainTime begins at the full roomStatus.remain.
			this.lastCheckTime = Time.time;
			this.UpdateRemainTime();
			this.timeLabel.text = currTime.ToString();
			this.checkTime = 0.0f;
			this.checkInterval = this.battleData.interval;
			// For example, an interval of 3 is raised to 5, and an interval of 10 stays at 10.
			if (this.checkInterval < CHECKTIMEPERIOD)
			{
				this.checkInterval = CHECKTIMEPERIOD;
			}

			// {0:00} pads the level to two digits, so level 3 gives multi_imgtxt_03.
			this.titleSprite.spriteName = string.Format("multi_imgtxt_{0:00}", this.roomStatus.level);
			this.titleSprite.MakePixelPerfect();
			// Only the room owner can swap the party order or press start.
			if (this.roomOwner == ROOMOWNER.USER)
			{
				this.changeButton.isEnabled = true;
				this.startButton.isEnabled = true;
			}
			else
			{
				this.changeButton.isEnabled = false;
				this.startButton.isEnabled = false;
			}

			// This indicator is hidden in OnLoadAsset, in Reload when the room has started, or
			// when an error alert is shown.
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);

			this.Reload();
			return false;
		}

		private void RequestStatus()
		{
			// Clearing checkTime stops Update from sending again until a reply reaches StartWait
			// through Reload and OnActive.
			this.checkTime = 0.0f;
			// 3.1.3	通信對戦ルームステータス取得 /multibattle/room/status/
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "multibattle/room/status/";
			service.onRecieveResponse += OnReceiveStatus;
			service.request.param.Add("roomid", this.roomStatus.roomid.ToString());
			service.isLoading = false;
			ProtocolManager.Request(service);
		}

		private void UpdateRemainTime()
		{
			// For example, remain 60 with 12.5 s elapsed since lastCheckTime gives 47.5, and the
			// label shows 47.
			this.remainTime = this.roomStatus.remain - (Time.time - this.lastCheckTime);
		}

		private void Update()
		{
			if (this.animState != STATE.DONE)
			{
				return;
			}

			// checkTime of 0 means a request is already in flight or polling has not started.
			if (this.checkTime > 0.0f && Time.time > this.checkTime)
			{
				this.RequestStatus();
			}

			this.UpdateRemainTime();
			if (this.remainTime > 0.0f)
			{
				// The int cast truncates, so the label changes only when the whole-second value
				// changes.
				if (this.currTime != (int)this.remainTime)
				{
					this.currTime = (int)this.remainTime;
					this.timeLabel.text = currTime.ToString();
				}
			}
			else
			{
				// Non-owners only show 0 and wait for a later status reply that reports START.
				if (!this.expired)
				{
					this.expired = true;
					this.timeLabel.text = "0";
					if (this.roomOwner == ROOMOWNER.USER)
					{
						this.StartRequest();
					}
				}
			}
		}

		public void OnReceiveStatus(ProtocolService.ProtocolServiceBase service)
		{
			// Handles replies to the status, order and start requests alike.
			RoomInfo info = new RoomInfo(service.responseObject.param);
			this.returnCode = info.rcode;
			this.roomStatus = info.status;
			// The server's remain value is fresh, so the countdown base restarts here.
			this.lastCheckTime = Time.time;
			if (this.returnCode == RCODE.NONE)
			{
				this.Reload();
			}
			else
			{
				MonoSingleton<SceneManager>.instance.HideLoading(0);
				MultiBattlePopup.RemovePopup();
				MultiBattlePopup.ShowAlert(info.err_info, OnCloseAlert);
			}
		}

		private void OnCloseAlert(object o)
		{
			// REJECT keeps the room and reloads with the status just received; any other error
			// code leaves the room.
			if (this.returnCode == RCODE.REJECT)
			{
				this.Reload();
			}
			else
			{
				this.LeaveRequest();
			}
		}

		private void Reload()
		{
			// A started room skips all asset loading and switches straight to battle play.
			if (this.roomStatus.roomsts == WAITSTATUS.START)
			{
				MonoSingleton<SceneManager>.instance.HideLoading(0);
				this.ChangeContent(CONTENT.BATTLEPLAY);
				return;
			}

			if (chatUI != null)
			{
				chatUI.UpdateRoomStatus(this.roomStatus);
			}

			// The loader is cleared and refilled on every reload, so the asset list always matches
			// the latest room status.
			this.loader.Clear();

			// The icon asset wrappers are created once per activation and reused across reloads;
			// OnInActive drops them.
			if (this.charaAsset == null)
			{
				this.charaAsset = new CharacterIconAsset(loader);
			}
			if (this.monsterAsset == null)
			{
				this.monsterAsset = new MonsterIconAsset(loader);
			}

			foreach (MemberData player in this.roomStatus.members)
			{
				if (player != null)
				{
					// A master id of 0 marks an empty slot, and such ids are not loaded.
					if(player.favorite.mid != 0)
					{
						charaAsset.AddLoadMasterId(player.favorite.mid);
					}
					foreach (CharaData chr in player.chars)
					{
						if (chr.mid != 0)
						{
							charaAsset.AddLoadMasterId(chr.mid);
						}
					}
				}
			}

			foreach (MemberData enemy in this.roomStatus.npcs)
			{
				if (enemy != null)
				{
					if (enemy.favorite.mid != 0)
					{
						// NPC icons can be monsters or characters, while player icons always load
						// as characters.
						if(enemy.favorite.isMonster)
						{
							monsterAsset.AddLoadMasterId(enemy.favorite.mid);
						}
						else
						{
							charaAsset.AddLoadMasterId(enemy.favorite.mid);
						}
					}
					foreach (CharaData chr in enemy.chars)
					{
						if (chr.mid != 0)
						{
							if (chr.isMonster)
							{
								monsterAsset.AddLoadMasterId(chr.mid);
							}
							else
							{
								charaAsset.AddLoadMasterId(chr.mid);
							}
						}
					}
				}
			}

			// The effects and sounds are needed only for the intro, so reloads after DONE skip
			// them.
			if (this.animState != STATE.DONE)
			{
				this.loader.Add("multibattle/effect/match");
				this.loader.Add("multibattle/effect/vs");
				foreach (int id in this.battleData.match_se)
				{
					this.loader.Add("se/" + id.ToString());
				}
				foreach (int id in this.battleData.vs_se)
				{
					this.loader.Add("se/" + id.ToString());
				}
			}
			this.loader.Load();
		}

		/// <summary>
		/// If the panel is already active, the loaded assets are bound right away; otherwise
		/// OnShowReady is called.
		/// </summary>
		public override void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0);

			if (this.gameObject.activeSelf)
			{
				OnActive();
			}
			else
			{
				OnShowReady();
			}
		}

		public override void OnActive()
		{
			// Slot i gets members[i] and npcs[i]; when a list has fewer than i+1 entries, that
			// side gets null.
			for (int i = 0; i < this.anims.Count; i++)
			{
				MultiBattleStartAnim anim = this.anims[i];

				anim.player.disableSkills = this.battleData.disableSkills;
				anim.player.asset = this.charaAsset;
				if (i < this.roomStatus.members.Count)
				{
					anim.player.data = this.roomStatus.members[i];
				}
				else
				{
					anim.player.data = null;
				}

				anim.enemiy.chAsset = this.charaAsset;
				anim.enemiy.mnAsset = this.monsterAsset;
				if (i < this.roomStatus.npcs.Count)
				{
					anim.enemiy.data = this.roomStatus.npcs[i];
				}
				else
				{
					anim.enemiy.data = null;
				}
			}

			// When the state is ANIM, nothing happens here, so a reload during the intro neither
			// restarts it nor starts polling early.
			if (this.animState == STATE.DONE)
			{
				this.StartWait();
			}
			else if(this.animState == STATE.IDLE)
			{
				this.animState = STATE.ANIM;
				this.StartAnimation();
			}
		}

		private void StartAnimation()
		{
			this.animCount = this.anims.Count;
			this.match_se.Clear();
			this.vs_se.Clear();
			this.seIndex = 0;
			foreach (int id in this.battleData.match_se)
			{
				// Each sound is loaded by its "se/<id>" path and name; the "as" cast yields null
				// if the object is not an AudioClip.
				this.match_se.Add(this.loader.LoadObject("se/" + id.ToString(), id.ToString()) as AudioClip);
			}
			foreach (int id in this.battleData.vs_se)
			{
				this.vs_se.Add(this.loader.LoadObject("se/" + id.ToString(), id.ToString()) as AudioClip);
			}

			foreach (MultiBattleStartAnim anim in this.anims)
			{
				anim.Ready(this.loader, this.vs_se);
			}
			this.spine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("multibattle/effect/match"), this.loader), string.Empty);
			this.spine.sortingOrder = 1;

			// If no track entry comes back, the match animation is skipped and the slot animations
			// start at once.
			TrackEntry entry = this.spine.SetAnimation("multi_enemymatching", false);
			if (entry != null)
			{
				entry.Event += OnSpineEvent;
				entry.Complete += OnSpineFinished;
			}
			else
			{
				this.OnSpineFinished(null, 0, 0);
			}
		}

		private void OnSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
		{
			// Only "se" events are handled; each one plays the next match sound, and events beyond
			// the list length are ignored.
			switch(e.ToString())
			{
				case "se":
					if (this.seIndex < this.match_se.Count)
					{
						// SE再生.
						MonoSingleton<SoundManager>.instance.PlaySE(this.match_se[this.seIndex]);
						this.seIndex++;
					}
					break;
			}
		}

		private void OnSpineFinished(Spine.AnimationState state, int trackIndex, int loopCount)
		{
			// Play receives 0, 0.4, 0.8 and so on, in slot order.
			float duration = 0;
			foreach (MultiBattleStartAnim anim in this.anims)
			{
				anim.onFinished = OnAnimationFinished;
				anim.Play(duration);
				duration += 0.4f;
			}
		}

		private void OnAnimationFinished(MultiBattleStartAnim item)
		{
			this.animCount--;
			// When the last slot finishes, the mask is hidden, the timer is shown and polling
			// begins.
			if (this.animCount <= 0)
			{
				this.animState = STATE.DONE;
				animMask.SetActive(false);
				timeLabel.gameObject.SetActive(true);
				StartWait();
			}
		}

		private void StartWait()
		{
			// Schedules the next poll and restarts the countdown base.
			this.checkTime = Time.time + this.checkInterval;
			this.lastCheckTime = Time.time;
			this.UpdateRemainTime();
		}

		public void OnPressButton(GameObject go)
		{
			switch (go.name)
			{
				case "start":
					this.StartRequest();
					break;
				case "change":
					partySwap.Show(OnSwapFinished);
					break;
			}
		}

		private void OnSwapFinished(int prev, int next)
		{
			this.checkTime = 0.0f;
			// 3.1.8	通信対戦並び替え /multibattle/order/
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "multibattle/order/";
			service.onRecieveResponse += OnReceiveStatus;
			// Slot indices are zero-based here, but the server gets one-based values: moving slot
			// 0 to slot 2 sends before=1 and after=3.
			service.request.param.Add("before", (prev+1).ToString());
			service.request.param.Add("after", (next+1).ToString());
			service.isLoading = false;
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		private void StartRequest()
		{
			// Both the start button and timer expiry lead here; only the first call sends the
			// request.
			if (this.started)
			{
				return;
			}
			this.started = true;
			this.checkTime = 0.0f;

			// 3.1.5	通信対戦開始 /multibattle/start/
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "multibattle/start/";
			service.onRecieveResponse += OnReceiveStatus;
			service.request.param.Add("roomid", this.roomStatus.roomid.ToString());

			System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>> members = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>>();
			// Uids follow slot order, and an empty slot is sent as uid "0".
			foreach (MultiBattleStartAnim anim in this.anims)
			{
				if (anim.player.data != null)
				{
					members.Add(new System.Collections.Generic.Dictionary<string, string>() { { "uid", anim.player.data.uid } });
				}
				else
				{
					members.Add(new System.Collections.Generic.Dictionary<string, string>() { { "uid", "0" } });
				}
			}
			service.request.param.Add("members", members);

			service.isLoading = false;
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		private void LeaveRequest()
		{
			this.checkTime = 0.0f;
			// 3.1.7	通信対戦ルーム退出 /multibattle/room/leave/
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "multibattle/room/leave/";
			service.onRecieveResponse += OnReceiveLeave;
			service.isLoading = false;
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		public void OnReceiveLeave(ProtocolService.ProtocolServiceBase service)
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0);
			// The owner returns to mode select; other players return to the room search.
			if (this.roomOwner == ROOMOWNER.USER)
			{
				this.ChangeContent(CONTENT.MODESELECT);
			}
			else
			{
				this.ChangeContent(CONTENT.ROOMFIND);
			}
		}

		private void ChangeContent(MultiBattlePanel.CONTENT cont)
		{
			// Open popups are removed before the content changes.
			MultiBattlePopup.RemovePopup();
			this.SetContent(cont);
		}

		public void OnPressEnemy(MultiBattleStartAnim anim)
		{
			// Only NPC enemies show info; the slot's GameObject name must parse as an int, and
			// that value is passed to ShowInfo.
			if (anim.enemiy.data != null && !anim.enemiy.data.isuser)
			{
				MultiBattlePopup.ShowInfo(this.roomStatus.roomid, int.Parse(anim.name));
			}
		}

		/// <summary>
		/// Resets the slots and releases sounds and asset wrappers, so the next IsReady and Reload
		/// rebuild them; the spine object is reset only if it was created.
		/// </summary>
		public override void OnInActive()
		{
			this.partySwap.HideSwap();
			foreach (MultiBattleStartAnim anim in this.anims)
			{
				anim.Reset();
			}
			if (this.spine.created)
			{
				this.spine.Reset();
			}
			this.match_se.Clear();
			this.vs_se.Clear();
			this.charaAsset = null;
			this.monsterAsset = null;
		}
	}
}
