/*
 * Lets the player pick one of their own parties for a multi-battle. Show requests the party list,
 * and OnReceiveProtocol rebuilds a PartySelector from the non-empty parties, queuing their
 * character icons and the selector's assets on one loader. OnLoadAsset then shows the popup and
 * hands the loaded assets to the selector. Taps on skills, accessories and characters inside the
 * selector open the skill panel or detail scenes, and OnPressSelect closes with the chosen party's
 * pid as a string.
 */
using UnityEngine;

namespace MultiBattle {
	/// <summary>
	/// 編成情報PANEL
	/// </summary>
	public class MultiBattlePopupParty : MultiBattlePopupBase {

		/// <summary>
		/// ローダー
		/// </summary>
		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private GameObject selectorContainer;
		[SerializeField]
		private GameObject selectorPrefab;

		[SerializeField] private UILabel partyNo;

		[SerializeField]
		private PartyEditSkillPanel skillPanel;

		/// <summary>
		/// アイコン
		/// </summary>
		private CharacterIconAsset iconAsset = null;

		private Commons.PartySelector.Data psData;
		private Commons.PartySelector.Data.Party psPartyData;
		private Commons.PartySelector partySelector;
		private PartyData.Parties dataparties = new PartyData.Parties();

		private void Awake() {
			// Closing the skill panel clears the selector's skill highlight through
			// OnCloseSkillPanel.
			skillPanel.onClose = OnCloseSkillPanel;
		}

		/// <summary>
		/// 起動
		/// </summary>
		public override void Show(object param, UIPopup.Callback callback) {
			onClose = callback;
			
			// パーティ一覧取得
			var service = new ProtocolService.DefaultService();
			service.url = "multibattle/party/";
			service.onRecieveResponse += OnReceiveProtocol;
			service.isLoading = false;
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		/// <summary>
		/// パーティ一覧を受け取る
		/// </summary>
		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service) {

			if (iconAsset == null) {
				iconAsset = new CharacterIconAsset(loader);
			}
			loader.Clear();

			// A selector left from an earlier response is destroyed at once, so only one exists
			// under the container.
			if (partySelector != null) {
				DestroyImmediate(partySelector.gameObject);
			}
			partySelector = NGUITools.AddChild(selectorContainer, selectorPrefab).GetComponent<Commons.PartySelector>();
			partySelector.activeOnly = true;
			partySelector.onChange = OnChangePartyCallback;
			partySelector.onTapCharSkills = OnTapCharSkills;
			partySelector.onTapAccessary = OnTapAccessory;
			partySelector.onTapCharacter = OnTapCharacter;
			// Parses the response into dataparties using the same loader, before the selector data
			// is built from it.
			dataparties.Init(loader, service.responseObject.param, 5, null);
			psData = new Commons.PartySelector.Data();
			foreach (var party in dataparties.parties) {
				// Empty parties are left out, so selector positions need not match the positions
				// in dataparties.
				if (!party.is_empty) {
					var tempParty = new Commons.PartySelector.Data.Party();
					PartyEdit.SetPartySelectorPartyData(tempParty, party);
					psData.parties.Add(tempParty);
					foreach (var ch in party.chars) {
						// Members with mid 0 load no icon.
						if (ch.mid != 0) {
							iconAsset.AddLoadMasterId(ch.mid);
						}
					}
				}
			}
			// The selector's assets are queued before Load, so one load covers both them and the
			// icons.
			partySelector.AddAssets(loader, psData, 0);
			loader.Load(true);
		}

		/// <summary>
		/// ロード完了通知を受ける
		/// </summary>
		public void OnLoadAsset() {
			MonoSingleton<SceneManager>.instance.HideLoading(0f);
			base.Show(onClose);
			// The selector gets its assets only after loading has finished, and it shares psData
			// with AddAssets above.
			partySelector.OnLoadAssets(loader, psData);
		}

		/// <summary>
		/// パーティ変更時のコールバック
		/// </summary>
		public void OnChangePartyCallback(int index, Commons.PartySelector.Data.Party party) {
			// An unnamed party shows the localized party-number text built from pid; otherwise its
			// name is shown.
			if (string.IsNullOrEmpty(party.name)) {
				partyNo.text = Localization.Format("BTL_PARTY_NO_FORMAT", party.pid);
			}
			else {
				partyNo.text = party.name;
			}
		}

		/// <summary>
		/// 切り替えボタン押下
		/// </summary>
		public void OnPressChange() {
			partySelector.OnTapSwitch();
		}

		/// <summary>
		/// 選択ボタン押下
		/// </summary>
		public void OnPressSelect() {
			// pid is read before the selector is destroyed. Clearing the field lets a later
			// response make a fresh selector without destroying twice.
			var pid = partySelector.GetCurrentPartyData().pid.ToString();
			DestroyImmediate(partySelector.gameObject);
			partySelector = null;
			Close(pid);
		}

		// 編成内キャラのスキルをタップした時のコールバック
		private void OnTapCharSkills(bool isDown, Commons.PartySelector.Data.Char data) {
			if (isDown) {
				// Pressing shows the skill panel with the character's abilities and skills, and
				// releasing hides it.
				skillPanel.Show(data.abilis, data.skills);
			}
			else {
				skillPanel.Hide();
			}
		}
		// スキルPanel閉じる時ハイライトを解除
		private void OnCloseSkillPanel() {
			partySelector.ResetSkillsSelected();
		}
		//アクセサリタップで出す詳細
		private void OnTapAccessory(int mid, string eid, int pid, int pos) {
			//空（eid==0）でなければアクセサリ詳細表示
			if (!(string.IsNullOrEmpty(eid) || eid == "0")) {
				var acceDetail = new AcceDetail.BootParam();
				acceDetail.eid = eid;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, acceDetail);
			}
		}
		//キャラタップで出す詳細
		private void OnTapCharacter(int mid, string cid) {
			//空（cid==0）でなければキャラ詳細表示
			if (!(string.IsNullOrEmpty(cid) || cid == "0")) {
				var detail = new CharacterDetailData.BootParam();
				detail.mid = mid;
				detail.cid = cid;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, detail);
			}
		}
		// 詳細から戻る時のコールバック
		public void OnChangeCharacterAbility(object obj) {
			// Anything that is not a CharacterDetailData.Detail is ignored; a detail is passed to
			// the selector to update that character's abilities.
			var data = obj as CharacterDetailData.Detail;
			if (data != null) {
				partySelector.ChangeCharacterAbility(data);
			}
		}
	}
}
