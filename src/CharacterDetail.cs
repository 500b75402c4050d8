/*
 * Shows a character's detail screen. OnStartScene sends one of two requests: a how-to-get request
 * keyed by master id when the boot parameter is a master entry, or a card-detail request keyed by
 * user and card id. Either response becomes a CharacterDetailData.Detail and goes to
 * OnReceivedResponse, which sets up the footer buttons and queues illustration, spine, icon and
 * voice assets on the loader. OnLoadAsset then reads those assets into the UI, builds the four
 * status views and shows the panel. The later handlers share detailData, bootParam and parent and
 * assume the response has already arrived. Leaving goes through ChangeScene, which first saves a
 * changed lock state to the server and then either switches scene or closes, unloading the bundles
 * recorded in selfLoadAsset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Commons;

public class CharacterDetail : MonoBehaviour
{
	[SerializeField]
	private AssetBundleLoader loader;
	[SerializeField]
	private GameObject main;
	[SerializeField]
	private CharacterDetailSpine charSpine;
	[SerializeField]
	private SpineUtility backSpine;
	[SerializeField]
	private UITexture illustTexture;
	[SerializeField]
	private UITable iconTable;
	[SerializeField]
	private CharacterIconBase charIcon;
	[SerializeField]
	private CharacterDetailLockControl lockControl;
	[SerializeField]
	private CharacterDetailFullIllust fullIllust;
	[SerializeField]
	private UILabel charName;
	[SerializeField]
	private UILabel charNamePrefix;
	[SerializeField]
	private UITable switchTable;
	public UILabel charLevelLabel;
	public GameObject characterBoard;
	public CharacterDetailViewParam viewParam;
	public CharacterDetailViewSkill viewSkill;
	public CharacterDetailViewBase viewBase;
	public CharacterDetailViewProf viewProf;
	[SerializeField]
	private OwnerDataView ownerDataView;
	public CharacterDetailBaseSkillPlate uskillPlate;
	public CharacterDetailSkillInfo skillInfo;
	public CharacterDetailUnlock unlockPopup;
	[SerializeField]
	private UITable footerButtonTable;
	[SerializeField]
	private GameObject footerCloseButton;
	[SerializeField]
	private LongTap gotoAwakeSceneBtn;
	[SerializeField]
	private LongTap gotoCompositeSceneBtn;
	/// <summary>
	/// Switch buttons for the views. ChangeView finds one by its GameObject name (SwParam, SwSkill,
	/// SwBase or SwProf) and sets its UIToggle, and OnReceivedResponse hides the SwSkill one for
	/// master entries.
	/// </summary>
	[SerializeField]
	private List<GameObject> toggleButtons = new List<GameObject> ();
	/// <summary>
	/// Taken from bootParam.parent and may be null, so every notification sent to it is guarded.
	/// </summary>
	private PopupParentInterface parent;
	private CharacterIconAsset iconAsset;
	private ItemIconAsset itemAsset;
	/// <summary>
	/// Filled only by the two response handlers; everything from OnReceivedResponse onward reads it
	/// without null checks.
	/// </summary>
	private CharacterDetailData.Detail detailData;
	public CharacterDetailData.BootParam bootParam;
	/// <summary>
	/// The view GameObject now shown. Awake sets it to the skill view so that ChangeView has
	/// something to deactivate on the first switch.
	/// </summary>
	private GameObject currentView;
	/// <summary>
	/// Bundle path of the standing illustration. OnReceivedResponse chooses it, and OnLoadAsset
	/// reads it again for both N.png and L.png.
	/// </summary>
	private string illustTextureAssetName;
	private MasterData.Character masterData;
	/// <summary>
	/// Bundle paths this screen added to the loader that were not already loaded. CloseDetail
	/// unloads only these and clears the list, leaving bundles loaded by other screens in place.
	/// </summary>
	private List<string> selfLoadAsset = new List<string> ();

	/// <summary>
	/// Hides the main panel until assets are ready. It also creates the icon asset helpers over the
	/// same loader, so their loads join the batch started in OnReceivedResponse.
	/// </summary>
	void Awake ()
	{
		main.gameObject.SetActive (false);
		skillInfo.onEvent = OnSkillDetailEvent;
		currentView = viewSkill.gameObject;
		lockControl.onStatusChange = OnLockStatusChange;

		iconAsset = new CharacterIconAsset (loader);
		itemAsset = new ItemIconAsset (loader);
	}

	public void OnStartScene (object param)
	{
		bootParam = param as CharacterDetailData.BootParam;
		// Without a usable boot parameter, a default one with card id "0" is used so that later
		// reads of bootParam do not hit null.
		if (bootParam == null) {
			bootParam = new CharacterDetailData.BootParam ();
			bootParam.cid = "0";
		}
		parent = bootParam.parent;

		ProtocolService.DefaultService service = new ProtocolService.DefaultService ();
		// Master entries ask how the card can be obtained, by master id. Owned cards ask for full
		// card detail, by user id and card id. Each request has its own response handler.
		if (bootParam.isMaster) {
			service.url = "card/howtoget/";
			service.onRecieveResponse += this.OnReceiveHowtoGet;
			service.request.param.Add ("mid", bootParam.mid);
		} else {
			service.url = "card/carddetail/";
			service.onRecieveResponse += this.OnReceiveCharDetail;
			service.request.param.Add ("uid", bootParam.uid);
			service.request.param.Add ("cid", bootParam.cid);
		}
		service.isLoading = false;
		ProtocolManager.Request (service);

		// The connect overlay is shown here and hidden only at the end of OnLoadAsset, after both
		// the response and the assets are ready.
		MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT);
	}

	/// <summary>
	/// Stops any voice clip started from this screen when the scene is removed.
	/// </summary>
	public void OnRemoveScene ()
	{
		MonoSingleton<SoundManager>.instance.StopVoice ();
	}


	/// <summary>
	/// Builds the detail entirely from the server response, then continues with the shared setup.
	/// </summary>
	private void OnReceiveCharDetail (ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> responseParam = service.responseObject.param;
		detailData = new CharacterDetailData.Detail (responseParam);
		OnReceivedResponse ();
	}

	private void OnReceiveHowtoGet (ProtocolService.ProtocolServiceBase service)
	{
		// The detail starts from the master id alone. The how-to-get response only adds the
		// ownership, voice and display flags read below, and each keeps its default when its key
		// is missing.
		detailData = new CharacterDetailData.Detail (bootParam.mid);

		IDictionary<string, object> responseParam = service.responseObject.param;
		object obj;

		// 0:非所持 1:所持
		if (responseParam.TryGetValue ("isowned", out obj)) {
			detailData.isOwned = (int.Parse (obj.ToString ()) == 1);
		}

		// 音声データ
		if (responseParam.TryGetValue ("svoice", out obj)) {
			// Voice ids arrive as an object array. Each entry is stored as a string and later
			// becomes the bundle path voice/<id>.
			foreach (object item in (obj as object[])) {
				detailData.voiceIds.Add (item.ToString ());
			}
		}
		// Provisional value; OnLoadAsset recomputes it from the clips that actually load.
		detailData.enableVoice = (0 < detailData.voiceIds.Count);

		// ランダム音声データ
		if (responseParam.TryGetValue ("rvoice", out obj)) {
			foreach (object item in (obj as object[])) {
				detailData.randVoiceIds.Add (item.ToString ());
			}
		}

		// 設定データ
		if (responseParam.TryGetValue ("nospine", out obj)) {
			detailData.noSpine = (int.Parse (obj.ToString ()) == 1);
		}
		if (responseParam.TryGetValue ("hidetype", out obj)) {
			detailData.hideType = (CharacterDetailData.Detail.HideType)int.Parse (obj.ToString ());
		}
		// 0:非転生前(=うちの子)状態 1:転生前(=転生前プレビュー)状態
		if (responseParam.TryGetValue ("istrans", out obj)) {
			detailData.is_trans = (int.Parse (obj.ToString ()) == 1);
		}

		OnReceivedResponse ();
	}

	/// <summary>
	/// Shared step after either response: sets up the buttons for the case at hand, queues every
	/// asset the screen needs, then starts a single load.
	/// </summary>
	private void OnReceivedResponse ()
	{
		loader.Clear ();

		// 転生できるか
		gotoCompositeSceneBtn.isEnabled = detailData.isEnableComposition;
		// 覚醒できるか
		gotoAwakeSceneBtn.isEnabled = detailData.isEnableAwake;

		// スキル情報を表示するか
		bool enableSkillInfo = true;
		// 所持者情報
		if ((detailData.favorite != null) && (detailData.favorite.mid != 0)) {
			// Viewing another user's card (a favorite with non-zero mid): the composition, awake
			// and close buttons are hidden, and the owner panel is filled from the detail.
			gotoCompositeSceneBtn.gameObject.SetActive (false);
			gotoAwakeSceneBtn.gameObject.SetActive (false);
			footerCloseButton.SetActive (false);

			ownerDataView.AddAsset (detailData);
		} else if (detailData.isMaster) {
			// Master entries get no skill tab, no growth buttons and only a close button.
			enableSkillInfo = false;
			gotoCompositeSceneBtn.gameObject.SetActive (false);
			gotoAwakeSceneBtn.gameObject.SetActive (false);
			footerCloseButton.SetActive (true);	// 閉じるボタン

			ownerDataView.AddAsset ();
		} else {
			// 転生、覚醒ボタンの有効化
			gotoCompositeSceneBtn.gameObject.SetActive (true);
			gotoAwakeSceneBtn.gameObject.SetActive (true);
			footerCloseButton.SetActive (false);

			ownerDataView.AddAsset ();
		}

		// Only the button named SwSkill is changed; the others keep their state.
		foreach (GameObject button in toggleButtons) {
			if (button.name == "SwSkill") {
				button.SetActive (enableSkillInfo);
			}
		}


		// Type 1 uses a shared illustration chosen by attribute rather than one per master id. Any
		// other type with mid 1001 loads char_illust/1001.
		if (detailData.type == 1) {
			// かけらのときはキャラクラス属性を渡してあげる必要が有る
			illustTextureAssetName = "char_illust/skill_" + CharacterIconBase.ResourceAttrName (detailData.attr);
		} else {
			illustTextureAssetName = "char_illust/" + detailData.mid;
		}

		// Background effect spine, read back in OnLoadAsset under the same path.
		loader.Add ("common/char_bg_effect_1");
		iconAsset.AddLoadMasterId (detailData.mid);
		// The character spine bundle is skipped when noSpine is set. When CheckLoadedAndAdd
		// returns false, the path is kept in selfLoadAsset so it can be unloaded on close.
		if (!detailData.noSpine && !loader.CheckLoadedAndAdd ("char/" + detailData.mid)) {
			selfLoadAsset.Add ("char/" + detailData.mid);	// キャラロード解除用
		}
		// The owner's favorite character bundle follows the same rule, and only when a favorite
		// with non-zero mid exists.
		if ((detailData.favorite != null) && (detailData.favorite.mid != 0) && !loader.CheckLoadedAndAdd ("char/" + detailData.favorite.mid)) {
			selfLoadAsset.Add ("char/" + detailData.favorite.mid);	// お気に入りキャラのロード解除用
		}
		if (!loader.CheckLoadedAndAdd (illustTextureAssetName)) {
			selfLoadAsset.Add (illustTextureAssetName);	// イラストロード解除用
		}

		// Both voice lists are queued without checks; OnLoadAsset turns them into clips.
		foreach (string voice in detailData.voiceIds) {
			loader.Add ("voice/" + voice);
		}
		foreach (string voice in detailData.randVoiceIds) {
			loader.Add ("voice/" + voice);
		}

		// Starts one batch load of everything queued above.
		loader.Load ();
	}

	/// <summary>
	/// Fills the screen from the loaded assets. It reads detailData and the bundles queued in
	/// OnReceivedResponse, so it must run after that load.
	/// </summary>
	public void OnLoadAsset ()
	{
		// Without master data, the name and level labels are left empty.
		masterData = MonoSingleton<DataManager>.instance.GetCharacter (detailData.mid);
		if (masterData != null) {
			charName.text = masterData.name;
			charNamePrefix.text = masterData.byword;

			if (detailData.isMaster) {
				// Master entries show only the max level; owned cards show the current level and
				// the max level.
				charLevelLabel.text = Localization.Format ("POP_CHARA_MAXLV_FORMAT", detailData.maxlevel);
			} else {
				charLevelLabel.text = Localization.Format ("POP_CHARA_LV_FORMAT", detailData.level, detailData.maxlevel);
			}
		} else {
			charName.text = "";
			charLevelLabel.text = "";
		}

		// Ids whose clip fails to load are dropped, and enableVoice then reflects the clips that
		// loaded. For example, three ids with one missing bundle give two clips, and voice stays
		// enabled. The id list is then cleared because only clips are used from here on.
		foreach (string voice in detailData.voiceIds) {
			AudioClip clip = loader.LoadObject ("voice/" + voice, voice) as AudioClip;
			if (clip != null) {
				detailData.voiceClips.Add (clip);
			}
		}
		detailData.enableVoice = (0 < detailData.voiceClips.Count);
		detailData.voiceIds.Clear ();

		foreach (string voice in detailData.randVoiceIds) {
			AudioClip clip = loader.LoadObject ("voice/" + voice, voice) as AudioClip;
			if (clip != null) {
				detailData.randVoiceClips.Add (clip);
			}
		}
		detailData.enableRandomVoice = (0 < detailData.randVoiceClips.Count);
		detailData.randVoiceIds.Clear ();

		// ビューの初期設定
		string firstView = bootParam.isMaster ? "SwParam" : "SwSkill";
		// Master entries open on the parameter view because their skill tab is hidden; all others
		// open on skills.
		ChangeView (firstView);

		main.gameObject.SetActive (true);

		// テーブルの再セットアップ
		switchTable.Reposition ();
		// Tables are repositioned after the panel and button visibility have changed, so the
		// layout matches the buttons now shown.
		iconTable.Reposition ();
		footerButtonTable.Reposition ();

		// 背景エフェクトスパイン表示
		SpineUtility.SpineAssetDirect spineAsset = new SpineUtility.SpineAssetDirect ("common/char_bg_effect_1", "motion");
		SpineUtility.SpineAsset spineObj = SpineUtility.Load (spineAsset, loader);
		backSpine.Create (spineObj);
		// A null or empty animation name, which every class except warrior produces, hides the
		// background effect instead of playing it.
		string animationName = BackEffectAnimationName ();
		if (string.IsNullOrEmpty (animationName)) {
			backSpine.gameObject.SetActive (false);
		} else {
			backSpine.SetAnimation (animationName, true);
		}

		// 立ち絵
		// ロードしたイラストファイルを表示
		Texture2D tex = loader.LoadObject (illustTextureAssetName, "N.png") as Texture2D;
		// N.png is the standing illustration, and the texture widget is resized to its pixel size.
		// L.png below feeds the full illustration shown on tap.
		if (tex != null) {
			illustTexture.mainTexture = tex;
			illustTexture.width = tex.width;
			illustTexture.height = tex.height;
		}

		Texture illust = loader.LoadObject (illustTextureAssetName, "L.png") as Texture2D;
		fullIllust.texture.mainTexture = illust;

		// 戦闘中アイコン
		charIcon.Init (detailData, iconAsset);
		charIcon.LockMark (false);
		// The awake mark is shown only for non-master entries. The collider is disabled, so the
		// icon takes no taps here.
		charIcon.enableAwakeMark = !bootParam.isMaster;
		charIcon.enbableCollider = false;

		// キャラスパインの表示
		charSpine.Init (loader, detailData);

		// 所有者情報の作成
		ownerDataView.OnLoadAsset (detailData, iconAsset);

		// 各キャラステータスビュー作成
		viewParam.Init (loader, detailData);
		viewSkill.Init (loader, detailData, this);
		viewBase.Init (loader, detailData);
		viewProf.Init (loader, detailData);

		// お気に入りボタンの無効化(所持者モーダルの場合は無効)
		if (!detailData.isMaster && detailData.isSelf) {
			// The lock toggle exists only for the player's own non-master card, and it starts
			// locked when flock is non-zero.
			lockControl.SetLock (detailData.flock != 0);
		} else {
			lockControl.gameObject.SetActive (false);
		}

		// 潜在スキル
		uskillPlate.Init (detailData.latentSkill == null ? null : detailData.latentSkill.master);
		// The latent skill plate is cleared when there is no latent skill.
		uskillPlate.onClickSkillDetail = this.OnClickLatentSkill;

		MonoSingleton<SceneManager>.instance.HideLoading ();

		// The parent popup is told the detail is open only after everything is displayed.
		if (parent != null) {
			parent.OnOpenPopup ();
		}

		SetEffect ();
	}

	#region リーダースキル潜在スキル
	// リーダースキル、潜在スキルボタン
	public void OnClickLatentSkill (MasterData.Skill2 skill)
	{
	}

	#endregion

	#region スキル情報
	internal void OnSkillDetailEvent (CharacterDetailSkillInfo.EVENT ev, int skid, object obj)
	{
		switch (ev) {
		case CharacterDetailSkillInfo.EVENT.OPEN:
			// OPEN and CLOSE hide and reshow the character spine, but only while the base view is
			// active.
			if (viewBase.gameObject.activeSelf) {
				charSpine.SetActive (false);
			}
			break;
		case CharacterDetailSkillInfo.EVENT.CLOSE:
			if (viewBase.gameObject.activeSelf) {
				charSpine.SetActive (true);
			}
			break;
		case CharacterDetailSkillInfo.EVENT.TOBOOK:
			// 図鑑の詳細を見る
			if (bootParam.onTapSkillDetail != null) {
				// A handler supplied by the caller receives the skill id. Without one, the skill
				// detail scene is added, the parent is told the popup closed, and this scene is
				// removed.
				bootParam.onTapSkillDetail (skid);
			} else {
				SkillDetail.BootParam scene_param = new SkillDetail.BootParam ();
				scene_param.skillId = skid;
				MonoSingleton<SceneManager>.instance.AddScene (SceneId.SkillDetail, scene_param);
				if (parent != null) {
					parent.OnClosePopup ();
				}
				MonoSingleton<SceneManager>.instance.RemoveScene (SceneId.CharacterDetail);
			}
			break;
		case CharacterDetailSkillInfo.EVENT.RELEASE:
			// Opens the unlock popup, with OnUnloclDone as its result callback.
			unlockPopup.Show (detailData, OnUnloclDone);
			break;
		}
	}

	/// <summary>
	/// On success, marks the latent skill as unlocked and in use. Both views refresh whether or not
	/// it succeeded.
	/// </summary>
	private void OnUnloclDone (bool success)
	{
		if (success) {
			detailData.latentSkill.is_lock = false;
			detailData.latentSkill.use_flg = true;
		}
		viewBase.ReleaseLatentSkill ();
		viewSkill.ReleaseLatentSkill ();
	}

	#endregion

	/// <summary>
	/// Returns null unless the character has master data and is warrior class. In that case the
	/// name combines attribute and rarity, and the rarity name gets a flag for whether the card's
	/// rare differs from the master's.
	/// </summary>
	private string BackEffectAnimationName ()
	{
		string animationName = null;
		if (masterData != null && masterData.type == MasterDataDefineLabel.ClassType.WARRIOR) {
			// 属性
			string attrName = CommonAtlasSprite.AttrName (detailData.attr);
			// レア度
			string rarename = CommonAtlasSprite.CharRarityName (detailData.rare, (detailData.rare != masterData.rare));
			// ex)detail_fire_gold_rare0
			animationName = string.Format ("detail_{0}_{1}", attrName, rarename);
		}
		return animationName;
	}

	private void SetEffect ()
	{
	}

	public void OnLockStatusChange (bool lockStatus)
	{
	}

	/// <summary>
	/// 転生と覚醒
	/// </summary>
	/// <param name="obj">Object.</param>
	public void OnPressMenu (GameObject obj)
	{
		// Buttons are told apart by GameObject name. Each move is refused when its enabled flag is
		// off, and it goes through ChangeScene so a pending lock change is saved first.
		switch (obj.name) {
		case "Composition":
			if (!detailData.isEnableComposition) {
				return;
			}
			ChangeScene (SceneId.Party, new Party.StartupInfo (Party.MODE.COMPOSITION, bootParam.cid));
			break;

		case "Awake":
			if (!detailData.isEnableAwake) {
				return;
			}
			ChangeScene (SceneId.Party, new Party.StartupInfo (Party.MODE.CHARA_AWAKE, bootParam.cid));
			break;

		default: 
			break;
		}
	}

	/// <summary>
	/// Toggle buttons pass themselves, and their name selects the view.
	/// </summary>
	public void OnChangeView (GameObject obj)
	{
		ChangeView (obj.name);
	}

	/// <summary>
	/// Shows the view for a switch name and syncs its toggle. The character board appears only for
	/// the param and base views. Voice stops only when the view actually changes, so reselecting
	/// the current tab just refreshes the toggle.
	/// </summary>
	private void ChangeView (string name)
	{
		bool showBoard = false;
		GameObject target = null;

		switch (name) {
		case "SwParam":
			target = viewParam.gameObject;
			showBoard = true;
			break;
		case "SwSkill":
			target = viewSkill.gameObject;
			break;
		case "SwBase":
			target = viewBase.gameObject;
			showBoard = true;
			break;
		case "SwProf":
			target = viewProf.gameObject;
			break;
		}

		characterBoard.SetActive (showBoard);
		if (target != currentView) {
			MonoSingleton<SoundManager>.instance.StopVoice ();
			currentView.SetActive (false);
			target.SetActive (true);
			currentView = target;
		}

		GameObject swObj = toggleButtons.FirstOrDefault (b => b.name == name);
		if (swObj != null) {
			swObj.GetComponent<UIToggle> ().value = true;
		}
	}

	/// <summary>
	/// クリックされる立ち絵
	/// フルイラストを表示します
	/// </summary>
	public void OnClickCharacterIllust ()
	{
		// The full illustration opens only for owned characters.
		if (detailData.isOwned) {
			fullIllust.Show ();
		}
	}

	// 進行先のシーンIDの保存（お気に入りに変更があったときに使う）
	private SceneId changeSceneId;
	/// <summary>
	/// ChangeScene stores the target scene and its boot parameter here, and OnPreChangeScene uses
	/// them once any lock save finishes. SceneId.None means close.
	/// </summary>
	private object changeSceneParam;

	/// <summary>
	/// Called with no arguments to close. It compares the saved flock with the toggle. For example,
	/// flock 1 with the toggle now unlocked sends flock 0 to card/cardlock/ and defers the move to
	/// OnReceiveSaveLockStatus; with no change, it moves at once.
	/// </summary>
	private void ChangeScene (SceneId sceneId = SceneId.None, object bootParamater = null)
	{
		changeSceneId = sceneId;
		changeSceneParam = bootParamater;

		// お気に入りのサーバー処理
		bool nowLock = (detailData.flock == 1);
		if (nowLock != lockControl.GetLock ()) {
			// サーバー処理
			ProtocolService.DefaultService service = new ProtocolService.DefaultService ();
			service.url = "card/cardlock/";
			service.onRecieveResponse += this.OnReceiveSaveLockStatus;
			service.request.param.Add ("cid", detailData.cid);
			service.request.param.Add ("flock", lockControl.GetLock () ? 1 : 0);
			service.isLoading = false;
			ProtocolManager.Request (service);

			MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT);

		} else {
			// サーバー処理が不要だったので、シーン遷移する
			OnPreChangeScene ();
		}
	}

	/// <summary>
	/// Reads the flock value the server returned (0 when absent), reports it to the parent, hides
	/// the overlay and carries out the deferred move.
	/// </summary>
	public void OnReceiveSaveLockStatus (ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> responseParam = service.responseObject.param;

		int flock = 0;
		object obj;
		if (responseParam.TryGetValue ("flock", out obj)) {
			flock = int.Parse (obj.ToString ());
		}

		if (parent != null) {
			bool locked = (flock == 1);
			parent.OnChangeLockState (detailData.cid, locked);
		}

		MonoSingleton<SceneManager>.instance.HideLoading ();

		OnPreChangeScene ();
	}


	/// <summary>
	/// ロックステータス変更後のシーンスイッチ処理
	/// 実際にキャラ操作のシーンに戻る場合はココを経由して移動する
	/// (無駄にサーバーにステータス保存をかける無駄を省くため)
	/// </summary>
	private void OnPreChangeScene ()
	{
		// None, the default passed by OnClickCancel, closes the detail; any other id switches
		// scene with the stored parameter.
		if (changeSceneId == SceneId.None) {
			CloseDetail ();
		} else {
			MonoSingleton<SceneManager>.instance.ChangeScene (changeSceneId, changeSceneParam);
		}
	}

	public void OnClickCancel ()
	{
		// Closing also goes through ChangeScene, so a changed lock is saved before leaving.
		ChangeScene ();
	}

	/// <summary>
	/// メッセージ表示
	/// </summary>
	public GameObject message;
	public UILabel messageText;

	/// <summary>
	/// Sets the text and shows the message object; OnCloseMessage hides it again.
	/// </summary>
	public void ShowMessage (string text)
	{
		messageText.text = text;
		message.SetActive (true);
	}

	public void OnCloseMessage ()
	{
		message.SetActive (false);
	}

	/// <summary>
	/// キャラクターディテールを閉じる
	/// </summary>
	public void CloseDetail ()
	{
		// ポップアップ側の処理を行わせる
		main.gameObject.SetActive (false);
		// The parent is told first, then this screen's own bundle loads are released and the scene
		// of the SceneRoot is removed.
		if (parent != null) {
			parent.OnClosePopup ();
		}

		// ロードしたキャラロード解除
		foreach (string item in selfLoadAsset) {
			loader.Unload (item);
		}
		selfLoadAsset.Clear ();

		// シーンアンロード
		SceneId sid = this.GetComponent<SceneRoot> ().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene (sid);
	}

	/// <summary>
	/// 戻るボタン
	/// </summary>
	public void OnClickReturn ()
	{
		OnClickCancel ();
	}

	/// <summary>
	/// 戦闘キャラアイコンボイス
	/// </summary>
	public void OnPlayVoice ()
	{
		// Stops the current voice and plays a random loaded clip. Random.Range with ints excludes
		// the upper bound, so with 3 clips the index is 0 to 2.
		if (detailData.enableVoice) {
			MonoSingleton<SoundManager>.instance.StopVoice ();
			AudioClip clip = detailData.voiceClips [Random.Range (0, detailData.voiceClips.Count)];
			MonoSingleton<SoundManager>.instance.PlayVoice (clip);
		}
	}

	/// <summary>
	/// 戦闘キャラアイコンランダムボイス
	/// </summary>
	public void OnPlayRandomVoice ()
	{
		// Same as OnPlayVoice, but over the random voice clips.
		if (detailData.enableRandomVoice) {
			MonoSingleton<SoundManager>.instance.StopVoice ();
			AudioClip clip = detailData.randVoiceClips [Random.Range (0, detailData.randVoiceClips.Count)];
			MonoSingleton<SoundManager>.instance.PlayVoice (clip);
		}
	}

	#region ブランクブック購入
	/// <summary>
	/// 詳細閲覧用シーンへ変更します
	/// </summary>
	public void OnMoveScene ()
	{
		// Opens the party character list on this card.
		Party.StartupInfo param = new Party.StartupInfo (Party.MODE.CHARLIST, detailData.cid);
		MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.Party, param);
	}

	#endregion

	#region 所有者情報ビュー
	/// <summary>
	/// 所有者情報ビュー
	/// </summary>
	[System.Serializable]
	private class OwnerDataView
	{
		/// <summary>
		/// Serialized nested view that holds the owner panel widgets.
		/// </summary>
		[SerializeField]
		private GameObject baseObject;
		[SerializeField]
		private CharacterIconBase favoriteIcon;
		[SerializeField]
		private UILabel userNameLabel;
		[SerializeField]
		private UILabel userRankLabel;
		[SerializeField]
		private UserTitlePrefab titlePrefab;
		[SerializeField]
		private UISprite heartSprite;
		[SerializeField]
		private UILabel guildLabel;

		/// <summary>
		/// With a detail, shows and fills the owner panel; with none, hides it, so that OnLoadAsset
		/// later skips it.
		/// </summary>
		internal void AddAsset (CharacterDetailData.Detail detailData = null)
		{
			if (detailData != null) {
				baseObject.SetActive (true);
				titlePrefab.Init (detailData.title1, detailData.title2);
				userNameLabel.text = detailData.uname;
				userRankLabel.text = detailData.ulevel.ToString ();
				guildLabel.text = detailData.gname;
				switch (detailData.friend) {
				case 1: //light
					heartSprite.spriteName = "user_data_friend_on_light";
					break;
				case 2: //dark
					heartSprite.spriteName = "user_data_friend_on";
					break;
				// Any friend value other than 1 or 2 clears the heart sprite.
				default:
					heartSprite.spriteName = null;
					break;
				}
			} else {
				baseObject.SetActive (false);
			}
		}

		internal void OnLoadAsset (CharacterDetailData.Detail detailData, CharacterIconAsset iconAsset)
		{
			// The favorite icon is set up only when the panel was shown and a favorite with
			// non-zero mid exists.
			if ((detailData != null) && (iconAsset != null) && baseObject.activeSelf) {
				// お気に入りキャラ
				if ((detailData.favorite != null) && (detailData.favorite.mid != 0)) {
					favoriteIcon.Init (detailData.favorite, iconAsset);
				}
			}
		}
	}

	#endregion
}
