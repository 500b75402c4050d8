/*
 * Shows a scrolling list of tournament battles for the current tournament. IsReady hides the main
 * panel, requests the battle list, shows a connect loading screen and returns false.
 * OnReceiveProtocol then fills the contents list and queues the background texture and character
 * icons on the shared loader. OnLoadAsset hides the loading screen and calls OnShowReady. OnActive
 * then either reloads the tournament, when the server answered with a nonzero status, or builds
 * recycled rows whose buttons lead to OnPressBattle and OnPressReplay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ProtocolService;

namespace Tournament
{
	public class TournamentBattleSelect : TournamentPanel
	{
		/// <summary>
		/// Display mode passed to each SelectItem. A view_type of "0" in the response selects
		/// PROGRESS; any other value, or no view_type at all, leaves SELECT.
		/// </summary>
		public enum MODE
		{
			PROGRESS,
			SELECT,
		}

		[SerializeField]
		AssetBundleLoader loader = null;
		[SerializeField]
		UITexture bgTexture = null;
		[SerializeField]
		UIScrollView scrollView = null;
		[SerializeField]
		GameObject itemPrefab = null;
		[SerializeField]
		UISlider slider = null;
		[SerializeField]
		GameObject mainPanel = null;

		CharacterIconAsset iconAsset = null;
		List<BattleListData> contents = new List<BattleListData>();
		MODE contentMode = MODE.SELECT;
		/// <summary>
		/// Set when the list response carries a nonzero status. OnActive then calls
		/// ReloadTournament instead of showing the list. It is cleared again on each IsReady.
		/// </summary>
		bool reloadTrounament = false;

		public override bool IsReady ()
		{
			// The panel stays hidden until OnActive decides that the list can be shown.
			mainPanel.SetActive(false);
			reloadTrounament = false;

			DefaultService service = new DefaultService();
			service.url = "tournament/battle/list/";
			service.onRecieveResponse += new ProtocolServiceBase.OnRecieveResponse(OnReceiveProtocol);
			service.request.param.Add("aid", "0");
			service.request.param.Add("tid", Tournament.tournamentID);
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);

			// Readiness is reported later, through the protocol callback and the asset load, so
			// this always answers false.
			return false;
		}

		public void OnReceiveProtocol (ProtocolServiceBase service)
		{
			// The icon asset is created on the first response and reused by later ones. The loader
			// is cleared before new paths are added.
			if (this.iconAsset == null)
				this.iconAsset = new CharacterIconAsset(this.loader);
			loader.Clear();

			object val;
			int status = 0;
			if (service.responseObject.param.TryGetValue("status", out val))
				status = int.Parse(val.ToString());
			// On a nonzero status only the background is queued, so OnActive can still set
			// bgTexture before it reloads the tournament.
			if (status != 0)
			{
				this.reloadTrounament = true;
				loader.Add("common_bg/common_bg_7");
				loader.Load(true);
				return;
			}

			this.contents.Clear();
			this.contentMode = MODE.SELECT;
			if (service.responseObject.param.TryGetValue("view_type", out val))
			{
				if (val.ToString() == "0")
					this.contentMode = MODE.PROGRESS;
			}
			// Entries with null data pad both ends of the list, so two battles give four contents.
			this.contents.Add(new BattleListData(null));
			if (service.responseObject.param.TryGetValue("battle_list", out val))
			{
				foreach (object o in (val as object[]))
				{
					BattleListData data = new BattleListData(o as IDictionary<string, object>);
					this.contents.Add(data);
					// Each battle's favorite character id is queued for icon loading before
					// loader.Load runs.
					this.iconAsset.AddLoadMasterId(data.favorite.mid);
				}
			}
			this.contents.Add(new BattleListData(null));
			loader.Add("common_bg/common_bg_7");
			loader.Load(true);
		}

		public void OnLoadAsset ()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
			OnShowReady();
		}

		public override void OnActive ()
		{
			// The background is assigned before the reload branch, so it is shown on both paths.
			bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_7", "bg") as Texture2D;

			if (reloadTrounament)
			{
				ReloadTournament();
				return;
			}

			mainPanel.SetActive(true);

			UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
			content.ResetAll();
			scrollView.restrictWithinPanel = true;
			
			content.onInitializeItem = new UIScrollContent.OnInitializeItem(OnInitializeItem);
			content.minIndex = 0;
			// maxIndex includes the two padding entries.
			content.maxIndex = this.contents.Count - 1;

			// At most ten row objects are created and UIScrollContent recycles them through
			// OnInitializeItem. For example, 25 contents give 10 rows, and 3 contents give 3 rows.
			int num = Math.Min(this.contents.Count, 10);
			for (int i = 0; i < num; i++)
			{
				GameObject go = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				SelectItem item = go.GetComponent<SelectItem>();
				item.asset = this.iconAsset;
				item.mode = this.contentMode;
				// The first binding uses realIdx i, so row i shows contents[i]. OnInitializeItem
				// ignores wrapIdx.
				OnInitializeItem(go, 0, i);
				// The handlers are bound by method name, and the row's SelectItem is passed as the
				// first parameter.
				EventDelegate ev = new EventDelegate();
				ev.target = this;
				ev.methodName = "OnPressBattle";
				ev.parameters[0].obj = item;
				EventDelegate.Set(item.battleButton.onTap, ev);
				ev = new EventDelegate();
				ev.target = this;
				ev.methodName = "OnPressReplay";
				ev.parameters[0].obj = item;
				EventDelegate.Set(item.replayButton.onTap, ev);
			}

			content.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			slider.value = 0;
		}

		public void OnInitializeItem (GameObject obj, int wrapIdx, int realIdx)
		{
			obj.GetComponent<SelectItem>().data = contents[realIdx];
		}

		void OnPressBattle (SelectItem item)
		{
			// Only rows whose favorite has a non-empty uid open a battle.
			if (item.data.favorite != null && !string.IsNullOrEmpty(item.data.favorite.uid))
				SetContent(CONTENT.BATTLE, item.data.favorite.uid);
		}

		void OnPressReplay (SelectItem item)
		{
			ReplayBattle(item.data.replayid);
		}

		public override void OnTournamentData ()
		{
			MonoSingleton<SceneManager>.instance.ShowHeader(false);
            MonoSingleton<SceneManager>.instance.ShowFooter(false);
			SetContent(CONTENT.HOME, null);
		}

		public override void OnBattleFinished ()
		{
			MonoSingleton<SceneManager>.instance.ShowHeader(false);
            MonoSingleton<SceneManager>.instance.ShowFooter(false);
		}

		public void OnPressReturn ()
		{
			SetContent(CONTENT.HOME, null);
		}
	}
}
