/*
 * Base for the tournament screen panels. The parent Tournament calls Init once, which deactivates
 * the panel, and then Show with the outgoing panel, an open callback, the data and a parameter.
 * When IsReady returns true, or a subclass later calls OnShowReady, the outgoing panel plays its
 * close, its onClose deactivates it, and this panel activates, runs OnActive and fires onOpen. The
 * class also sends battle execute and replay requests, passes the received battle to the parent
 * for playback and returns to OnBattleFinished.
 */
using UnityEngine;

namespace Tournament
{
	public class TournamentPanel : MonoBehaviour
	{
		public enum CONTENT
		{
			ENTRY,
			HOME,
			SELECT,
			BATTLE,
			HISTORY
		}

		public delegate void Callbak(TournamentPanel panel);

		public TournamentPanel.CONTENT content;

		[SerializeField]
		protected UIAnimation anim;

		[SerializeField]
		protected Error errorPopup;

		protected Tournament parent;

		protected TournamentData tdata;

		protected object tparam;

		protected TournamentPanel.Callbak onOpen;

		protected TournamentPanel.Callbak onClose;

		protected TournamentPanel from;

		protected BattleExecData execData;

		protected BattleReplayData replayData;

		protected long GetRemainTime()
		{
			return this.parent.GetRemainTime();
		}

		public virtual bool IsReady()
		{
			return true;
		}

		public virtual void OnActive()
		{
		}

		public virtual void OnTournamentData()
		{
		}

		public virtual void OnBattleFinished()
		{
		}

		public void Init(Tournament panel)
		{
			base.gameObject.SetActive(false);
			this.parent = panel;
		}

		public void Show(TournamentPanel from, TournamentPanel.Callbak callback, TournamentData data, object param)
		{
			this.tdata = data;
			this.tparam = param;
			this.from = from;
			this.onOpen = callback;
			// When IsReady returns false, the subclass must call OnShowReady itself once it is
			// ready.
			if (this.IsReady())
			{
				this.OnShowReady();
			}
		}

		public void UpdateData(TournamentData data)
		{
			this.parent.UpdateData(data);
		}

		public void GetTournamentData()
		{
			this.parent.GetTournamentData(this, new EventDelegate.Callback(this.OnTournamentData));
		}

		public void SetContent(TournamentPanel.CONTENT cont, object param = null)
		{
			this.parent.SetContent(this, cont, param);
		}

		public void OnShowReady()
		{
			// With no previous panel, or a reshow of this same panel, the hide step is skipped.
			if (this.from != null && this.from != this)
			{
				this.from.Hide(new TournamentPanel.Callbak(this.OnHide));
			}
			else
			{
				this.OnHide(null);
			}
		}

		private void OnHide(TournamentPanel from)
		{
			if (from != null && from != this)
			{
				from.gameObject.SetActive(false);
			}
			// An inactive panel opens forward: it activates, runs OnActive and reaches onOpen
			// through OnFinished. A panel that is already active only runs OnActive again and
			// calls onOpen directly.
			if (!base.gameObject.activeSelf)
			{
				base.gameObject.SetActive(true);
				this.anim.forward = true;
				this.OnActive();
				this.OnFinished();
			}
			else
			{
				this.OnActive();
				if (this.onOpen != null)
				{
					this.onOpen(this);
				}
			}
		}

		private void Hide(TournamentPanel.Callbak callback)
		{
			if (base.gameObject.activeSelf)
			{
				// onClose receives the new panel's OnHide, and OnFinished calls it with this
				// panel, so the new panel deactivates the old one.
				this.onClose = callback;
				this.anim.forward = false;
				this.OnFinished();
			}
		}

		/// <summary>
		/// The anim.forward flag chooses the callback: forward means opening and calls onOpen,
		/// backward means closing and calls onClose.
		/// </summary>
		private void OnFinished()
		{
			if (this.anim.forward)
			{
				if (this.onOpen != null)
				{
					this.onOpen(this);
				}
			}
			else
			{
				if (this.onClose != null)
				{
					this.onClose(this);
				}
			}
		}

		protected void ReplayBattle(long rid)
		{
			ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
			defaultService.url = "tournament/battle/replay/";
			defaultService.onRecieveResponse += new ProtocolService.ProtocolServiceBase.OnRecieveResponse(this.OnReceiveReplayProtocol);
			defaultService.request.param.Add("no", rid.ToString());
			defaultService.request.param.Add("tid", Tournament.tournamentID);
			defaultService.isLoading = false;
			ProtocolManager.Request(defaultService);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		public void OnReceiveReplayProtocol(ProtocolService.ProtocolServiceBase service)
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
			this.replayData = new BattleReplayData(service.responseObject.param);
			// A response without a battle skips playback and goes straight to OnBattleFinished.
			if (this.replayData.battle != null)
			{
				this.parent.PlayBattle(this.replayData.battle, new EventDelegate.Callback(this.OnBattleFinished));
			}
			else
			{
				this.OnBattleFinished();
			}
		}

		protected void ExecuteBattle(long pid)
		{
			ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
			defaultService.url = "tournament/battle/execute/";
			defaultService.onRecieveResponse += new ProtocolService.ProtocolServiceBase.OnRecieveResponse(this.OnReceiveBattleProtocol);
			defaultService.request.param.Add("day", this.tdata.day.ToString());
			defaultService.request.param.Add("pid", pid.ToString());
			defaultService.request.param.Add("tid", Tournament.tournamentID);
			defaultService.isLoading = false;
			ProtocolManager.Request(defaultService);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		public void OnReceiveBattleProtocol(ProtocolService.ProtocolServiceBase service)
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
			this.execData = new BattleExecData(service.responseObject.param);
			// A nonzero status skips playback. ReloadTournament shows an error popup, and closing
			// it fetches the tournament data again.
			if (this.execData.status != 0)
			{
				this.ReloadTournament();
			}
			else
			{
				if (this.execData.battle != null)
				{
					this.parent.PlayBattle(this.execData.battle, new EventDelegate.Callback(this.OnBattleFinished));
				}
				else
				{
					this.OnBattleFinished();
				}
			}
		}

		public void ReloadTournament()
		{
			this.errorPopup.Show(Localization.Get("TNMT_CHANGED_DATE"), tdata, new UIPopup.Callback(this.ReloadTournamentCallback));
		}

		private void ReloadTournamentCallback(object param)
		{
			this.GetTournamentData();
		}
	}
}
