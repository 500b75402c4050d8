/*
 * Runs a party-editing scene. The battalion comes from the boot parameter, or from a
 * "party/battalion/" request when there is none; its non-empty parties become selector data, and
 * their assets are loaded before the main view is shown. Editing fetches the owned characters and
 * equipment and marks what the current party already uses. A submitted selection is checked
 * against the other parties and sent to "party/setup/all/", and the returned party replaces the
 * current one and reloads its assets. The shared loader is cleared before each batch, and a party
 * pid is always the selector's CurrentIndex plus one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using Commons;

public class PartyPn : MonoBehaviour
{
	//inspecter
	[SerializeField] protected AssetBundleLoader loader = null;
	[SerializeField] protected GameObject main = null;
	[SerializeField] PartySelector partySelector;
	[SerializeField] private PartyEditSkillPanel skillPanel = null;

	//UI
	[SerializeField] protected UILabel partyName;
	[SerializeField] protected PartyEditCharSelect charSelect;
	[SerializeField] protected PartyNameEdit nameEdit;
	[SerializeField] private GameObject notMaxMember;
	[SerializeField] private PartyEditLoader partyLoader;

	private PartyPnBootParam bootParam;
	private PartyBnData.PartyBattalion battalion;
	/// <summary>
	/// One-based party id; LoadStart converts it to a zero-based selector index.
	/// </summary>
	private int selectPid;
	private PartySelector.Data psData;
	/// <summary>
	/// Holds the selector entry between the setup response and OnLoadUpdateAsset, which applies the
	/// loaded assets to it.
	/// </summary>
	private PartySelector.Data.Party psPartyData;

	void Awake()
	{
		// The main view stays hidden until OnLoadAsset runs, after assets are loaded.
		main.gameObject.SetActive(false);
		charSelect.onSelectCharacters = this.OnSelectCharacters;
		this.partySelector.onChange = this.OnChangeParty;
		this.partySelector.onTapCharSkills = this.OnTapCharSkills;
		this.partySelector.onTapAccessary = this.OnTapAccessory;
		this.skillPanel.onClose = this.OnCloseSkillPanel;
	}

	public void OnStartScene(object param)
	{
		this.loader.Clear();
		this.bootParam = param as PartyPnBootParam;
		// A call with no PartyPnBootParam, or a parameter of another type, takes the request path
		// and builds the boot data from the response.
		if (bootParam == null)
		{
			//Debug用
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "party/battalion/";
			service.onRecieveResponse += this.OnReceiveDebug;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton< SceneManager >.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}
		else
		{
			this.LoadStart();
		}
	}

	void OnReceiveDebug(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> source = service.responseObject.param;

		CharacterIconAsset iconAsset = new CharacterIconAsset(loader);
		PartyBnData resData = new PartyBnData(loader, source, iconAsset);
		// Takes the first battalion in the response and starts on party 1.
		this.bootParam = new PartyPnBootParam()
		{
			battalion = resData.bnParties[0],
			selectPid = 1
		};
		this.LoadStart();
	}

	private void LoadStart()
	{
		//show loading
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);

		//load start
		battalion = bootParam.battalion;
		selectPid = bootParam.selectPid;

		psData = new PartySelector.Data();
		foreach (PartyData.Party party in battalion.party.parties)
		{
			// Empty parties get no selector entry.
			if (party.is_empty)
			{
				continue;
			}
			PartySelector.Data.Party psParty = new PartySelector.Data.Party();
			PartyEdit.SetPartySelectorPartyData(psParty, party);
			psData.parties.Add(psParty);
		}

		// Converts the one-based pid to an index, e.g. selectPid 2 becomes selector index 1.
		partySelector.AddAssets(loader, psData, selectPid - 1);
		loader.Load();
	}

	public void OnLoadAsset()
	{
		main.gameObject.SetActive(true);
		partySelector.OnLoadAssets(loader, psData);        //関連付け
		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	private void OnChangeParty(int index, PartySelector.Data.Party data)
	{
		// Looks the party up through the selector's CurrentIndex, not the index argument; if no
		// party is found, the label keeps its old text.
		PartyData.Party currentParty = battalion.party.Get(partySelector.CurrentIndex);
		if (currentParty != null)
		{
			this.partyName.text = getPartyName(currentParty.pid);
		}
	}

	//スキルポップアップ関連
	private void OnTapCharSkills(bool isDown, PartySelector.Data.Char data)
	{
		// A press shows the skill panel and a release hides it, so the panel is only visible while
		// held.
		if (isDown)
		{
			this.skillPanel.Show(data.abilis, data.skills);
		}
		else
		{
			this.skillPanel.Hide();
		}
	}

	//装備詳細
	private void OnTapAccessory(int mid, string eid, int pid, int pos)
	{
		//「なし」だった場合、遷移しない
		if (!string.IsNullOrEmpty(eid) && eid != "0")
		{
			// Only the equipment id goes to the detail scene.
			AcceDetail.BootParam param = new AcceDetail.BootParam();
			param.eid = eid;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
		}
	}

	private void OnCloseSkillPanel()
	{
		this.partySelector.ResetSkillsSelected();
	}

	//---------------------------
	// ボタンイベント
	//---------------------------
	//閉じる
	public void OnClickReturn()
	{
		MonoSingleton<SceneManager>.instance.SendMessageAll("OnPartyEditClose", battalion);		//隊編成の通知をする (cid, statusの更新, etc)

		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.PartyPnEdit);
	}

	//---------------------------
	// キャラ選択
	//---------------------------
	//編集へ
	public void OnClickEditButton()
	{
		// Selector index 0 maps to pid 1.
		int currentPid = partySelector.CurrentIndex + 1; //pid取得

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "party/cardlist/";
		service.request.param.Add("pgid", battalion.pgid);
		service.request.param.Add("pid", currentPid);
		service.onRecieveResponse += this.OnReceivePartyCharList;
		// The indicator is shown manually on the next line and hidden when OnReceivePartyCharList
		// runs.
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceivePartyCharList(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading();

		// The character map is keyed by cid and is used to mark characters already in this party.
		PartyData.Party currentParty = battalion.party.Get(partySelector.CurrentIndex);
		Dictionary<string, PartyData.Char> currentCharaMap = currentParty.GetCharMap();
		Dictionary<string, PartyData.Char> charaUsedEqp = new Dictionary<string, PartyData.Char>();

		IDictionary<string, object> source = service.responseObject.param;
		object value;
		int charsMax = 0;
		int equipsMax = 0;
		List<PartyData.ListChar> charList = new List<PartyData.ListChar>();
		List<AcceEquipData.Accessory> eqpList = new List<AcceEquipData.Accessory>();

		//所持キャラ情報
		if (source.TryGetValue("chars", out value))
		{
			foreach (object charParam in value as object[])
			{
				PartyData.ListChar listChar = new PartyData.ListChar(charParam as IDictionary<string, object>);

				PartyData.Char c;
				if (currentCharaMap.TryGetValue(listChar.cid, out c))
				{
					// A character in the current party gets its slot index, so the selection UI
					// can preselect it.
					listChar.select = c.index;
					//装備の登録
					if (!string.IsNullOrEmpty(c.eid) && c.eid != "0")
					{
						// Maps each equipped eid to its wearer; Dictionary.Add throws if two
						// members report the same eid.
						charaUsedEqp.Add(c.eid, c);
					}
				}
				charList.Add(listChar);
			}
		}

		if (source.TryGetValue("max", out value))
		{
			// Both maximums stay 0 when their key is missing; int.Parse throws on a non-numeric
			// value.
			charsMax = int.Parse(value.ToString());
		}

		//所持装備情報
		if (source.TryGetValue("equipments", out value))
		{
			foreach (object eqpParam in value as object[])
			{
				AcceEquipData.Accessory acce = new AcceEquipData.Accessory(eqpParam as IDictionary<string, object>);
				PartyData.Char c;

				if (charaUsedEqp.TryGetValue(acce.eid, out c))
				{
					// Equipment worn by a party member gets that member's slot index, matching the
					// character marking.
					acce.select = c.index;
				}
				eqpList.Add(acce);
			}
		}

		if (source.TryGetValue("maxequipments", out value))
		{
			equipsMax = int.Parse(value.ToString());
		}

		charSelect.Show(
				partySelector.CurrentIndex + 1,
				charList,
				eqpList,
				charsMax,
				equipsMax,
				this.partyLoader
			);
	}

	public void OnSelectCharacters(List<CharacterIcon.Data> chars, List<AcceEquipData.Accessory> accs)
	{
		int currentPid = partySelector.CurrentIndex + 1;

		// Checks every other party that exists and has a non-zero pid, so a character can belong
		// to only one party.
		for (int i = 0; i < PartyBnData.MAX_PN_PARTY_NUM; i++)
		{
			PartyData.Party party = this.battalion.party.Get(i);
			if (party == null || party.pid == 0)
			{
				continue;
			}
			if (currentPid == party.pid)
			{
				continue;
			}
			foreach (string cid in party.GetCharMap().Keys)
			{
				// Null entries are empty slots and never match.
				CharacterIcon.Data target =
					chars.FirstOrDefault(c => c != null && c.cid == cid);
				if (target != null)
				{
					string currentPid_Str = getPartyName(currentPid);
					string partyId_Str = getPartyName(party.pid);
					MasterData.Character mc = MonoSingleton<DataManager>.instance.GetCharacter(target.mid);
					// The message names the character, the party that already holds it and the
					// party being edited; the method returns without sending anything.
					Alert.cautionDesc = Localization.Format(
					  "PARTY_SAME_ERROR_FORMAT", mc == null ? string.Empty : mc.name, partyId_Str, currentPid_Str);
					MonoSingleton<SceneManager>.instance.AddScene(
					  SceneId.Alert);
					return;
				}
			}

			// Counts list entries, null slots included, against 5.
			if (chars.Count < 5)
			{
				//5人未満だったら、表示
				notMaxMember.SetActive(true);
			}
	}
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "party/setup/all/";

			List<string> charaIds = new List<string>();
			List<string> eqpIds = new List<string>();

			foreach (CharacterIcon.Data chara in chars)
			{
				// Empty slots are sent as "0", so each id keeps its slot position; equipment ids
				// follow the same rule.
				charaIds.Add(chara == null ? "0" : chara.cid);
			}

			foreach (AcceEquipData.Accessory eqp in accs)
			{
				eqpIds.Add(eqp == null ? "0" : eqp.eid);
			}

			service.request.param.Add("pgid", battalion.pgid);
			service.request.param.Add("pid", currentPid);
			service.request.param.Add("cids", charaIds);
			service.request.param.Add("eids", eqpIds);
			service.onRecieveResponse += this.OnReceivePartySetup;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}
	}

	public void OnReceivePartySetup(ProtocolService.ProtocolServiceBase service)
	{
		//エラーがなければ更新する
		IDictionary<string, object> source = service.responseObject.param;

		loader.Clear();                              //再度利用する為
		object value;                              //使い回し、まずはパーティから始める

		//エラーがあったら表示するだけ
		if (source.TryGetValue("message", out value))
		{
			// A server message takes priority: the loading indicator is hidden, the alert is shown
			// and no assets are loaded.
			Alert.cautionDesc = value.ToString();
			MonoSingleton<SceneManager>.instance.HideLoading();
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
			return;
		}
		if (source.TryGetValue("party", out value))
		{
			//パーティの更新
			PartyData.Party currentParty = new PartyData.Party(
					loader,
					value as IDictionary<string, object>
				);
			// The returned party replaces the battalion entry at the selector's current index, the
			// same slot the request's pid came from.
			this.battalion.party.Set(partySelector.CurrentIndex, currentParty);
			//登録してアセットも取得する
			psPartyData = partySelector.GetCurrentPartyData();
			PartyEdit.SetPartySelectorPartyData(psPartyData, currentParty);
			partySelector.AddPartyAssets(loader, psPartyData);
		}

		//ロード開始
		EventDelegate.Set(this.loader.onLoad, new EventDelegate.Callback(OnLoadUpdateAsset));
		// EventDelegate.Set replaces any earlier onLoad callbacks with OnLoadUpdateAsset. Without
		// a "party" key, the load still runs, and psPartyData keeps its previous value.
		loader.Load();
	}

	public void OnLoadUpdateAsset()
	{
		// Applies the freshly loaded assets to the updated entry, then closes character selection.
		partySelector.SetCurrentPartyData(loader, psPartyData);
		this.charSelect.Hide();
		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	public void HideNonMaxPopup()
	{
		// Hides the notice that OnSelectCharacters shows when fewer than 5 members are chosen.
		this.notMaxMember.SetActive(false);
	}

	private string getPartyName(int pid)
	{
		string partyId_Key = string.Empty;
		// Only pids 1 to 3 have localized names; any other pid yields an empty string.
		switch (pid)
		{
			case 1: partyId_Key = Localization.Get("PARTY_NAME_1"); break;
			case 2: partyId_Key = Localization.Get("PARTY_NAME_2"); break;
			case 3: partyId_Key = Localization.Get("PARTY_NAME_3"); break;
			default: break;
		}
		return partyId_Key;
	}
}
