/*
 * Prepares and runs a tournament match. IsReady asks the server to confirm the day's battle,
 * OnReceiveProtocol builds a party selector and queues the background and character icons, and
 * OnActive shows the round and day labels once loading ends. The player picks a party and presses
 * battle. After the battle, an optional event bonus popup appears, then StartResult opens the
 * result screen for the matching server party. battleData, dataparties and partySelector come from
 * the confirm response, and every later step reads them.
 */
namespace Tournament
{
	using System;
	using UnityEngine;

	//---------------------------------------------------------
	// TournamentBattle
	//---------------------------------------------------------
	public class TournamentBattle : TournamentPanel
	{
		[SerializeField] private AssetBundleLoader loader;
		[SerializeField] private BattleResult battleResult;
		[SerializeField] private ColosseumResultEventPopup eventPopup;
		[SerializeField] private UITexture bgTexture;
		[SerializeField] private GameObject selectorContainer;
		[SerializeField] private GameObject selectorPrefab;
		[SerializeField] private UISprite roundSprite;
		[SerializeField] private UISprite daySprite;
		[SerializeField] private UITable roundTable;
		[SerializeField] private Commons.LongTap execButton;
		[SerializeField] private GameObject maskPanel;
		[SerializeField] private PartyEditSkillPanel skillPanel;
		[SerializeField] private GameObject mainPanel;

		private CharacterIconAsset	iconAsset = null;
		private BattleConfirmData	battleData;
		private Commons.PartySelector.Data psData = null;
		private Commons.PartySelector.Data.Party psPartyData = null;
		private Commons.PartySelector partySelector;
		private PartyData.Parties dataparties = new PartyData.Parties();
		/// <summary>
		/// Set when the confirm response reports a nonzero status; OnActive then calls
		/// ReloadTournament instead of showing the battle setup.
		/// </summary>
		private bool reloadTrounament;

		//-------------------------------------------------------------
		/*!
		* @brief	inherit from MonoBehaviour
		*/
		private void Awake()
		{
			skillPanel.onClose = OnCloseSkillPanel;
		}

		/// <summary>
		/// Hides the setup panel and sends the confirm request with the day and tournament ID, plus
		/// an opponent uid when tparam is a non-empty string. It returns false because the data
		/// only arrives later, in OnReceiveProtocol.
		/// </summary>
		public override bool IsReady()
		{
			mainPanel.SetActive(false);
			reloadTrounament = false;
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "tournament/battle/confirm/";
			service.onRecieveResponse += OnReceiveProtocol;
			service.request.param.Add("day", tdata.day.ToString());
			service.request.param.Add("tid", Tournament.tournamentID);
			string	vsUid = tparam as string;
			if (!String.IsNullOrEmpty(vsUid)) {
				service.request.param.Add("vs_uid", vsUid);
			}
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			return false;
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			battleData = new BattleConfirmData(service.responseObject.param);
			// Every load started here finishes in OnLoadAsset, which hides the loading indicator
			// and calls OnShowReady.
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Clear();
			// On a nonzero status only the background is loaded, so OnActive has a texture to set
			// before reloading the tournament.
			if (battleData.status != 0) {
				reloadTrounament = true;
				loader.Add("common_bg/common_bg_7");
				loader.Load();
				return;
			}
			if (iconAsset == null) {
				iconAsset = new CharacterIconAsset(loader);
			}

			if (partySelector != null) {
				// A selector left from an earlier confirm is destroyed first, so repeated requests
				// don't leave two selectors under the container.
				GameObject.DestroyImmediate(partySelector.gameObject);
			}
			GameObject obj = NGUITools.AddChild(selectorContainer, selectorPrefab);
			partySelector = obj.GetComponent<Commons.PartySelector>();
			partySelector.activeOnly = true;
			partySelector.onTapCharSkills = OnTapCharSkills;
			partySelector.onTapAccessary = OnTapAccessory;
			partySelector.onTapCharacter = OnTapCharacter;
			dataparties.Init(loader, service.responseObject.param, 5, null);

			psData = new Commons.PartySelector.Data();
			// Empty parties are skipped, so psData holds only filled parties; lastPartyIndex from
			// the response picks the one shown first.
			foreach (var item in dataparties.parties) {
				if (item.is_empty) {
					continue;
				}
				Commons.PartySelector.Data.Party	p = new Commons.PartySelector.Data.Party();
				PartyEdit.SetPartySelectorPartyData(p, item);
				psData.parties.Add(p);
			}
			partySelector.AddAssets(loader, psData, battleData.lastPartyIndex);

			loader.Add("common_bg/common_bg_7");
			foreach(BattlePartyData b in battleData.parties) {
				foreach(BattleCharaData c in b.charas) {
					// Characters with mid 0 are skipped, so no icon is requested for them.
					if(c.mid != 0) {
						iconAsset.AddLoadMasterId(c.mid);
					}
				}
			}
			loader.Load();
		}

		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
			OnShowReady();
		}

		public override void OnActive()
		{
			MonoSingleton<SceneManager>.instance.HideHeader();
			bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_7", "bg") as Texture2D;
			if (reloadTrounament) {
				ReloadTournament();
				return;
			}
			mainPanel.SetActive(true);
			partySelector.OnLoadAssets(loader, psData);
			// From day 6 on, only the round sprite shows: rank when decide_flg is 1, final
			// otherwise. Days 4 and 5 show round 2, or repechage for consolation entries, with a
			// day sprite counted from 1 (day 5 gives _day_2). Days up to 3 show round 1 with the
			// day itself.
			if (tdata.day >= 6) {
				daySprite.gameObject.SetActive(false);
				if (tdata.my_status.decide_flg == 1) {
					roundSprite.spriteName = "tournament_text_rank";
				} else {
					roundSprite.spriteName = "tournament_text_final";
				}
			} else {
				if (tdata.day > 3) {
					daySprite.gameObject.SetActive(true);
					if (tdata.my_status.type == ENTRYTYPE.CONSOLATION) {
						roundSprite.spriteName = "tournament_text_repechage";
					} else {
						roundSprite.spriteName = "tournament_text_round_2";
					}
					daySprite.spriteName = "tournament_text_day_" + (tdata.day - 3);
				} else {
					daySprite.gameObject.SetActive(true);
					roundSprite.spriteName = "tournament_text_round_1";
					daySprite.spriteName = "tournament_text_day_" + tdata.day;
				}
			}
			// The sprites are resized to their new images before the table is repositioned, so the
			// row is laid out for the chosen names.
			roundSprite.MakePixelPerfect();
			daySprite.MakePixelPerfect();
			roundTable.Reposition();
		}

		public void OnPressBattle()
		{
			// Nothing happens when the selected index has no party or its pid is 0.
			PartyData.Party party = dataparties.Get(partySelector.CurrentIndex);
			if (party != null && party.pid != 0) {
				ExecuteBattle(party.pid);
			}
		}

		public override void OnBattleFinished()
		{
			// With an event bonus, the popup assets are loaded behind the mask first, and
			// StartResult is handed to the popup as its callback; otherwise the result opens at
			// once.
			if (execData.evbonus != null) {
				maskPanel.SetActive(true);
				EventDelegate.Set(loader.onLoad, OnLoadEventAsset);
				loader.Clear();
				eventPopup.AddAssets(loader, execData.evbonus);
				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
				loader.Load();
			} else {
				StartResult();
			}
		}

		public void OnLoadEventAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
			eventPopup.OnLoadAssets(loader, execData.evbonus);
			eventPopup.Show(StartResult, execData.evbonus);
		}

		private void StartResult()
		{
			// The selected party is matched by pid against the confirm response's parties; without
			// a match, no result is shown and the mask stays off.
			PartyData.Party party = dataparties.Get(partySelector.CurrentIndex);
			if (party != null && party.pid != 0) {
				BattlePartyData battleParty = null;;
				foreach (var item in battleData.parties) {
					if (item.pid == party.pid) {
						battleParty = item;
						break;
					}
				}
				if (battleParty != null) {
					maskPanel.SetActive(true);
					BattleResult.BootParam param = new BattleResult.BootParam();
					param.win = execData.result.win != 0;
					param.resultType = execData.battle.resultType;
					param.navi_id = tdata.navi_id;
					param.direction = execData.battle;
					param.enemyInfo = execData.battle.enemyInfo;
					param.result = execData.result.result;
					param.userInfo = execData.result.userInfo;
					param.charaInfos = execData.result.charaInfos;
					param.party = battleParty;
					// This panel stays hidden while the result shows and is reactivated in
					// OnResultCallback.
					gameObject.SetActive(false);
					battleResult.Show(param, OnResultCallback, bgTexture.mainTexture as Texture2D);
				}
			}
		}

		private void OnResultCallback()
		{
			gameObject.SetActive(true);
			maskPanel.SetActive(false);
			GetTournamentData();
		}

		public override void OnTournamentData()
		{
			// Restores the header and footer, closes the result screen and switches to the home
			// content.
			MonoSingleton<SceneManager>.instance.ShowHeader();
			MonoSingleton<SceneManager>.instance.ShowFooter();
			battleResult.Hide();
			SetContent(CONTENT.HOME);
		}

		public void OnPressReturn()
		{
			SetContent(CONTENT.HOME);
		}

		public void OnPressChange()
		{
			partySelector.OnTapSwitch();
		}

		private void OnTapCharSkills(bool isDown, Commons.PartySelector.Data.Char data)
		{
			// Pressing a character shows its abilities and skills; releasing hides the panel
			// again.
			if (isDown) {
				skillPanel.Show(data.abilis, data.skills);
			} else {
				skillPanel.Hide();
			}
		}

		private void OnCloseSkillPanel()
		{
			partySelector.ResetSkillsSelected();
		}

		private void OnTapAccessory(int mid, string eid, int pid, int pos)
		{
			// Accessory and character taps open a detail scene only for an id that is neither
			// empty nor "0".
			if (!String.IsNullOrEmpty (eid) && eid != "0") {
				AcceDetail.BootParam param = new AcceDetail.BootParam ();
				param.eid = eid;
				MonoSingleton<SceneManager>.instance.AddScene (SceneId.AcceDetail, param);
			}
		}
		private void OnTapCharacter(int mid, string cid)
		{
			if (!String.IsNullOrEmpty(cid) && cid != "0") {
				CharacterDetailData.BootParam param = new CharacterDetailData.BootParam ();
				param.mid = mid;
				param.cid = cid;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
			}
		}
		public void OnChangeCharacterAbility(object obj)
		{
			CharacterDetailData.Detail this_chara = obj as CharacterDetailData.Detail;
			if (this_chara != null) {
				partySelector.ChangeCharacterAbility (this_chara);
			}
		}
	}
}
