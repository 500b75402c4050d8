/*
 * Shows the full character list as a scrollable icon grid and marks which characters the player
 * owns. OnStartScene loads the saved sort settings and asks the server for owned and hidden ids.
 * OnReceiveResponse builds the list from master data minus the hidden ids and starts asset
 * loading. OnLoadAsset then resets the filters and calls OnSelectedSort, which sorts, filters by
 * toggle and refills the scroll. Sort settings persist in PlayerPrefs under scene-scoped keys, and
 * the parent popup is notified when the view opens, closes or is cancelled.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using MasterData;


/// <summary>
/// 魔女の書(キャラ一覧) シーン
/// </summary>
public class CharacterBook : PopupParentInterface
{
  // AssetBundleLoader
  [SerializeField] AssetBundleLoader loader;
  // 表示する Objs.
  [SerializeField] GameObject main;
  // Scrollバー
  [SerializeField] UIScrollCharacterIcon scrollIcon;
  // ソートボタン
  [SerializeField] UILabel sortButtonLabel;
  // 所持数表示
  [SerializeField] UILabel numCount;
  // ToggleButtons
  [SerializeField] List<UIToggle> toggles = new List<UIToggle>();

  CharacterIconAsset iconAsset = null;
  /// <summary>
  /// Passed to scrollIcon.Setup as its first argument each time the list is rebuilt.
  /// </summary>
  int numCacheItem = 14;
  CharacterListData.CharList listData = null;
  PopupParentInterface popupParent = null;

  // ソート設定
  SortMenu.Result sortStatus = null;
  /// <summary>
  /// Last applied sort type and order; OnSelectedSort falls back to these when a result arrives
  /// with sort type NONE.
  /// </summary>
  SortMenu.TYPE beforeSortType = SortMenu.TYPE.RARE;
  SortMenu.ORDER_TYPE beforeOrderType = SortMenu.ORDER_TYPE.DESC;
  List<int> filters = new List<int> ();

  /// <summary>
  /// Keys are prefixed with the scene id of the SceneRoot on this object or a parent, so each scene
  /// keeps its own saved sort.
  /// </summary>
  string sortKey { get { return this.GetComponentInParent<SceneRoot>().sceneId + ":CharBookSort"; } }
  string orderKey { get { return this.GetComponentInParent<SceneRoot>().sceneId + ":CharBookOrder"; } }

  void Awake () {
    // Stays hidden until OnLoadAsset shows it.
    main.gameObject.SetActive (false);
    // iconAssetの生成
    iconAsset = new CharacterIconAsset (loader);
  }

  public void OnStartScene (object param) {
    // A param that is not a PopupParentInterface leaves popupParent null, so every parent
    // notification is skipped.
    popupParent = param as PopupParentInterface;
    LoadSortParam ();
    // サーバからデータを取得.
    var service = new ProtocolService.DefaultService ();
    service.url = "book/character/";
    service.onRecieveResponse += OnReceiveResponse;
    service.isLoading = false;
    ProtocolManager.Request (service);
    MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT);
  }

  void OnReceiveResponse (ProtocolService.ProtocolServiceBase service) {
    var param = service.responseObject.param;
    // loaderで呼び出すAssetBundleの名前を登録（あとで）
    loader.Clear ();

    // 所持idリスト
    Dictionary<long, int> date_jikan = new Dictionary<long, int> ();
    // Each owned id is stored as a key with value 1; only the keys are used, and a repeated id
    // makes Add throw.
    object object_list;
    if (param.TryGetValue ("own_ids", out object_list)) {
      var ids = object_list as object[];
      foreach (var id in ids) {
        date_jikan.Add (long.Parse (id.ToString ()), 1);
      }
    }

    // 除外id
    List<long> listIgnoreId = new List<long> ();
    if (param.TryGetValue ("hide_ids", out object_list)) {
      var list = object_list as object[];
      for (int i = 0; i < list.Length; ++i) {
        listIgnoreId.Add (long.Parse (list [i].ToString ()));
      }
    }

    // Collection用データの生成
    listData = new CharacterListData.CharList ();
    // MasterDataの生成
    var charaList = MonoSingleton<DataManager>.instance.AllCharacterList ();
    foreach (var mc in charaList) {
      // IDが除外IDリストに含まれているか
      if (listIgnoreId.Where(m => m == mc.id).Count() > 0){continue;}

      // List<CharacterListData.Char>の生成
      var char_data = new CharacterListData.Char(mc);
      // A character whose id is not among the owned ids is marked disabled.
      char_data.disable = !date_jikan.ContainsKey(char_data.mid);
      listData.charList.Add (char_data);

      // 使用するアセットを登録
      iconAsset.AddLoadMasterId(char_data.mid);
    }
    // Shows owned count over listed count; for example, 12 owned ids and 80 non-hidden characters
    // give "12/80". Owned ids that are also hidden still count in the first number.
    numCount.text = string.Format("{0}/{1}", date_jikan.Count, listData.charList.Count);

    // アセットの非同期読込
    loader.Load (true);
  }

  // データ読込が完了したとき
  public void OnLoadAsset () {
    main.gameObject.SetActive (true);

    // フィルター
    filters.Clear ();
    foreach (var v in toggles) {
      v.value = false;
    }

    // ソート
    OnSelectedSort (sortStatus);

    // panel表示
    MonoSingleton<SceneManager>.instance.HideLoading();

    if (popupParent != null) {
      popupParent.OnOpenPopup ();
    }
  }

  /// ソート条件読込
  public void LoadSortParam () {
    // Created once; later calls only overwrite its fields from PlayerPrefs, which default to RARE,
    // descending.
    if (sortStatus == null) {
      sortStatus = new SortMenu.Result (SortMenu.MODE.CHAR);
    }
    sortStatus.sortType = (SortMenu.TYPE)PlayerPrefs.GetInt(sortKey, (int)SortMenu.TYPE.RARE);
    sortStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt (orderKey, (int)SortMenu.ORDER_TYPE.DESC);
    sortStatus.isBookSort = true;
  }

  /// ソート条件書き込み
  public void SaveSortParam () {
    // Does nothing until LoadSortParam has created the status.
    if (sortStatus != null) {
      PlayerPrefs.SetInt (sortKey, (int)sortStatus.sortType);
      PlayerPrefs.SetInt (orderKey, (int)sortStatus.orderType);
    }
  }

  public void OnSelect (CharacterIcon icon) {
    CharacterDetailData.BootParam param = new CharacterDetailData.BootParam ();
    param.parent = this;
    // Opens the detail scene in master mode for the tapped icon's mid, with this object as the
    // parent.
    param.mid = icon.data.mid;
    param.isMaster = true;
    MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
  }

  override public void OnOpenPopup () {}

  override public void OnClosePopup () {}

  // キャンセル
  public void OnClickCancel ()
  {
    // Cancel and return differ only in which parent callback they fire before removing this scene.
    if (popupParent != null) {
      popupParent.OnCancelPopup ();
    }
    var id = GetComponent<SceneRoot> ().sceneId;
    MonoSingleton<SceneManager>.instance.RemoveScene (id);
  }

  // 戻る
  public void OnClickReturn ()
  {
    if (popupParent != null) {
      popupParent.OnClosePopup ();
    }
    var id = GetComponent<SceneRoot> ().sceneId;
    MonoSingleton<SceneManager>.instance.RemoveScene (id);
  }

  public void OnClickSortMenu () {
    SortMenu.BootParam boot = new SortMenu.BootParam ();
    boot.onSelected = OnSelectedSort;
    boot.initStatus = sortStatus;
    MonoSingleton<SceneManager>.instance.AddScene(SceneId.SortMenu, boot);
  }

  public void OnValueChange () {
    bool isChanged = false;
    foreach (var v in toggles) {
      // Each toggle's GameObject name must be an integer attribute id, or int.Parse throws.
      var tg = int.Parse (v.name);
      if(v.value){
        if (filters.Contains (tg) == false) {
          filters.Add (tg);
          isChanged = true;
        }
      } else {
        if (filters.Contains (tg)) {
          filters.Remove (tg);
          isChanged = true;
        }
      }
    }

    // Rebuilds only when the set of checked attributes actually changed.
    if (isChanged) {
      OnSelectedSort (sortStatus);
    }
  }

  public void OnSelectedSort (SortMenu.Result result) {

    // A null result skips all rebuilding but still removes the SortMenu scene.
    if (result != null) {
      //キャンセルした時には、ボタンの表示をソートの１番前に戻す
      if (result.sortType == SortMenu.TYPE.NONE) {
        // A NONE result reuses the previous type and order; for example, after RARE/DESC was
        // applied, the list is sorted again as RARE/DESC.
        result.sortType = beforeSortType;
        result.orderType = beforeOrderType;
      }

      // ソート処理
      listData.SortCharacter (result);
      // スクロールを片付ける
      scrollIcon.ClearAll ();
      // フィルターを判断
      var tgs = new List<int>();
      foreach (var tg in toggles) {
        if (tg.value) {
          tgs.Add (int.Parse (tg.name));
        }
      }
      // スクロールにデータを登録してく。
      foreach (var d in listData.charList) {
        // With no toggles checked, every character is shown; otherwise only those whose attr
        // matches a checked toggle's id.
        if (tgs.Count == 0 || tgs.Contains (d.attr)) {
          d.sortDispParam = d.getSecondName (result.sortType);
          scrollIcon.AddIconData (d);
        }
      }
      // スクロールを始める
      scrollIcon.scrollContent.ResetAll ();
      scrollIcon.Setup (numCacheItem, iconAsset, 0);
      // OnClickCallback設定
      scrollIcon.onSelect = OnSelect;
      // リセットポジション
      scrollIcon.ResetPosition ();
      // Stored before saving, so SaveSortParam writes this result.
      sortStatus = result;
      // 再生成用に前回のタイプを保持しておく
      beforeSortType = result.sortType;
      beforeOrderType = result.orderType;
      // ソートボタン名前変更
      sortButtonLabel.text = SortMenu.Utility.getSortString (result);

      // ソート時にキャッシュを保存する
      SaveSortParam();
    }

    // Runs on every call, including those from OnLoadAsset and OnValueChange.
    MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SortMenu);
  }
}
