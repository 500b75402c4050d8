///<summary>
///ガチャの詳細
///</summary>
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// OnStartScene requests the card list, OnReceive parses it and starts loading the banner, and
/// OnLoadAsset builds one of three views (rates, selection or contents) once the assets are loaded.
/// Everything else works on the parsed detailData.
/// </summary>
public class GachaDetail : MonoBehaviour {

	/// <summary>
	/// Passed to OnStartScene. onSelected is called with the chosen card's mid by OnTapDone in
	/// selection mode.
	/// </summary>
	public class BootParam {
		public int gid;
		public GachaData.DetailMode mode;
		public OnSelectedCallback onSelected;
	}

	[SerializeField]
	private AssetBundleLoader loader = null;

	[SerializeField]
	private GameObject main = null;

	[SerializeField]
	private ImageLoader imageLoader = null;

	///<summary>
	///トップ部分
	///</summary>
	[SerializeField]
	private UITexture bannerImage = null;

	///<summary>
	///スクロール
	///</summary>
	[SerializeField]
	private UIScrollView scrollView = null;
	[SerializeField]
	private UIScrollContent container = null;
	[SerializeField]
	private GameObject itemPrefab = null;

	///<summary>
	///タイトル
	///</summary>
	[SerializeField]
	private UILabel titleLabel = null;

	//詳細部分のヒエラルキー
	///<summary>
	///コンテンツ
	///</summary>
	[SerializeField]
	private GameObject contentsView = null;

	///<summary>
	///提供割合
	///</summary>
	[SerializeField]
	private GameObject ratingView = null;
	[SerializeField]
	private UIScrollView ratingScrollView = null;
	[SerializeField]
	private UITable ratingTable = null;
	[SerializeField]
	private GameObject ratingMessageItem = null;
	[SerializeField]
	private GameObject ratingTableItem = null;
	[SerializeField]
	private GameObject ratingCautionItem = null;

	///<summary>
	///セレクト
	///</summary>
	[SerializeField]
	private GameObject selectView = null;
	[SerializeField]
	private CharacterIconBase selectedIcon = null;
	[SerializeField]
	private UIScrollView selectScrollView = null;
	[SerializeField]
	private UIScrollContent selectContainer = null;
	[SerializeField]
	private UILabel cautionText = null;
	

	/// <summary>
	/// loaders and detailData are only set in OnReceive, and the view and callback methods read
	/// them without null checks.
	/// </summary>
	private BonusData.Loaders loaders;
	private GachaData.GachaDetailData detailData;
	private OnSelectedCallback onSelected;



	/// <summary>
	/// The main view stays hidden until OnLoadAsset has the banner and data ready.
	/// </summary>
	private void Awake() {
		main.gameObject.SetActive(false);
		scrollView.restrictWithinPanel = true;
		scrollView.disableDragIfFits = true;
	}
	
	public void OnStartScene(object param) {
		// These defaults apply only when param is not a BootParam.
		int gid = 1047080;
		//モード
		GachaData.DetailMode mode = GachaData.DetailMode.Select;

		var bp = param as BootParam;
		if (bp != null) {
			gid = bp.gid;
			mode = bp.mode;
			onSelected = bp.onSelected;
		}
		
		var request = new ProtocolService.DefaultService();
		request.url = "gacha/card_list/";
		request.request.param.Add("gid", gid);
		request.request.param.Add("mode", (int)mode);
		request.onRecieveResponse += OnReceive;
		request.isLoading = false;
		ProtocolManager.Request(request);
		
		// The scene shows the connect loading itself, and only OnLoadAsset hides it again, after
		// the assets have loaded.
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
	}

	public void OnReceive(ProtocolService.ProtocolServiceBase service) {
		//レスポンスデータ
		loader.Clear();

		//レスポンス
		IDictionary<string, object> data = service.responseObject.param;

		//データをパース
		loaders = new BonusData.Loaders(loader);
		detailData = new GachaData.GachaDetailData(loaders, data);

		//ガチャ初期化
		if (detailData.directBanner && detailData.banner != null && !string.IsNullOrEmpty(detailData.banner.imageUrl)) {
			imageLoader.LoadTexture(bannerImage, detailData.banner.imageUrl, true);
		}
		else {
			loader.Add("gacha/banner/" + detailData.gid);
		}
		// The handler is set before Load so completion always reaches OnLoadAsset. Set replaces
		// any earlier handler.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

	public void OnLoadAsset() {
		if (!detailData.directBanner) {
			var texture = loader.LoadObject("gacha/banner/" + detailData.gid, "N.png") as Texture2D;
			if (texture != null) {
				bannerImage.mainTexture = (Texture)texture;
				bannerImage.MakePixelPerfect();
			}
		}
		main.gameObject.SetActive(true);

		//一旦全ての表示をしない
		contentsView.SetActive(false);
		ratingView.SetActive(false);
		selectView.SetActive(false);

		//モードに合わせて初期化
		switch (detailData.mode) {
			//提供割合
			case (GachaData.DetailMode.Rating):
				InitRatingDetail();
				break;
			//選択
			case (GachaData.DetailMode.Select):
				InitSelectDetail();
				break;
			//ガチャ内容
			default:
				InitContentsDetail();
				break;
		}

		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	///<summary>
	///提供割合表示の初期化
	///</summary>
	private void InitRatingDetail() {
		ratingView.SetActive(true);
		titleLabel.text = "提供割合";

		//テーブル上部のメッセージ
		if (!string.IsNullOrEmpty(detailData.rating.msg)) {
			var msgItem = NGUITools.AddChild(ratingTable.gameObject, ratingMessageItem).GetComponent<GachaRateItem>();
			msgItem.SetText(detailData.rating.msg);
		}

		//テーブル
		var tableItem = NGUITools.AddChild(ratingTable.gameObject, ratingTableItem).GetComponent<GachaRateItem>();
		tableItem.SetRatingTable(detailData.rating.rates);
		
		//テーブル下部の注意書き
		var row = NGUITools.AddChild(ratingTable.gameObject, ratingCautionItem).GetComponent<GachaRateItem>();
		if (!string.IsNullOrEmpty(detailData.rating.caution)) {
			row.SetText(detailData.rating.caution);
		}

		ratingTable.Reposition();
		ratingScrollView.ResetPosition();
	}

	///<summary>
	///選択表示
	///</summary>
	private void InitSelectDetail() {
		selectView.SetActive(true);
		titleLabel.text = "出現カード選択";

		if (detailData.selected == null) {
			selectedIcon.gameObject.SetActive(false);
		}
		else {
			selectedIcon.gameObject.SetActive(true);
			selectedIcon.Init(detailData.selected, loaders.iconAsset);
			//現在選択しているカードにマーク
			foreach (var rare in detailData.rares) {
				foreach (var cha in rare.chars) {
					if (cha.mid == detailData.selected.mid) {
						cha.select = 1;
						break;
					}
				}
			}
		}

		//選択カードをタップで詳細
		selectedIcon.onClickCallback = OpenCharacterDetail;
		selectedIcon.DisableLongTap(true);

		//スクロールを初期化
		selectContainer.ResetAll();
		selectContainer.onInitializeItem = OnInitializeItem;
		selectContainer.minIndex = 0;
		// An empty rares list gives maxIndex -1 and creates no rows.
		selectContainer.maxIndex = detailData.rares.Count - 1;

		// Only the first rows get objects here, at most 10. With 25 rows, realIdx 0 to 9 are
		// built, and the container is given the range 0 to 24 and the callback for the rest.
		for (int i = 0, max = Math.Min(detailData.rares.Count, 10); i < max; i++) {
			var child = NGUITools.AddChild(selectContainer.gameObject, itemPrefab);
			OnInitializeItem(child, 0, i);
		}

		//注意書き
		if (!string.IsNullOrEmpty(detailData.caution)) {
			cautionText.text = detailData.caution;
		}

		selectContainer.SortBasedOnScrollMovement();
		selectScrollView.ResetPosition();
	}

	///<summary>
	///内容表示
	///</summary>
	private void InitContentsDetail() {
		contentsView.SetActive(true);
		titleLabel.text = "ガチャ内容";

		//スクロールを初期化
		container.ResetAll();
		container.onInitializeItem = OnInitializeItem;
		container.minIndex = 0;
		container.maxIndex = detailData.rares.Count - 1;
		for (int i = 0, max = Math.Min(detailData.rares.Count, 10); i < max; i++) {
			var child = NGUITools.AddChild(container.gameObject, itemPrefab);
			OnInitializeItem(child, 0, i);
		}
		container.SortBasedOnScrollMovement();
		scrollView.ResetPosition();
	}
	
	///<summary>
	///戻る
	///</summary>
	public void OnClickCancel() {
		// Removes this scene by the id on its SceneRoot.
		var sceneId = GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(sceneId);
	}

	///<summary>
	///終了（ガチャ絞込み選択時のみ）
	///</summary>
	public void OnTapDone() {
		// Having no selection, or a mid of 0, works the same as pressing back. Otherwise the
		// chosen mid goes to onSelected, and the scene is not removed here.
		if (selectedIcon.data == null || selectedIcon.data.mid == 0) {
			//選択していなかった場合は戻るのと同じ動作
			OnClickCancel();
			return;
		}
		if (onSelected != null) {
			onSelected(selectedIcon.data.mid);
		}
	}

	///<summary>
	///アイテムが描画されたとき
	///</summary>
	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx) {
		// wrapIdx is not used; realIdx indexes detailData.rares. Only Select mode assigns tap
		// handlers, so in other modes a tap falls through to the row's own character detail.
		GachaDetailRareItem rareItem = obj.GetComponent<GachaDetailRareItem>();
		
		if (detailData.mode == GachaData.DetailMode.Select) {
			//選択モードなら選択を持たせる
			rareItem.onTapCharacter = OnTapCharacter;
			//長押しされたら詳細を開く
			rareItem.onLongTapCharacter = OpenCharacterDetail;
		}

		// Handlers are assigned before Init because the row wires up long taps only if a handler
		// exists when Init runs.
		rareItem.Init(loaders, detailData.rares[realIdx]);
	}

	///<summary>
	///キャラをタップした時の処理（選択モードのみ）
	///</summary>
	private void OnTapCharacter(CharacterIconBase charIcon) {
		//選択状態全解除
		foreach (var rare in detailData.rares) {
			foreach (var cha in rare.chars) {
				cha.select = 0;
			}
		}
		foreach (var child in selectContainer.childrens) {
			var rareItem = child.gameObject.GetComponent<GachaDetailRareItem>();
			if (rareItem != null) {
				rareItem.ClearAllSelect();
			}
		}
		charIcon.data.select = 1;
		charIcon.SelectMark(1);
		
		//キャラ情報を上のアイコンに反映
		selectedIcon.gameObject.SetActive(true);
		selectedIcon.Init(charIcon.data, loaders.iconAsset);
		selectedIcon.ResetSelect(true);
	}

	///<summary>
	///キャラ詳細を開く
	///</summary>
	private void OpenCharacterDetail(CharacterIconBase charIcon) {
		CharacterDetailData.BootParam param = new CharacterDetailData.BootParam();
		param.isMaster = true;
		param.mid = charIcon.data.mid;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
	}


	/// <summary>
	/// Receives the mid of the selected card.
	/// </summary>
	public delegate void OnSelectedCallback(long mid);
}
