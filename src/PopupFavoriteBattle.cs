/*
 * Runs the favorite-battle popup for one user: it requests the saved records, parses them, waits
 * for their icons to load, then fills three FavoriteBattle slots and wires their callbacks.
 * Replaying asks the server for a battle and hands it to BattleLoader. Deleting goes through a
 * confirm panel whose preview slot and DeleteNo are set by OnReplayDelete before OnDeleteExecute
 * runs. bootparam.userID is used by every request and also decides which side of each record
 * counts as the player. Closing sends each record's open_status back and removes the scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupFavoriteBattle : MonoBehaviour
{
    [SerializeField] private AssetBundleLoader loader;
    [SerializeField] private GameObject Battlelist;
    [SerializeField] private GameObject DeleteConfirm;
    [SerializeField] private GameObject Popup;
    [SerializeField] private FavoriteBattle Deletebattle;
    [SerializeField] private BattleLoader battleLoader;
    /// <summary>
    /// Built in Awake on top of loader, so it exists before any response is parsed; every record
    /// and slot shares it.
    /// </summary>
    private CharacterIconAsset iconAsset;
    private CharacterProfileData.Char favoriteChara;

    [SerializeField] List<FavoriteBattle> battles = new List<FavoriteBattle>();
    List<FavoriteBattleData.Data> battle_datas = new List<FavoriteBattleData.Data>();

    private ColosseumEntryBase entryView;    
    /// <summary>
    /// Written by OnReplayDelete and read by OnDeleteExecute, so the confirm panel must be opened
    /// through OnReplayDelete first.
    /// </summary>
    private int DeleteNo; 
    [HideInInspector] public string comment;

    private CharacterProfile parent;
    private GameObject buttonObject;

    public  class BootParam  //ブートパラメータ
    {
        public string userID;
        public ColosseumPopupFavoriteBattleRecord recordPopup;

    }

    private PopupFavoriteBattle.BootParam bootparam;

    /// <summary>
    /// UIの初期化
    /// </summary>
    void Awake()
    {
        iconAsset = new CharacterIconAsset(loader);
    }

    public void OnStartScene(object param)
    {
        // The list panel stays hidden until OnLoadAsset fills it.
        Popup.gameObject.SetActive(false);
        //ブートパラメータのセット
        bootparam = param as BootParam;

        RequestFavoriteBattle();
    }

    /// <summary>
    /// 再生リストの取得を要求
    /// </summary>
    public void RequestFavoriteBattle()
    {
        ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        service.url = "colosseum/favorite/";
        service.onRecieveResponse += OnReceiveFavoriteBattle;
        // The same userID is passed as targetUid when parsing the response, so records are shown
        // from this user's side.
        service.request.param.Add("uid", bootparam.userID);
        service.isLoading = false;
        ProtocolManager.Request(service);
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
    }

    /// <summary>
    /// リクエストのレスポンスが帰ってきた時に呼ばれるメソッドを管理
    /// </summary>
    public void OnReceiveFavoriteBattle(ProtocolService.ProtocolServiceBase service)
    {
        // Clearing both before parsing lets a refresh after a delete start from scratch, and the
        // icon registrations made while parsing come after the clear.
        loader.Clear();
        battle_datas.Clear();

        IDictionary<string, object> param = service.responseObject.param;

        object tmp;
        if (param.TryGetValue("favorite_list", out tmp))
        {
            foreach (object obj in tmp as object[])
            {
                FavoriteBattleData.Data data = new FavoriteBattleData.Data(this.iconAsset, obj as IDictionary<string, object>, bootparam.userID);
                battle_datas.Add(data);
            }
        }
        
        //キャッシュが読み込まれているかどうかをチェック
        loader.Load(true);
    }

    /// <summary>
    /// キャッシュの読み込みが終わった後に呼ばれる
    /// </summary>
    public void OnLoadAsset()
    {
        //各UIを初期状態に戻す
        this.Popup.gameObject.SetActive(true);
        // Slot i shows record i. Callbacks are assigned with =, so a later refresh replaces them
        // instead of stacking duplicates.
        for (int i = 0; i < 3; i++) 
        {
            battles[i].Init(this.iconAsset, this.battle_datas[i]);
            battles[i].myUnit.onClickCallback = OnClickIcon;
            battles[i].enemyUnit.onClickCallback = OnClickIcon;
            battles[i].onTapDelete = OnReplayDelete;
            battles[i].onTapReplay = OnReplayExecute;
        }
        MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
    }

    /// <summary>
    /// バトルアイコンボタンが押された時に呼ばれるメソッド
    /// </summary>
    public void OnReplayExecute(FavoriteBattle battle)
    {
        // Taps on an empty slot send nothing.
        if (battle.data.register_flg != 0)
        {
            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "colosseum/favorite/replay/";
            service.request.param.Add("uid", bootparam.userID);
            service.request.param.Add("no", battle.data.no);
            service.onRecieveResponse += this.OnReceiveFavoriteBattleReplay;
            service.isLoading = false;
            ProtocolManager.Request(service);
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
        }
    }

    /// <summary>
    /// バトル再生のリクエストのレスポンスが帰ってきた時に呼ばれるメソッドを管理
    /// </summary>
    public void OnReceiveFavoriteBattleReplay(ProtocolService.ProtocolServiceBase service)
    {
        IDictionary<string, object> param = service.responseObject.param;
        object tmp;
        string status = string.Empty;
        // status is only logged; whether a replay starts depends on the battle key alone.
        if (param.TryGetValue("status", out tmp))
        {
            status = tmp.ToString();
        }

        Debug.Log(status);

        if (param.TryGetValue("battle", out tmp))
        {
            BattleData.BattleDirection battleDirection = new BattleData.BattleDirection(tmp as IDictionary<string, object>);

            // Other scenes are hidden before the battle starts; OnBattleFinished is the matching
            // step that calls AllScenesReverseHide and brings back the header and footer.
            MonoSingleton<SceneManager>.instance.AllScenesHide(SceneId.PopupFavoriteBattle);
            battleLoader.BattleStart(battleDirection, 0f, 0f, false, false, false);
        }
        else
        {
            // Without battle data only the loading overlay is removed, leaving the popup as it
            // was.
            MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
        }
        
    }

    /// <summary>
    /// バトルが終了した後に呼ばれるメソッドを管理
    /// </summary>
    public void OnBattleFinished()
    {
        MonoSingleton<SceneManager>.instance.AllScenesReverseHide();
        MonoSingleton<SceneManager>.instance.ShowHeader(true);
        MonoSingleton<SceneManager>.instance.ShowFooter(true);
    }
    /// <summary>
    /// 削除ボタンが押された時に呼ばれるメソッド 
    /// テキストなどを設定し、確認のポップアップを表示
    /// </summary>
    public void OnReplayDelete(FavoriteBattle battle)
    {      
        DeleteNo = battle.data.no;
        // Reuses FavoriteBattle.Init on the confirm panel's own slot; because Init resets
        // visibility first, the preview matches this record.
        Deletebattle.Init(iconAsset, battle.data);
        DeleteConfirm.SetActive(true);       
    }

    /// <summary>
    /// 削除の確認ポップアップにあるボタンが押された時に呼ばれるメソッド
    /// 削除のリクエスト、表示をするかどうかのリクエスト
    /// </summary>
    public void OnDeleteExecute()
    {
        ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        service.url = "colosseum/favorite/delete/";
        service.request.param.Add("no", DeleteNo);
        service.onRecieveResponse = (ProtocolService.ProtocolServiceBase response) =>
        {
            // When opened from a record popup, that popup is told about the deletion and this
            // scene closes; otherwise the list is fetched again, and the OnLoadAsset that follows
            // hides the loading overlay.
            if (this.bootparam.recordPopup != null)//ポップアップから表示された場合
            {
                this.bootparam.recordPopup.OnFinishDeleted();
                MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.PopupFavoriteBattle);            
                MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
            }
            else
            {
                RequestFavoriteBattle();
                DeleteConfirm.SetActive(false);
            }

        };
        service.isLoading = false;
        ProtocolManager.Request(service);
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
    }

    /// <summary>
    /// ×が押された時に呼ばれるメソッド
    /// </summary>
    public void OnClose()
    {
        // Each record's current open_status is sent without checking whether it changed and
        // without a response handler, and the scene is removed right away. These Data objects are
        // the same ones the slots hold, so changes made by OnTapSlideSwitch reach here.
        for (int i = 0; i < 3; i++)
        {
            Debug.LogError("index" + i);
            if (this.battle_datas[i] != null)
            {
                ProtocolService.DefaultService service = new ProtocolService.DefaultService();
                service.url = "colosseum/favorite/open/";
                Debug.LogError("No" + this.battle_datas[i].no);
                int index = this.battle_datas[i].no;

                service.request.param.Add("no", index);
                service.request.param.Add("open_flg", this.battle_datas[i].open_status);

                ProtocolManager.Request(service);
            }
            else
            {
                Debug.Log("Bad");
            }
        }

        MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.PopupFavoriteBattle);
    }

    private void OnClickIcon(CharacterIconBase icon)
    {
        // Icons without a cid open nothing.
        if (!string.IsNullOrEmpty(icon.data.cid))
        {
            CharacterDetailData.BootParam param = new CharacterDetailData.BootParam();
            param.parent = null;
            param.mid = icon.data.mid;
            param.cid = icon.data.cid;
            param.uid = this.bootparam.userID;
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
        }
    }

    public void OnPopupDeleteCancel()
    {
        DeleteConfirm.SetActive(false);
    }
}
