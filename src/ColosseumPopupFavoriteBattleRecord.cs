/*
 * Lets the player save a colosseum battle to their favourites, publicly or privately. Show picks
 * the first panel from myData.isFavoriteMax: a delete step when the list is full, otherwise the
 * record choice. The delete step opens a separate scene that receives this popup in its boot
 * parameter, and OnFinishDeleted moves on to the record choice. RecordExecute posts the battle to
 * the server, and on reply it updates the remaining favourite count and shows the result panel.
 */
using UnityEngine;

public class ColosseumPopupFavoriteBattleRecord : MonoBehaviour
{
    [SerializeField]
    GameObject popupBase;
    [SerializeField]
    ColosseumBattleList battleList;
    [SerializeField]
    GameObject deleteConfirm;
    [SerializeField]
    GameObject recordConfrim;
    [SerializeField]
    GameObject result;
    [SerializeField]
    GameObject resultSuccess;
    [SerializeField]
    GameObject resultFailuerDupulicated;

    ColosseumData.MyData myData;
    ColosseumHistoryItem item;

    public void Show(ColosseumData.MyData myData, ColosseumHistoryItem item)
    {
        this.myData = myData;
        this.item = item;

        this.popupBase.SetActive(true);
        this.gameObject.SetActive(true);

        // Exactly one of the two choice panels is visible and the result panel is hidden, so
        // reopening starts from the first step.
        deleteConfirm.SetActive(myData.isFavoriteMax);
        recordConfrim.SetActive(!myData.isFavoriteMax);
        result.SetActive(false);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
        this.popupBase.SetActive(false);
    }

    /// <summary>
    /// 最大件数まで登録済みの場合、重複確認画面を表示
    /// </summary>
    public void OnClickDeleteConfirm()
    {
        // シーン開始
        var sceneMgr = MonoSingleton<SceneManager>.instance;
        var sceneId = SceneId.ColosseumFavoriteBattleDelete;
        var sceneParam = new PopupFavoriteBattle.BootParam
        {
            userID = MonoSingleton<DataManager>.instance.playerData.uid,
            recordPopup = this
        };
        sceneMgr.AddScene(sceneId, sceneParam);
    }

    /// <summary>
    /// 対戦記録削除
    /// </summary>
    public void OnFinishDeleted()
    {
        deleteConfirm.SetActive(false);
        recordConfrim.SetActive(true);
    }

    /// <summary>
    /// 公開して記録する
    /// </summary>
    public void OnClickPublicRecord()
    {
        RecordExecute(isPublic: true);
    }

    /// <summary>
    /// 非公開で記録する
    /// </summary>
    public void OnClickPrivateRecord()
    {
        RecordExecute(isPublic: false);
    }

    /// <summary>
    /// 記録する
    /// </summary>
    private void RecordExecute(bool isPublic)
    {
        var service = new ProtocolService.DefaultService();
        service.url = "colosseum/favorite/update/";
        service.request.param.Add("battle_no", item.data.no.ToString());
        service.request.param.Add("open_flg", isPublic ? "1" : "0");
        service.request.param.Add("evid", Colosseum.bootParam.eventID.ToString());

        // The loading indicator is shown after the request is sent and is hidden only here, in the
        // response handler.
        service.onRecieveResponse = (response) =>
        {
            object value;
            if (service.responseObject.param.TryGetValue("rest_favorite", out value))
            {
                // rest_favorite is the number of slots left; 0 marks the list as full, so the next
                // Show starts with the delete step. int.Parse throws on a non-numeric value.
                int resetFavorite = int.Parse(value.ToString());
                battleList.reloadRestFavorite(resetFavorite);
                myData.isFavoriteMax = (resetFavorite == 0);
            }

            deleteConfirm.SetActive(false);
            recordConfrim.SetActive(false);
            result.SetActive(true);

            if (service.responseObject.param.TryGetValue("status", out value))
            {
                int status = int.Parse(value.ToString());
                resultSuccess.SetActive(status == 1);
                resultFailuerDupulicated.SetActive(status == 0);
            }

            MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
        };

        ProtocolManager.Request(service);
        MonoSingleton<SceneManager>.instance.ShowLoading(false, Loading.TYPE.CONNECT, 0f);
    }
}
