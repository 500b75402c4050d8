/*
 * Drives a popup where the player picks filled skill and ability slots of one character and turns
 * them into skill books. Show opens either the selection view or the move view; in the selection
 * view the two blank item icons are loaded, and OnLoadAsset then fills the slot plates, whose taps
 * toggle selection and refresh the before/after blank counts. Executing either runs a server
 * precheck, which may open the blank purchase popup, or sends the booklize request straight away;
 * the returned books are loaded as icons and listed in the result view. Before each load batch the
 * shared loader is cleared and given a new onLoad handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CharacterDetailMultiBooklize : MonoBehaviour {

	/// <summary>
	/// Shared by the blank item icons and the result book icons; each batch clears it and replaces
	/// its onLoad handler.
	/// </summary>
	[SerializeField] AssetBundleLoader loader;

	[SerializeField] GameObject normalView;
	[SerializeField] GameObject resultView;
	[SerializeField] GameObject moveView;
	[SerializeField] UIScrollView scrollView;
	[SerializeField] UIGrid grid;
	[SerializeField] UISlider slider;//unused
	/// <summary>
	/// Set by Show and read by every later step; OnPopupClosed overwrites its blank counts.
	/// </summary>
	CharacterDetailData.Detail detailData;
	/// <summary>
	/// Both assets are created on the first Show, reused on later calls, and wrap the same loader.
	/// </summary>
	CharacterIconAsset charAsset;
	ItemIconAsset itemAsset;

	[SerializeField] ItemIcon skillIcon;
	[SerializeField] ItemIcon abilityIcon;

	[SerializeField] UILabel prevSkillItem;
	[SerializeField] UILabel nextSkillItem;
	[SerializeField] UILabel prevAbilityItem;
	[SerializeField] UILabel nextAbilityItem;
	[SerializeField] UILabel skNameLabel;
	[SerializeField] UILabel abNameLabel;
	[SerializeField] UILabel presentLabel;

	[SerializeField] GameObject itemPrefab;

	[SerializeField] Commons.LongTap execButton;
	[SerializeField] Commons.LongTap closeButton;
	[SerializeField] CharacterDetailBuyBlank buyBlankPopup;

	[SerializeField] UIBalloon rookieBonusMessage;
	[SerializeField] GameObject sblankArea;
	[SerializeField] GameObject ablankArea;
	[SerializeField] UISprite wakabaMark;
	/// <summary>
	/// Negative offset used both for the bonus mark's x position and for the blank areas' y
	/// positions when a rookie bonus message is shown.
	/// </summary>
	private const int posYDiff = -20;
	/// <summary>
	/// A plate's position in these lists is the slot index passed to its Init, which
	/// executeBooklize sends back one-based.
	/// </summary>
	[SerializeField] List<CharacterDetailSkillPlate> skills = new List<CharacterDetailSkillPlate>();
	[SerializeField] List<CharacterDetailSkillPlate> abilis = new List<CharacterDetailSkillPlate>();
	/// <summary>
	/// controlRookieBonus always starts from these base y positions, so repeated calls do not stack
	/// the offset.
	/// </summary>
	private float sblankAreaDefaultPositionY = -140f;
	private float ablankAreaDefaultPositionY = -220f;

	[Header ("----- Related to Blank Disposal Operation ----")]
	[SerializeField] UILabel booklizeTitleLabel;//"合成可能素材選択"部分
	[SerializeField] UILabel booklizeWarnSentence;//"過去už消費したスキルブックは再生成されません"部分のグローバル設定による文言変更処理向け
	[SerializeField] GameObject booklizeWarnMessageOld;
	[SerializeField] GameObject rookieBonusObjArea;	//マグ・桜表示エリア退避処理向け(Blank Disposal機能ではスキルブック合成機能としては使用しない)
	[SerializeField] GameObject moveLabelWithBlank;		//結果移動画面 通常文言設定
	[SerializeField] GameObject moveLabelNoBlank;		//結果移動画面 ブランクなし文言設定

	/// <summary>
	/// Filled by OnReceiveExecuteResponse and read by OnLoadResultAsset once the book icons have
	/// loaded.
	/// </summary>
	List<CompositionData.SkillBookInfo> skillbooks = new List<CompositionData.SkillBookInfo>();

	/// <summary>
	/// When enable is true the slot selection view opens and icons load; otherwise only the move
	/// view is shown and nothing is loaded. The rookie bonus layout is applied in both cases unless
	/// blank disposal mode is on.
	/// </summary>
	public void Show(CharacterDetailData.Detail data, bool enable) {
		this.detailData = data;

		this.closeButton.gameObject.SetActive(true);

		if (this.charAsset == null) {
			this.charAsset = new CharacterIconAsset(this.loader);
		}
		if (this.itemAsset == null) {
			this.itemAsset = new ItemIconAsset(this.loader);
		}


		if (enable) {	// スキルブック選択画面
			normalView.SetActive(true);
			resultView.SetActive(false);
			moveView.SetActive(false);
			// Cleared before the two blank icons are queued; OnLoadAsset runs when this batch
			// reports it has loaded.
			this.loader.Clear();
			this.itemAsset.AddLoadMasterId(detailData.sblank.category, detailData.sblank.type, (int)detailData.sblank.mid);
			this.itemAsset.AddLoadMasterId(detailData.ablank.category, detailData.ablank.type, (int)detailData.ablank.mid);
			EventDelegate.Set(loader.onLoad, this.OnLoadAsset);
			loader.Load(true);
		
			//ブランク捨てるボタンの見え方に伴う画面修正
			if ( detailData.isBlankDisposal ) {
				adjustUIForBlankDisposal();
			} else {
				this.booklizeTitleLabel.text = Localization.Get("CHR_DETAIL_MULTIBOOKLIZE_TITLE");
			}

		} else {		// スキルブック生成可否判定画面
			//show() 処理の最後にある MonoSingleton<SceneManager>.instance.HideLoading(0f); が何故か効かないので追加(Hideされるなら追加処理は不要なはず)
			base.gameObject.SetActive(true);
			normalView.SetActive(false);
			resultView.SetActive(false);
			moveView.SetActive(true);

			//ブランク捨てるボタンの見え方に伴う画面修正
			if ( detailData.isBlankDisposal ) {
				adjustUIForBlankDisposalInMove();
			}
		}
		//ブランク捨てるボタンの見え方に伴う画面修正
		if( ! detailData.isBlankDisposal ){
			//UIBaloonを使用しているパターン。変数は右にあるがUI部分は左部分の挙動だが、右に違和感を与えないサイズ感で文言調整のみを行っている
			controlRookieBonus();
		}
	}

	/// <summary>
	/// Hides the loading overlay, draws the blank icons, fills every plate and then recomputes the
	/// counts. Slots without a skill are initialised empty with index -1, and CheckItem and
	/// executeBooklize use that -1 to skip them.
	/// </summary>
	public void OnLoadAsset(){
		MonoSingleton<SceneManager>.instance.HideLoading();
		base.gameObject.SetActive(true);

		this.skillIcon.Init(itemAsset, detailData.sblank.category, detailData.sblank.type, (int)detailData.sblank.mid);
		this.abilityIcon.Init(itemAsset, detailData.ablank.category, detailData.ablank.type, (int)detailData.ablank.mid);

		this.skNameLabel.text = detailData.sblank.name + Localization.Get("CMN_POSSESSION_NUM");
		this.abNameLabel.text = detailData.ablank.name + Localization.Get("CMN_POSSESSION_NUM");

		for (int i = 0; i < this.skills.Count; i++) {
			var skill = detailData.GetSkill(i);
			if (skill != null) {
				this.skills[i].Init(skill.master, detailData, i);
				this.skills[i].onClickSkillDetail = OnClickSkillDetail;
				this.skills[i].SelectMark(false);
			}
			else {
				this.skills[i].Init(null, null, -1);
			}
		}
		for (int i = 0; i < this.abilis.Count; i++) {
			var skill = detailData.GetAbility(i);
			if (skill != null) {
				this.abilis[i].Init(skill.master, detailData, i);
				this.abilis[i].onClickSkillDetail = OnClickAbilityDetail;
				this.abilis[i].SelectMark(false);
				// Used abilities get the disabled mark, and the plate ignores taps while that mark
				// is shown, so they cannot be selected.
				this.abilis[i].DisableMark(skill.used);
			}
			else {
				this.abilis[i].Init(null, null, -1);
			}
		}
		
		UpdateItemCount();
	}

	/// <summary>
	/// The null check covers plates initialised empty: they keep any handler attached by an earlier
	/// fill and then report a null skill.
	/// </summary>
	public void OnClickSkillDetail(MasterData.Skill2 data, CharacterDetailData.Detail detail, int slot_index) {
		if (data == null) {
			return;
		}

		var slot = this.skills[slot_index];
		// Selection lives in the active flag of the plate's selected mark, which is what
		// UpdateItemCount counts.
		slot.SelectMark(!slot.isSelected);

		UpdateItemCount();
	}

	public void OnClickAbilityDetail(MasterData.Skill2 data, CharacterDetailData.Detail detail, int slot_index) {
		if (data == null) {
			return;
		}

		var slot = this.abilis[slot_index];
		slot.SelectMark(!slot.isSelected);

		UpdateItemCount();
	}

	/// <summary>
	/// Counts selected plates in both lists and shows blanks held against blanks left. Example: 5
	/// skill blanks with 2 skill slots selected show 5 and 3. With the rookie bonus, the after
	/// count equals the held count, and all four numbers are wrapped in NGUI color markup.
	/// </summary>
	void UpdateItemCount(){
		int skillSelectCount = 0;
		int abilitySelectCount = 0;

		for (int i = 0; i < this.skills.Count; i++) {
			var slot = this.skills[i];
			if (slot.isSelected) {
				skillSelectCount++;
			}
		}
		for (int i = 0; i < this.abilis.Count; i++) {
			var slot = this.abilis[i];
			if (slot.isSelected) {
				abilitySelectCount++;
			}
		}

		this.prevSkillItem.text = detailData.sblank.num.ToString();
		this.prevAbilityItem.text = detailData.ablank.num.ToString();

		if(!detailData.isRookieBonusAvailable){
		this.nextSkillItem.text = (detailData.sblank.num - skillSelectCount).ToString ();
		this.nextAbilityItem.text = (detailData.ablank.num - abilitySelectCount).ToString ();
		}
		else{
			this.nextSkillItem.text = detailData.sblank.num.ToString ();
			this.nextAbilityItem.text = detailData.ablank.num.ToString ();
			this.prevSkillItem.text = string.Format("[00ff00]{0}[-]",this.prevSkillItem.text);
			this.prevAbilityItem.text = string.Format("[00ff00]{0}[-]",this.prevAbilityItem.text);
			this.nextSkillItem.text = string.Format("[00ff00]{0}[-]",this.nextSkillItem.text);
			this.nextAbilityItem.text = string.Format("[00ff00]{0}[-]",this.nextAbilityItem.text);
		}
		// Execution is possible only while at least one slot of either kind is selected.
		this.execButton.isEnabled = ((skillSelectCount + abilitySelectCount) > 0);
	}

	public void OnClickIcon(GameObject go) {
	}

	/// <summary>
	/// Blank disposal mode skips the precheck and sends the booklize request at once.
	/// </summary>
	public void OnExecute() {
		if( detailData.isBlankDisposal ){
			this.executeBooklize();//ブランク捨てるボタンからの呼び出し要求
		}
		else{
			this.CheckItem();
		}
	}

	/// <summary>
	/// Sends the master skill ids of the selected slots to the precheck endpoint as one list,
	/// skills before abilities. The loading overlay stays up until the response path hides it.
	/// </summary>
	void CheckItem(){
		var cl_skillSelected = new List<int> ();
		var cl_abilitySelected = new List<int> ();

		for (int i = 0; i < this.skills.Count; i++) {
			var skill = this.skills [i];
			if (skill.isSelected && skill.index >= 0) {
				cl_skillSelected.Add (skill.master.id);
			}
		}
		for (int i = 0; i < this.abilis.Count; i++) {
			var ability = this.abilis [i];
			if (ability.isSelected && ability.index >= 0) {
				cl_abilitySelected.Add (ability.master.id);
			}
		}

		ProtocolService.DefaultService svc = new ProtocolService.DefaultService ();
		svc.url = "card/booklize/some/precheck/";
		svc.requestObject.param.Add ("skillids", cl_skillSelected.Concat (cl_abilitySelected).ToList ());
		svc.onRecieveResponse += OnReceiveCheckResponse;
		svc.isLoading = false;
		MonoSingleton<SceneManager>.instance.ShowLoading(true);
		ProtocolManager.Request (svc);
	}

	/// <summary>
	/// Callback from the purchase popup. On "ok", type 1 sets the skill blank count to num and type
	/// 2 sets the ability blank count; the labels are then redrawn, and execution is not retried
	/// here.
	/// </summary>
	public void OnPopupClosed(string obj, int type, int num) {
		if (obj == "ok") {
			if (type == 1) {
				detailData.sblank.num = num;
			} else if (type == 2) {
				detailData.ablank.num = num;
			}
			UpdateItemCount();
		}
	}

	/// <summary>
	/// A missing status, or status 0, lets the booklize run. Any other value hides loading and
	/// hands the whole response to the purchase popup. int.Parse throws if the status text is not
	/// an integer.
	/// </summary>
	void OnReceiveCheckResponse(ProtocolService.ProtocolServiceBase svc) {
		object val;
		if ( svc.responseObject.param.TryGetValue("status", out val) ) {
			var status = int.Parse(val.ToString());
			if(status != 0) {
				MonoSingleton<SceneManager>.instance.HideLoading(0f);
				buyBlankPopup.Show(svc.responseObject.param, status, OnPopupClosed);
				return;
			}
		}
		this.executeBooklize();
	}

	/// <summary>
	/// Unlike the precheck, this sends one-based slot positions rather than skill ids: slot index 0
	/// goes out as 1 and index 2 as 3. Skill and ability slots go in separate lists, together with
	/// the character id.
	/// </summary>
	void executeBooklize(){
		var cl_skillSelected = new List<int> ();
		var cl_abilitySelected = new List<int> ();

		for (int i = 0; i < this.skills.Count; i++) {
			var skill = this.skills [i];
			if (skill.isSelected && skill.index >= 0) {
				cl_skillSelected.Add (skill.index + 1);
			}
		}
		for (int i = 0; i < this.abilis.Count; i++) {
			var ability = this.abilis [i];
			if (ability.isSelected && ability.index >= 0) {
				cl_abilitySelected.Add (ability.index + 1);
			}
		}

		var svc = new ProtocolService.DefaultService ();
		svc.url = "card/booklize/";
		svc.onRecieveResponse += OnReceiveExecuteResponse;
		svc.request.param.Add ("cid", detailData.cid);
		svc.request.param.Add ("s_slot_ids", cl_skillSelected);
		svc.request.param.Add ("a_slot_ids", cl_abilitySelected);
		svc.isLoading = false;
		MonoSingleton<SceneManager>.instance.ShowLoading(true);
		ProtocolManager.Request (svc);
	}

	/// <summary>
	/// Rebuilds skillbooks from the "books" array. Each entry is a dictionary, turned into book
	/// info plus icon data taken from its mid, cid and master attribute and rarity.
	/// </summary>
	void OnReceiveExecuteResponse(ProtocolService.ProtocolServiceBase service) {
		if(detailData.isRookieBonusAvailable){
			this.rookieBonusMessage.text = string.Empty;
		}
		skillbooks.Clear ();
		object books;
		if (service.responseObject.param.TryGetValue ("books", out books)) {
			foreach (object info in books as object[]) {
				var data = new CompositionData.SkillBookInfo (info as IDictionary<string, object>);
				data.iconData = new CharacterIconBase.Data () {
					mid = data.mid,
					cid = data.cid,
					attr = data.master.attr,
					rare = data.master.rare
				};
				skillbooks.Add (data);
			}
		}
		// The present label is shown only when the response carries "present_desc"; the books
		// variable is reused to read it.
		this.presentLabel.gameObject.SetActive (false);
		if (service.responseObject.param.TryGetValue ("present_desc", out books)) {
			this.presentLabel.text = books.ToString ();
			this.presentLabel.gameObject.SetActive (true);
		}

		this.loader.Clear();
		// Only books with a nonzero mid queue a character icon, and the loading overlay from the
		// request stays up until OnLoadResultAsset.
		foreach (var data in skillbooks) {
			if (data.mid != 0) {
				this.charAsset.AddLoadMasterId(data.mid);
			}

		}
		EventDelegate.Set(this.loader.onLoad, this.OnLoadResultAsset);
		this.loader.Load(true);
	}

	/// <summary>
	/// Switches to the result view and hides the close button. Old grid children are destroyed
	/// before one item per book is added, then the grid is repositioned and the scroll reset.
	/// </summary>
	public void OnLoadResultAsset(){
		MonoSingleton<SceneManager>.instance.HideLoading();
		this.normalView.SetActive(false);
		this.resultView.SetActive(true);
		this.moveView.SetActive(false);
		this.closeButton.gameObject.SetActive (false);

		NGUITools.DestroyChildren(this.grid.transform);
		foreach (var data in skillbooks) {
			var item = NGUITools.AddChild(this.grid.gameObject, this.itemPrefab).GetComponent<CompositionSkillBookItem>();
			item.asset = this.charAsset;
			item.data = data;
		}
		this.grid.Reposition();
		this.scrollView.ResetPosition();
	}

	/// <summary>
	/// Reopens the character detail scene for the same character with god-up and skill book
	/// creation enabled.
	/// </summary>
	public void OnFinisheBooklize(){
		var sceneMgr = MonoSingleton<SceneManager>.instance;
		var scene_id = SceneId.CharacterDetail;
		var data = new CharacterDetailData.BootParam();
		data.cid = detailData.cid;
		data.enableGodUp = true;
		data.enableCreateSkillbook = true;
		sceneMgr.SwapCurrentScene(scene_id, data);
	}

	public void OnClosePopup() {
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Without a bonus message the offset is 0. With one, the mark sits half the label width left
	/// of centre plus posYDiff: a width of 200 gives x = -100 - 20 = -120, and the blank areas move
	/// to -160 and -240.
	/// </summary>
	private void controlRookieBonus(){
		int ofsetsetting;
		if(!detailData.isRookieBonusAvailable || string.IsNullOrEmpty(detailData.rookieBonusMessage)){
			this.rookieBonusMessage.text = string.Empty;
			ofsetsetting = 0;
		}
		else{
			this.rookieBonusMessage.text = detailData.rookieBonusMessage;
			this.wakabaMark.transform.localPosition = new Vector3 ((this.rookieBonusMessage.label.width / 2f)*-1f + CharacterDetailMultiBooklize.posYDiff ,this.wakabaMark.transform.localPosition.y,this.wakabaMark.transform.localPosition.z);
			ofsetsetting = CharacterDetailMultiBooklize.posYDiff;
		}
		this.sblankArea.transform.localPosition = new Vector3 (this.sblankArea.transform.localPosition.x,sblankAreaDefaultPositionY + ofsetsetting,this.sblankArea.transform.localPosition.z);
		this.ablankArea.transform.localPosition = new Vector3 (this.ablankArea.transform.localPosition.x,ablankAreaDefaultPositionY + ofsetsetting,this.ablankArea.transform.localPosition.z);
	}

	/// <summary>
	/// Hides the blank count areas, the bonus area and the old warning. The warning sentence shows
	/// the detail's message, or empty text when there is none.
	/// </summary>
	private void adjustUIForBlankDisposal(){
		this.sblankArea.SetActive(false);
		this.ablankArea.SetActive(false);
		this.rookieBonusObjArea.SetActive(false);
		this.booklizeWarnMessageOld.SetActive(false);
		this.booklizeTitleLabel.text = Localization.Get("CHR_DETAIL_MULTIBOOKLIZE_TITLE_BLANK_DISPOSAL");
		this.booklizeWarnSentence.gameObject.SetActive(true);
		if(!string.IsNullOrEmpty(detailData.bookWarnMessage)){
			this.booklizeWarnSentence.text = detailData.bookWarnMessage;
		}
		else{
			this.booklizeWarnSentence.text = string.Empty;
		}
	}

	/// <summary>
	/// In blank disposal mode the move view shows the no-blank wording instead of the usual one.
	/// </summary>
	private void adjustUIForBlankDisposalInMove(){
		this.moveLabelWithBlank.SetActive(false);
		this.moveLabelNoBlank.SetActive(true);
	}
}
