/*
 * Builds one entry of the gacha list from a GachaData.Gacha. Init sorts the gacha's price tables
 * into single, multi and ticket slots, and picks the serialized button layout whose buttons cover
 * exactly that mix of slots. It then fills the wallet balances, deadline, message board and stamp
 * sheet, and either loads the banner from a URL or queues an asset bundle. OnLoadAsset must run
 * after that bundle loader finishes, to apply the banner and the select-board icon. Taps open
 * detail, rate or web-view scenes, and choosing a pick-up character posts it to the server and
 * reloads the select board.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaListItem : MonoBehaviour
{
	/// <summary>
	/// Handlers receive this item's own Gacha data, so one handler can serve every item in the
	/// list.
	/// </summary>
	public delegate void OnClickImage(GachaData.Gacha data);

	public OnClickImage onClickImage;
	public OnClickImage onClickStamp;

	[SerializeField]
	private UITexture texture;
	[SerializeField]
	private UILabel limitDate;
	[SerializeField]
	private Wallet tickets;
	[SerializeField]
	private Wallet souls;
	[SerializeField]
	private GameObject stampSheet;
	[SerializeField]
	private GameObject dropDetailBtn;
	[SerializeField]
	private GameObject dropRateBtn;
	[SerializeField]
	private GachaBillbord billbord;
	[SerializeField]
	private GachaInfoBoard gachaInfoBoard;
	[SerializeField]
	private GachaSelectBoard selectBoard;

	/// <summary>
	/// Set only by Init and read only through Index and DataIndex; nothing else in this class uses
	/// them.
	/// </summary>
	private int index;
	private int dataIndex;
	private GachaData.Gacha data;

#region ButtonInfo
	/// <summary>
	/// Candidate button layouts; GetButtonInfo picks the one whose buttons' types combine to
	/// exactly the gacha's slots.
	/// </summary>
	[SerializeField]
	private List<GButtonInfo> buttonInfo = new List<GButtonInfo>();

	/// <summary>
	/// Replaces the matched layout when the gacha has a bonus board and only the Single slot;
	/// bgMultiButtonInfo is used for every other bonus gacha and for every select gacha.
	/// </summary>
	[SerializeField]
	private GButtonInfo bgSingleButtonInfo = new GButtonInfo();

	[SerializeField]
	private GButtonInfo bgMultiButtonInfo = new GButtonInfo();
#endregion

	public GachaData.Gacha Data { get { return this.data; } }
	public int Index { get { return this.index; } }
	public int DataIndex { get { return this.dataIndex; } }

	/// <summary>
	/// ガチャボタン定義
	/// </summary>
	[System.Flags]
	public enum GTYPE
	{
		None = 0,
		/// <summary>
		/// Each value is a separate bit so a gacha's slots can be OR-ed together, e.g. Single |
		/// Ticket = 5.
		/// </summary>
		Single = 1,
		Multi = 2,
		Ticket = 4,
	}

	/// <summary>
	/// ガチャボタン
	/// </summary>
	[System.Serializable]
	public class GButton {
		/// <summary>ボタン種別</summary>
		[SerializeField]
		public GTYPE type;

		/// <summary>ボタン</summary>
		[SerializeField]
		public GachaExecuteButton btn;

		/// <summary>ボタン位置</summary>
		[SerializeField]
		public Vector2 pos;
	}

	/// <summary>
	/// ガチャボタン情報
	/// </summary>
	[System.Serializable]
	public class GButtonInfo {
		/// <summary>
		/// Cached OR of all button types. While it is still None it is recomputed on every read, so
		/// an empty button list is rescanned each time.
		/// </summary>
		private GTYPE _types;

		[SerializeField]
		public List<GButton> buttons = new List<GButton>();

		public GTYPE types {
			get {
				if(this._types == GTYPE.None) {
					foreach(GButton btn in this.buttons) {
						this._types |= btn.type;
					}
				}
				return this._types;
			}
		}
	}

	/// <summary>
	/// 財布
	/// </summary>
	[System.Serializable]
	public class Wallet {
		[SerializeField]
		public GameObject container;
		[SerializeField]
		public UILabel num;
		[SerializeField]
		public UITexture currency;
		/// <summary>
		/// Set by Init to the first qualifying price table; null hides the wallet container.
		/// </summary>
		[HideInInspector]
		public GachaData.GachaTable info;
	}

	/// <summary>
	/// True only for item-paid tables with sub-type TICKET; Init files such tables under the Ticket
	/// slot whether they are single or multi.
	/// </summary>
	public bool IsTicket(GachaData.GachaTable t)
	{
		return (t.payType == GachaData.PAYTYPE.ITEM && t.paySubType == GachaData.PAYSUBTYPE.TICKET);
	}

	/// <summary>
	/// ガチャリストデータ初期化
	/// </summary>
	public void Init(int index, int dataIndex, GachaData.Gacha data, OnClickImage clickimage, GachaExecuteButton.OnClickGachaExecute clickbtn, ImageLoader imageLoader, AssetBundleLoader loader)
	{
		this.index = index;
		this.dataIndex = dataIndex;
		this.data = data;
		this.onClickImage = clickimage;

		// ガチャ情報のリストクリア
		this.tickets.info = null;
		this.souls.info = null;

		// Pre-seeds every GTYPE key, None included, so the gTables lookups below never fail on a
		// missing key.
		Dictionary<GTYPE, GachaData.GachaTable> gTables = new Dictionary<GTYPE, GachaData.GachaTable>();
		foreach(GTYPE value in System.Enum.GetValues(typeof(GTYPE))) {
			gTables[value] = null;
		}

		GTYPE listTypes = GTYPE.None;

		List<string> messages = new List<string>();
		// A later table for the same slot overwrites an earlier one in gTables, while listTypes
		// accumulates slots, e.g. one single table and one ticket table give Single | Ticket.
		foreach(GachaData.GachaTable t in data.tables) {
			GTYPE type = GTYPE.None;
			switch(t.gachaType) {
			case GachaData.GACHATYPE.SINGLE:
				type = (IsTicket(t)) ? GTYPE.Ticket : GTYPE.Single;
				break;
			case GachaData.GACHATYPE.MULTI:
				type = (IsTicket(t)) ? GTYPE.Ticket : GTYPE.Multi;
				break;
			}

			if(type != GTYPE.None) {
				gTables[type] = t;
				listTypes |= type;

				// Only item-paid tables feed the wallets: isTicket ones go to the ticket wallet
				// and the rest to the souls wallet; other pay types show no balance.
				switch(t.payType) {
				case GachaData.PAYTYPE.ITEM:
					if(t.isTicket) {
						if(this.tickets.info == null) {
							this.tickets.info = t;
						}
					} else {
						if(this.souls.info == null) {
							this.souls.info = t;
						}
					}
					break;
				}


				if(!string.IsNullOrEmpty(t.info_text)) {
					messages.Add(t.info_text);
				}
			}
		}

		// Null when no layout matches listTypes exactly; then no execute button is activated
		// unless a bonus or select board supplies a layout.
		GButtonInfo bInfo = GetButtonInfo(listTypes);
		if(data.bonusGacha != null) {
			// Reads tables[0] for the pay item image, so a bonus gacha needs at least one table.
			this.gachaInfoBoard.Show(data.bonusGacha, imageLoader, data.tables[0].payItemUrl);
			if(listTypes == GTYPE.Single) {
				bInfo = this.bgSingleButtonInfo;
			} else {
				bInfo = this.bgMultiButtonInfo;
			}
		}

		// セレクト出現ガチャ
		if(data.selectGacha != null) {
			// This check runs after the bonus check, so a select gacha ends up with the multi
			// layout even when it also has a bonus.
			this.selectBoard.Show(loader, data.selectGacha);
			bInfo = this.bgMultiButtonInfo;
		}

		if(bInfo != null) {
			foreach(GButton gBtn in bInfo.buttons) {
				GachaData.GachaTable t = null;
				switch(gBtn.type) {
				case GTYPE.Single:
					t = gTables[GTYPE.Single];
					// With a bonus board, the shown price becomes the bonus after-price and the
					// popup text is dropped. This writes into the table object held in
					// data.tables, not into a copy.
					if(data.bonusGacha != null && t != null) {
						t.priceNow = data.bonusGacha.aftr;
						t.popup_text = null;
					}
					break;

				case GTYPE.Multi:
					t = gTables[GTYPE.Multi];
					if(data.bonusGacha != null && t != null) {
						t.priceNow = data.bonusGacha.aftr;
						t.popup_text = null;
					}
					break;

				case GTYPE.Ticket:
					t = gTables[GTYPE.Ticket];
					break;
				}

				// A button whose slot has no table is not hidden, only skipped. A matching button
				// is activated, moved to its serialized position and bound to its table.
				if(t != null) {
					gBtn.btn.gameObject.SetActive(true);
					gBtn.btn.transform.localPosition = gBtn.pos;
					gBtn.btn.Init(t, imageLoader);
					// コールバック登録
					if(clickbtn != null) {
						gBtn.btn.onExecute = clickbtn;
					}
				}
			}
		}

		// 財布の残高表示
		if(this.tickets.info != null) {
			this.tickets.container.SetActive(true);
			this.tickets.num.text = string.Format("{0}枚", this.tickets.info.have_num);
			imageLoader.LoadTexture(this.tickets.currency, this.tickets.info.payItemUrl);
		} else {
			this.tickets.container.SetActive(false);
		}

		if(this.souls.info != null) {
			this.souls.container.SetActive(true);
			this.souls.num.text = string.Format("{0}個", this.souls.info.have_num);
			imageLoader.LoadTexture(this.souls.currency, this.souls.info.payItemUrl);
		} else {
			this.souls.container.SetActive(false);
		}

		// An empty end_time means the gacha has no deadline and hides the label.
		if(!string.IsNullOrEmpty(data.end_time)) {
			this.limitDate.gameObject.SetActive(true);
			this.limitDate.text = data.end_time;
		} else {
			this.limitDate.gameObject.SetActive(false);
		}

		this.dropRateBtn.SetActive(data.enableRateBtn);

		this.billbord.SetMessages(messages);

		// A stampId of 0 means the gacha has no stamp card.
		this.stampSheet.SetActive((data.stampId != 0));

		// Direct banners load from img_url right away. Other banners are only queued here under
		// gacha/banner/<gid> and applied in OnLoadAsset once the bundle loader has finished.
		if(data.directBanner) {
			imageLoader.LoadTexture(this.texture, data.img_url, true);
		} else {
			loader.Add("gacha/banner/" + data.gid);
		}
	}

	/// <summary>
	/// Call after the loader passed to Init has loaded. A missing L.png leaves the banner texture
	/// unchanged.
	/// </summary>
	public void OnLoadAsset(AssetBundleLoader loader, ImageLoader imageLoader)
	{
		if(data.selectGacha != null) {
			this.selectBoard.OnLoadAsset(data.selectGacha);
		}

		if(data.directBanner) {
			return;
		}

		Texture2D tex = loader.LoadObject("gacha/banner/" + data.gid, "L.png") as Texture2D;
		if(tex != null) {
			this.texture.mainTexture = tex;
			this.texture.MakePixelPerfect();
		}
	}

	public void OnPressImage()
	{
		if(this.onClickImage != null) {
			this.onClickImage(this.data);
		}
	}

	/// <summary>
	/// 押下したコールバック
	/// </summary>
	public void OnPressStamp()
	{
		if(this.onClickStamp != null) {
			this.onClickStamp(this.data);
		}
	}

	/// <summary>
	/// アセットファイル名
	/// </summary>
	private string AssetName()
	{
		return "gacha_banner/gacha_banner_" + this.data.id.ToString();
	}

	/// <summary>
	/// 排出内容確認ボタン
	/// </summary>
	public void OnTapDetail()
	{
		var param = new Gacha.GachaDetail.BootParam();
		param.gid = data.gid;
		param.mode = GachaData.DetailMode.Contents;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.GachaDetail, param);
	}

	/// <summary>
	/// 排出率ボタン
	/// </summary>
	public void OnTapRate()
	{
		// isWebviewRate chooses between a web page keyed by gid and the in-game detail scene in
		// Rating mode.
		if(data.isWebviewRate) {
			CommonWebView.BootParam param = new CommonWebView.BootParam();
			param.type = CommonWebView.TYPE.GACHARATE;
			param.urlid = data.gid;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.CommonWebView, param);
		} else {
			var param = new Gacha.GachaDetail.BootParam();
			param.gid = data.gid;
			param.mode = GachaData.DetailMode.Rating;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.GachaDetail, param);
		}
	}

	/// <summary>
	/// 選択中のキャラ
	/// </summary>
	public void OnTapSelect()
	{
		var param = new Gacha.GachaDetail.BootParam();
		param.gid = data.gid;
		param.mode = GachaData.DetailMode.Select;
		// The detail scene reports the chosen item, and OnSelected sends that item's mid to the
		// server.
		param.onSelected = item => this.OnSelected(item.mid);
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.GachaDetail, param);
	}

	/// <summary>
	/// The connecting loader shown here stays up until OnLoadGachaSelectAsset hides it, after the
	/// response arrives and the icon has reloaded.
	/// </summary>
	private void OnSelected(long mid)
	{
		// サーバーに現在選択してるキャラを送る
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "gacha/select/";
		service.request.param.Add("gid", data.gid);
		service.request.param.Add("mid", mid.ToString());
		service.onRecieveResponse += this.OnReceiveGachaSelect;
		service.isLoading = false;
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		ProtocolManager.Request(service);
	}

	private void OnReceiveGachaSelect(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> res_param = service.responseObject.param;
		object obj;
		// If the response has no mid this stays 0, so Show below registers no icon to load.
		int mid = 0;
		if(res_param.TryGetValue("mid", out obj)) {
			mid = int.Parse(obj.ToString());
		}

		// Reuses the select board's own loader. Show registers the new mid on it, and Load fires
		// OnLoadGachaSelectAsset when it finishes.
		AssetBundleLoader loader = this.selectBoard.GetLoader();
		data.selectGacha.mid = mid;
		this.selectBoard.Show(loader, data.selectGacha);
		EventDelegate.Set(loader.onLoad, this.OnLoadGachaSelectAsset);
		loader.Load(true);
	}

	private void OnLoadGachaSelectAsset()
	{
		this.selectBoard.OnLoadAsset(data.selectGacha);
		// Closes the selection scene opened by OnTapSelect and hides the loader shown in
		// OnSelected.
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.GachaDetail);
		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	/// <summary>
	/// ボタン情報取得
	/// </summary>
	private GButtonInfo GetButtonInfo(GTYPE types)
	{
		// Returns the first layout whose combined types equal the argument exactly; e.g. Single |
		// Multi does not match a layout with only Single buttons. Returns null when nothing
		// matches.
		foreach(GButtonInfo bInfo in this.buttonInfo) {
			if(bInfo.types == types) {
				return bInfo;
			}
		}
		return null;
	}
}
