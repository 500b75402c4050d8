using UnityEngine;

namespace Tournament
{
	/// <summary>
	/// The Tournament scene: fetches the tournament's data, shows one panel at a time (entry, home, battle list,
	/// battle, history), hands the data on to them, opens the party edit and plays battles. The scene's param is
	/// the tournament id (a guild's closed tournament, as FreeBattle opens it); none or "0" means the regular one.
	/// </summary>
	public class Tournament : MonoBehaviour
	{
		/// <summary>The tournament every request names (sent as "tid"); 0 for the regular tournament.</summary>
		public static int tournamentID;

		[SerializeField] TournamentEntry entry;
		[SerializeField] TournamentHome home;
		[SerializeField] TournamentBattleSelect select;
		[SerializeField] TournamentBattle battle;
		[SerializeField] TournamentBattleHistory history;
		[SerializeField] TournamentBattlePlay battlePlay;

		TournamentData tdata;
		TournamentPanel current;
		EventDelegate.Callback onPartyEdit;

		public void OnStartScene(object param)
		{
			int id;
			tournamentID = (param != null && int.TryParse(param.ToString(), out id)) ? id : 0;
			foreach (var panel in Panels())
			{
				panel.Init(this);
			}
			entry.content = TournamentPanel.CONTENT.ENTRY;
			home.content = TournamentPanel.CONTENT.HOME;
			select.content = TournamentPanel.CONTENT.SELECT;
			battle.content = TournamentPanel.CONTENT.BATTLE;
			history.content = TournamentPanel.CONTENT.HISTORY;
			// A player not entered (and not in the result period) starts on the entry panel.
			GetTournamentData(null, () => SetContent(null,
				(tdata.view_type != 2 && (tdata.my_status == null || tdata.my_status.type == ENTRYTYPE.NOENTRY))
					? TournamentPanel.CONTENT.ENTRY : TournamentPanel.CONTENT.HOME, null));
		}

		TournamentPanel[] Panels()
		{
			return new TournamentPanel[] { entry, home, select, battle, history };
		}

		/// <summary>Asks the server for the tournament's current data, keeps it, then calls callback.</summary>
		public void GetTournamentData(TournamentPanel from, EventDelegate.Callback callback)
		{
			var service = new ProtocolService.DefaultService();
			service.url = "tournament/";
			service.request.param.Add("tid", tournamentID);
			service.onRecieveResponse += s =>
			{
				MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
				UpdateData(new TournamentData(s.responseObject.param));
				if (callback != null) callback();
			};
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		public void UpdateData(TournamentData data)
		{
			tdata = data;
		}

		/// <summary>Seconds until the data's starttime (a unix time), by the device's clock.</summary>
		public long GetRemainTime()
		{
			return tdata == null ? 0 : tdata.starttime - UnixTime.ToUnixTime(System.DateTime.UtcNow);
		}

		/// <summary>Shows the panel of that content with the kept data; the panel before it is hidden.</summary>
		public void SetContent(TournamentPanel from, TournamentPanel.CONTENT content, object param)
		{
			TournamentPanel next = System.Array.Find(Panels(), p => p.content == content);
			if (next == null) return;
			if (from == null) from = current;
			current = next;
			next.Show(from, null, tdata, param);
		}

		public void PlayBattle(BattleData.BattleDirection direction, EventDelegate.Callback callback)
		{
			battlePlay.Play(direction, () => { if (callback != null) callback(); });
		}

		/// <summary>Opens the party edit over the tournament; callback runs once it is closed.</summary>
		public void TournamentPartyEdit(EventDelegate.Callback callback, AreaData area)
		{
			onPartyEdit = callback;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.PartyEdit, null);
		}

		void OnCloseAddedScene(SceneRoot root)
		{
			if (root == null || root.sceneId != SceneId.PartyEdit) return;
			var callback = onPartyEdit;
			onPartyEdit = null;
			if (callback != null) callback();
		}
	}
}
