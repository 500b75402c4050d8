/*
 * Drives a party-editing screen: it fetches every party from the server, loads the artwork they
 * need, and shows them in a scrolling selector. Editing one party follows a fixed chain: request
 * the card list, open the character picker, send the chosen line-up, reload that party's assets,
 * then refresh the selector. Each server call shows a connecting overlay, which is hidden only
 * once the matching response or asset load finishes. A pack party passed in at scene start skips
 * the picker once and submits its preset line-up directly. In tutorial mode, other endpoints are
 * used and a step-by-step guide walks through the edit.
 */
using System.Collections.Generic;
using UnityEngine;

public class PartyEdit : PopupParentInterface
{
	[SerializeField]
	AssetBundleLoader loader;

	[SerializeField]
	GameObject main;

	[SerializeField]
	Commons.PartySelector partySelector;

	[SerializeField]
	PartyEditSkillPanel skillPanel;

	[SerializeField]
	PartyEditCharSelect charSelect;

	[SerializeField]
	PartyNameEdit nameEdit;

	[SerializeField]
	GameObject notMaxMember;

	[SerializeField]
	UILabel _partyname;

	[SerializeField]
	Commons.LongTap mainPartyBtn;

	[SerializeField]
	Commons.LongTap dfnsPartyBtn;

	[SerializeField]
	UITexture bgTexture;

	[SerializeField]
	SpineUtility spine;

	[SerializeField]
	TutorialGuide tutorialGuide;

	[SerializeField]
	GameObject editBtn;

	[SerializeField]
	GameObject popupCancel;

	[SerializeField]
	Commons.LongTap expandBtn;

	[SerializeField]
	UILabel editBtnLabel;

	/// <summary>
	/// Party list from the server, indexed the same way as partySelector.CurrentIndex; Get and Set
	/// both take that zero-based index.
	/// </summary>
	PartyData.Parties dataparties;
	/// <summary>
	/// Selector view of the non-empty parties, rebuilt on every full party fetch.
	/// </summary>
	Commons.PartySelector.Data psData;
	/// <summary>
	/// Selector entry for the current party, filled in OnReceivePartySetup and applied in
	/// OnLoadUpdateAsset once its assets have loaded.
	/// </summary>
	Commons.PartySelector.Data.Party psPartyData;

	/// <summary>
	/// Preset line-up passed in at scene start; it is non-null only until one setup response has
	/// been handled.
	/// </summary>
	PartyData.PackParty packParty;
	const string bgSpineAssetName = "common_bg/spine/common";


	void Awake()
	{
		dataparties = new PartyData.Parties();

		// The screen stays hidden until OnLoadAsset runs, so nothing appears before its textures
		// are ready.
		main.gameObject.SetActive(false);

		// キャラ選択のコールバック設定
		charSelect.onSelectCharacters = OnSelectCharacters;
		charSelect.onSelect = OnSelectChar;
		charSelect.onClose = OnCloseCharacterSelect;
		partySelector.onChange = OnChangeParty;
		partySelector.onTapCharSkills = OnTapCharSkills;
		partySelector.onTapAccessary = OnTapAccessory;
		partySelector.onTapCharacter = OnTapCharacter;

		skillPanel.onClose = OnCloseSkillPanel;
	}

	public void OnStartScene( object param )
	{
		// A parameter of any other type, or none, leaves packParty null, and the screen then runs
		// a normal edit.
		packParty = param as PartyData.PackParty;

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		if( MonoSingleton<ProtocolManager>.instance.isTutorial ){
			MonoSingleton<SceneManager>.instance.HideFooter( true );
			// Tutorial accounts read their parties from a separate endpoint.
			service.url = "tutorial/party/";
		}
		else{
			service.url = "party/";
		}
		service.onRecieveResponse += OnReceivePartyEdit;
		service.isLoading = false;
		ProtocolManager.Request( service );

		// The overlay stays up through the asset load and is hidden at the end of OnLoadAsset.
		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT );
	}

	/// <summary>
	/// Copies one server party into a selector entry, replacing its previous character list.
	/// </summary>
	public static void SetPartySelectorPartyData (Commons.PartySelector.Data.Party p, PartyData.Party pdata)
	{

		p.pid   = pdata.pid;
		p.name  = pdata.name;
		p.bpt   = pdata.bpt;
		// Clearing first lets the same entry be refilled after a setup response without
		// duplicating characters.
		p.chars.Clear();
		foreach( PartyData.Char c in pdata.chars ) {
			Commons.PartySelector.Data.Char ch = new Commons.PartySelector.Data.Char();
			MasterData.Character mac = MonoSingleton<DataManager>.instance.GetCharacter( c.mid );
			// If the master data has no such character, the entry keeps its default fields but is
			// still added, so later slots keep their positions.
			if( mac != null )
			{
				ch.cid         = c.cid;
				ch.mid         = (int)c.mid;
				ch.name        = mac.name;
				ch.level       = c.level;
				ch.attr        = c.attr;
				ch.rarity      = c.rare;
				ch.awake       = c.cawake;
				ch.hp          = c.hp;
				ch.atk         = c.offense;
				ch.def         = c.defense;
				ch.agi         = c.agility;
				ch.abilis      = c.pskills;
				ch.skills      = c.skills;
				ch.acceEId     = c.eid;
				ch.acceAwake   = c.acceAwake;
			}
			ch.acce        = c.acce;
			p.chars.Add(ch);
		}
	}

	public void OnReceivePartyEdit( ProtocolService.ProtocolServiceBase service )
	{
		IDictionary<string, object> dic = service.responseObject.param;

		// Clearing drops assets queued by an earlier fetch, because a reload after expanding
		// parties runs this method again.
		loader.Clear();

		// 各パーティの情報を取得(キャラIDやスキルなど)
		dataparties.Init( loader, dic, 5, null );
		expandBtn.isEnabled     = dataparties.isEnableExpandParty;

		psData = new Commons.PartySelector.Data();
		foreach ( PartyData.Party p in dataparties.parties ) {
			// Empty parties are left out of the selector, so psData can hold fewer entries than
			// dataparties.
			if( p.is_empty ) continue;
			Commons.PartySelector.Data.Party pts = new Commons.PartySelector.Data.Party();
			SetPartySelectorPartyData(pts, p);
			psData.parties.Add(pts);
		}
		// Only the asset names are queued here; the selector gets its data again in OnLoadAsset,
		// after loading.
		partySelector.AddAssets( loader, psData );

		loader.Add("common_bg/common_bg_9");
		loader.Add(bgSpineAssetName);

		if ( MonoSingleton<ProtocolManager>.instance.isTutorial ){
			object tutorialScripted;
			if ( dic.TryGetValue("tutorial", out tutorialScripted) ){
				tutorialGuide.LoadCharScenario(tutorialScripted as IDictionary<string, object>);
			}
			tutorialGuide.AddAssets(loader);
		}

		if ( packParty != null ){
			packParty.AddAsset( loader );
			// With a pack party, the edit button commits the preset instead of opening the picker,
			// so it gets a different label.
			editBtnLabel.text = Localization.Get("CMN_DECISION");
		}

		// Set replaces any earlier onLoad handler, so only OnLoadAsset runs when this batch
		// finishes.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load();
	}

	public void OnLoadAsset()
	{
		bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_9", "bg.png") as Texture2D;

		// The background animation is built only once, because a party reload runs this method
		// again.
		if( !spine.created )
		{
			spine.Create( SpineUtility.Load(new SpineUtility.SpineAssetDirect(bgSpineAssetName, "motion"), loader), "UIback");
		}

		main.gameObject.SetActive(true);

		partySelector.OnLoadAssets( loader, psData );

		if( MonoSingleton<ProtocolManager>.instance.isTutorial ){
			tutorialGuide.OnLoadAssets(loader);
			tutorialGuide.mainNaviHandler = TutorialNavi;
			tutorialGuide.gameObject.SetActive(true);
			TutorialNavi();
		}

		// The pack party's caution alert opens on top as soon as the screen is shown.
		if( packParty != null ){
			Alert.cautionTitle = packParty.caution_title;
			Alert.cautionDesc = packParty.caution_desc;
			MonoSingleton<SceneManager>.instance.AddScene( SceneId.Alert );
		}

		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	/// <summary>
	/// Each call moves the tutorial on one step and passes itself back as the continuation, so the
	/// guide goes on to the next step when the player finishes the current one.
	/// </summary>
	void TutorialNavi()
	{
		CharacterIcon icon;
		AccessoryIcon acc;
		PartyDragCharacter drgChar;
		List<TutorialGuide.UIParts> uiParts;
		// For example, step 3 guides dragging the second character icon onto slot 1, and only that
		// slot accepts the drop.
		switch( tutorialGuide.NextStep() )
		{
		case 0:
			tutorialGuide.CharNavigate( tutorialGuide.GetCharScenario(0), TutorialNavi );
			break;

		case 1:
			uiParts = new List<TutorialGuide.UIParts>{
				new TutorialGuide.UIParts( editBtn, null, null )
			};
			tutorialGuide.UINavigate( uiParts, TutorialNavi );
			break;
		
		case 2:
			icon = charSelect.GetCharIcon(0);
			drgChar = charSelect.GetDragCharacter();
			drgChar.SetOnlyActiveTarget(0);

			// With no icon at this position, the call recurses and skips straight to the next
			// step.
			if(icon==null) TutorialNavi();
			else{
				// The long tap is turned off so the player can only drag the icon during this
				// step.
				icon.disableLongTap = true;
				uiParts = new List<TutorialGuide.UIParts>{
					new TutorialGuide.UIParts(icon.gameObject, drgChar.gameObject, null)
				};
				tutorialGuide.UINavigate( uiParts, TutorialNavi );
			}
			break;

		case 3:
			icon = charSelect.GetCharIcon(1);
			drgChar = charSelect.GetDragCharacter();
			drgChar.SetOnlyActiveTarget(1);

			if(icon==null) TutorialNavi();
			else{
				icon.disableLongTap = true;
				uiParts = new List<TutorialGuide.UIParts>{
					new TutorialGuide.UIParts(icon.gameObject, drgChar.gameObject, null)
				};
				tutorialGuide.UINavigate( uiParts, TutorialNavi );
			}
			break;

		case 4:
			icon = charSelect.GetCharIcon(2);
			drgChar = charSelect.GetDragCharacter();
			drgChar.SetOnlyActiveTarget(2);

			if(icon==null) TutorialNavi();
			else{
				icon.disableLongTap = true;
				uiParts = new List<TutorialGuide.UIParts>{
					new TutorialGuide.UIParts(icon.gameObject, drgChar.gameObject, null)
				};
				tutorialGuide.UINavigate( uiParts, TutorialNavi );
			}
			break;

		case 5:
			uiParts = new List<TutorialGuide.UIParts>{
				new TutorialGuide.UIParts( charSelect.okButtonObj, null, null )
			};
			tutorialGuide.UINavigate( uiParts, TutorialNavi );
			break;

		case 6:
			tutorialGuide.CharNavigate( tutorialGuide.GetCharScenario(1), TutorialNavi );
			break;

		case 7:
			acc = charSelect.GetAcceIcon(0);
			PartyDragAccessory drgAcce = charSelect.GetDragAccessory();
			drgAcce.SetOnlyActiveTarget(0);

			if(acc==null) TutorialNavi();
			else{
				uiParts = new List<TutorialGuide.UIParts>{
					new TutorialGuide.UIParts(acc.gameObject, drgAcce.gameObject, null)
				};
				tutorialGuide.UINavigate( uiParts, TutorialNavi );
			}
			break;

		case 8:
			uiParts = new List<TutorialGuide.UIParts>{
				new TutorialGuide.UIParts( charSelect.okButtonObj, null, null )
			};
			tutorialGuide.UINavigate( uiParts, TutorialNavi );
			break;

		case 9:
			uiParts = new List<TutorialGuide.UIParts>{
				new TutorialGuide.UIParts( charSelect.confirmOkButtonObj, null, null )
			};
			tutorialGuide.UINavigate( uiParts, TutorialNavi );
			break;

		case 10:
			// No continuation is passed here, so the next step waits for a call from elsewhere,
			// for example OnSelectCharacters.
			tutorialGuide.ResetUI();
			break;

		case 11:
			tutorialGuide.CharNavigate( tutorialGuide.GetCharScenario(2), TutorialNavi );
			break;

		case 12:
			// チュートリアル後の動作があれば
			MonoSingleton<SceneManager>.instance.SendMessageAll("OnFinishedTutorialScene", this);
			break;
		}
	}

	// パーティスクロール終了(パーティ切り替え時)
	void OnChangeParty(int index, Commons.PartySelector.Data.Party data)
	{
		// The selector's current index is used rather than the index argument, so the lookup
		// matches every other handler in this class.
		PartyData.Party party = dataparties.Get(partySelector.CurrentIndex);

		if (party != null){
			// 空パーティはボタン非表示
			if (party.is_charaEmpty) {
				mainPartyBtn.gameObject.SetActive(false);
				dfnsPartyBtn.gameObject.SetActive(false);
			} else {
				// メインパーティなら有効にしない.
				if (party.is_main) {
					mainPartyBtn.gameObject.SetActive(true);
					mainPartyBtn.isEnabled = false;
				} else {
					mainPartyBtn.gameObject.SetActive(true);
					mainPartyBtn.isEnabled = true;
				}
				if (party.is_defense) {
					dfnsPartyBtn.gameObject.SetActive(true);
					dfnsPartyBtn.isEnabled = false;
				} else {
					dfnsPartyBtn.gameObject.SetActive(true);
					dfnsPartyBtn.isEnabled = true;
				}
			}
			// パーティ名変更
			_partyname.text = party.GetName();
		}
	}

	// キャラクターのスキルボタン
	void OnTapCharSkills( bool isDown, Commons.PartySelector.Data.Char data )
	{
		if( isDown ) {
			skillPanel.Show(data.abilis, data.skills);
		} else {
			skillPanel.Hide();
		}
	}

	// アクセサリー
	void OnTapAccessory( int mid, string eid, int pid, int pos )
	{
		// An eid of "0" means that no accessory is equipped, so tapping such a slot opens nothing.
		if(!string.IsNullOrEmpty(eid) && eid != "0"){
			AcceDetail.BootParam param = new AcceDetail.BootParam();
			param.eid = eid;
			param.parent = this;
			MonoSingleton<SceneManager>.instance.AddScene( SceneId.AcceDetail, param );
		}
	}

	// キャラクター
	void OnTapCharacter( int mid, string cid )
	{
		// A cid of "0" marks an empty slot.
		if(!string.IsNullOrEmpty(cid) && cid != "0"){
			CharacterDetailData.BootParam param = new CharacterDetailData.BootParam();
			param.mid = mid;
			param.cid = cid;
			MonoSingleton<SceneManager>.instance.AddScene( SceneId.CharacterDetail, param );
		}
	}

	/// <summary>
	/// Called from outside this class with a detail object; anything that isn't
	/// CharacterDetailData.Detail is ignored.
	/// </summary>
	public void OnChangeCharacterAbility( object obj )
	{
		CharacterDetailData.Detail detail = obj as CharacterDetailData.Detail;
		if(detail != null){
			partySelector.ChangeCharacterAbility(detail);
		}
	}

	// スキル選択モード終了(スキルパネルOFF)
	void OnCloseSkillPanel()
	{
		partySelector.ResetSkillsSelected();
	}

	public void OnClickReturn()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene( SceneId.Party );
	}


	// パーティ選択画面へ
	public void OnClickEditButton()
	{
		// The server counts parties from 1 and the selector from 0, so the current index is
		// shifted by one.
		int index = partySelector.CurrentIndex + 1;

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		// A pack party goes straight to setup with its preset ids, and the response is handled
		// like a normal line-up submission.
		if (packParty != null) {
			service.url = "party/setup/all/";
			service.request.param.Add("pid", index);
			service.request.param.Add("cids", packParty.cids);
			service.request.param.Add("eids", packParty.eids);
			service.onRecieveResponse += OnReceivePartySetup;
		} else {
			service.url = MonoSingleton<ProtocolManager>.instance.isTutorial ? "tutorial/party/cardlist/" : "party/cardlist/" ;
			service.request.param.Add("pid", index);
			service.onRecieveResponse += OnReceivePartyCharList;
		}
		service.isLoading = false;
		ProtocolManager.Request( service );

		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT );
	}

	public void OnReceivePartyCharList( ProtocolService.ProtocolServiceBase service )
	{
		MonoSingleton<SceneManager>.instance.HideLoading();

		PartyData.Party party = dataparties.Get(partySelector.CurrentIndex);
		// Map from character id to the current party member; it is used to mark which listed cards
		// already sit in a slot.
		var dicMyChars = party.GetCharMap();
		IDictionary<string, object> dic = service.responseObject.param;

		// Limits stay at 0 when the response leaves them out.
		int maxMemberCount = 0;
		int maxAccessoryCount = 0;
		List<PartyData.ListChar> listChars = new List<PartyData.ListChar>();
		List<AcceEquipData.Accessory> listAccessory = new List<AcceEquipData.Accessory>();
		Dictionary<string, PartyData.Char> partyChars = new Dictionary<string, PartyData.Char>();

		object outValue;
		if( dic.TryGetValue("chars", out outValue) ) {
			foreach( object d in (outValue as object[]) ) {
				PartyData.ListChar c = new PartyData.ListChar( d as IDictionary<string, object> );
				PartyData.Char partyCh;
				if( dicMyChars.TryGetValue(c.cid, out partyCh) ) {
					// select holds the slot index of a character already in the party.
					c.select = partyCh.index;
					if (!string.IsNullOrEmpty(partyCh.eid) && partyCh.eid != "0"){
						// Only equipped accessories are recorded, keyed by eid, so the equipment
						// list below can show which member wears each one.
						partyChars.Add(partyCh.eid, partyCh);
					}
				}
				listChars.Add(c);
			}
		}
		if( dic.TryGetValue("max", out outValue) ) {
			maxMemberCount = int.Parse(outValue.ToString());
		}
		if( dic.TryGetValue("equipments", out outValue) ) {
			foreach( object d in (outValue as object[]) ) {
				AcceEquipData.Accessory ae = new AcceEquipData.Accessory( d as IDictionary<string, object> );
				PartyData.Char partyCh;
				if( partyChars.TryGetValue(ae.eid, out partyCh) ) {
					ae.select = partyCh.index;
				}
				listAccessory.Add(ae);
			}
		}
		if( dic.TryGetValue("maxequipments", out outValue) ) {
			maxAccessoryCount = int.Parse(outValue.ToString());
		}

		charSelect.onFinishedShow = OnFinishedShow;
		// The picker also receives the one-based party id.
		charSelect.Show( partySelector.CurrentIndex+1, listChars, listAccessory, maxMemberCount, maxAccessoryCount );
	}

	void OnFinishedShow()
	{
		if( MonoSingleton<ProtocolManager>.instance.isTutorial ){
			tutorialGuide.FinishedStep();
		}
	}

	void OnCloseCharacterSelect()
	{
		if( MonoSingleton<ProtocolManager>.instance.isTutorial ){
			tutorialGuide.FinishedStep();
		}
	}

	// キャラクター選択
	void OnSelectCharacters( List<CharacterIcon.Data> chars, List<AcceEquipData.Accessory> accs )
	{
		if (MonoSingleton<ProtocolManager>.instance.isTutorial){
			// In the tutorial, this confirmation itself counts as the next guided step.
			TutorialNavi();
		}

		int index = partySelector.CurrentIndex + 1;
		List<string> cids = new List<string>();
		List<string> eids = new List<string>();
		int numChars = 0;
		foreach( CharacterIcon.Data cd in chars ) {
			if( cd != null ) {
				cids.Add( cd.cid );
				++numChars;
			}
			else {
				// "0" keeps the empty slot's position in the list, so the server can match each id
				// to its slot. For example, [A, null, B] becomes ["A", "0", "B"] with numChars 2.
				cids.Add( "0" );
			}
		}
		foreach( AcceEquipData.Accessory ad in accs ) {
			eids.Add( ad == null ? "0" : ad.eid );
		}

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = MonoSingleton<ProtocolManager>.instance.isTutorial ? "tutorial/party/setup/all/" : "party/setup/all/";
		service.request.param.Add("pid", index);
		service.request.param.Add("cids", cids);
		service.request.param.Add("eids", eids);
		service.onRecieveResponse += OnReceivePartySetup;
		service.isLoading = false;
		ProtocolManager.Request( service );

		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT );

		// ５キャラ選んでない場合は表示
		if (numChars < 5 && !MonoSingleton<ProtocolManager>.instance.isTutorial) {
			notMaxMember.SetActive(true);
		}
	}

	// キャラクター選択
	void OnSelectChar()
	{
		if (MonoSingleton<ProtocolManager>.instance.isTutorial){
			tutorialGuide.FinishedStep();
		}
	}

	public void OnReceivePartySetup( ProtocolService.ProtocolServiceBase service )
	{
		IDictionary<string, object> dic = service.responseObject.param;

		loader.Clear();

		object outValue;
		// When the server returns a message, it means the setup was rejected. The alert is shown
		// and nothing is updated. Loading is hidden here, because OnLoadUpdateAsset
		// never runs on this path.
		if( dic.TryGetValue("message", out outValue) ) {
			MonoSingleton<SceneManager>.instance.HideLoading();
			Alert.cautionDesc = outValue.ToString();
			MonoSingleton<SceneManager>.instance.AddScene( SceneId.Alert );
			return;
		}

		// Only the current party is rebuilt; the other parties keep the data from the last full
		// fetch.
		if( dic.TryGetValue("party", out outValue) ) {
			PartyData.Party newParty = new PartyData.Party(loader, outValue as IDictionary<string, object>, null);
			dataparties.Set(partySelector.CurrentIndex, newParty);
			psPartyData = partySelector.GetCurrentPartyData();
			SetPartySelectorPartyData(psPartyData, newParty);
			// The new party's assets are queued on the cleared loader, and the selector is updated
			// after they load.
			partySelector.AddPartyAssets(loader, psPartyData);
		}
		if ( packParty != null ){
			// The pack party's description is shown as an alert, followed on a new line by the
			// manual description when there is one.
			Alert.cautionDesc = packParty.desc;
			if(!string.IsNullOrEmpty(packParty.manual_desc))
			{
				Alert.cautionDesc = Alert.cautionDesc + System.Environment.NewLine + packParty.manual_desc;
			}
			MonoSingleton<SceneManager>.instance.AddScene( SceneId.Alert );
			// Clearing the pack party makes later edits use the normal character picker.
			packParty = null;
			editBtnLabel.text = Localization.Get("PARTY_MAKE_UP");
		}
		// The update is applied only after the new party's assets have loaded.
		EventDelegate.Set(loader.onLoad, OnLoadUpdateAsset);
		loader.Load();
	}

	public void OnLoadUpdateAsset()
	{
		// Applies the entry saved in OnReceivePartySetup, then closes the picker.
		partySelector.SetCurrentPartyData(loader, psPartyData);
		charSelect.Hide();
		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	public void OnTapPartyName()
	{
		int index = partySelector.CurrentIndex + 1;
		// nameEdit receives the one-based party id and the current name.
		nameEdit.Show(OnNameEditFinished, index, _partyname.text, 0);
	}

	void OnNameEditFinished( object obj )
	{
		// Any result other than "ok" leaves the name unchanged; only the local copy and the label
		// are updated here.
		if( obj.ToString() == "ok" ) {
			PartyData.Party party = dataparties.Get(partySelector.CurrentIndex);
			party.name = nameEdit.pname;
			_partyname.text = nameEdit.pname;
		}
	}

	// メインパーティに設定
	public void OnTapMainPartyButton()
	{
		// The server's own party id is sent here, not the selector index plus one.
		PartyData.Party p = dataparties.Get(partySelector.CurrentIndex);
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "party/setmain/";
		service.onRecieveResponse += OnReceivePartySetMain;
		service.request.param.Add("pid", p.pid);
		service.isLoading = false;
		ProtocolManager.Request( service );

		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT );
	}

	// 救援パーティに設定
	public void OnTapDefensePartyButton()
	{
		PartyData.Party p = dataparties.Get(partySelector.CurrentIndex);
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "party/setdefense/";
		service.onRecieveResponse += OnReceivePartySetDefense;
		service.request.param.Add("pid", p.pid);
		service.isLoading = false;
		ProtocolManager.Request( service );

		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT );
	}

	public void OnTapPartyExpand()
	{
		PartyExpandLimit.BootParam param = new PartyExpandLimit.BootParam();
		// When the expansion scene finishes, every party is fetched again so new slots appear.
		param.onFinish = OnRelodeParties;
		MonoSingleton<SceneManager>.instance.AddScene( SceneId.PartyExpandLimit, param );
	}

	// パーティ情報再取得.
	public void OnRelodeParties()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		// The reload always uses the non-tutorial endpoint and runs the full fetch and asset load
		// again.
		service.url = "party/";
		service.onRecieveResponse += OnReceivePartyEdit;
		service.isLoading = false;
		ProtocolManager.Request( service );

		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT );
	}

	public void OnReceivePartySetMain( ProtocolService.ProtocolServiceBase service )
	{
		// The button is greyed out because the current party is now the main one.
		mainPartyBtn.gameObject.SetActive(true);
		mainPartyBtn.isEnabled = false;

		IDictionary<string, object> dic = service.responseObject.param;
		object outValue;
		// If the response has no pid, 0 is passed to UpdateMainParty.
		int pid = 0;
		if( dic.TryGetValue("pid", out outValue) ) {
			pid = int.Parse(outValue.ToString());
		}
		dataparties.UpdateMainParty(pid);
		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	public void OnReceivePartySetDefense( ProtocolService.ProtocolServiceBase service )
	{
		// The button is greyed out because the current party is now the defense party.
		dfnsPartyBtn.gameObject.SetActive(true);
		dfnsPartyBtn.isEnabled = false;
		IDictionary<string, object> dic = service.responseObject.param;
		object outValue;
		// If the response has no pid, 0 is passed to UpdateDefenseParty.
		int pid = 0;
		if( dic.TryGetValue("pid", out outValue) ) {
			pid = int.Parse(outValue.ToString());
		}
		dataparties.UpdateDefenseParty(pid);
		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	/// <summary>
	/// Hides the warning that OnSelectCharacters shows when fewer than five characters were chosen.
	/// </summary>
	public void HideNonMaxPopup()
	{
		notMaxMember.SetActive(false);
	}
}
