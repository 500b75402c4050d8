/*
 * Shows the list of users who have sent personal messages and opens a chat room with the one the
 * user taps. Awake hides the main view and creates the icon asset. OnStartScene requests
 * "message/list/". The response builds unreadList, whose constructors register each sender's icon
 * with that asset. The senders are then copied into contents and the loader starts. OnLoadAsset
 * then fills the scroll view from contents and hides the loading indicator. It also shows the
 * notice popup only when there are no senders. Each row's click handler replaces this scene with
 * MessageRoom for that sender.
 */
using Commons;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// メッセージ一覧
/// </summary>
public class MessageList : MonoBehaviour
{
    public delegate void CallBackAccessUnreadChat();
    /// <summary>
    /// 呼ばれた瞬間の未読状況を見て動きたいのでこの仕様にしました。
    /// </summary>
    public CallBackAccessUnreadChat callback;

    /// <summary>ブートパラメータ</summary>
    public class BootParam
    {
        /// <summary>
        /// Holds the callback that OnStartScene copies into callback. It is invoked only when a
        /// tapped sender still has unread messages.
        /// </summary>
        public CallBackAccessUnreadChat del;
    }

    /// <summary>アセットバンドルローダー</summary>
    [SerializeField]
    AssetBundleLoader loader;

    /// <summary>メイン</summary>
    [SerializeField]
    GameObject main;

    /// <summary>スクローラービュー</summary>
    [SerializeField]
    UIScrollView scrollView;

    /// <summary>メッセージアイテム</summary>
    [SerializeField]
    GameObject prefabItem;

    /// <summary>お知らせポップアップ</summary>
    [SerializeField]
    GameObject noticePopup;

    /// <summary>アイコンアセット</summary>
    CharacterIconAsset iconAsset = null;

    /// <summary>送信元のユーザー一覧</summary>
    MessageRoomData.UnreadMessageDataList unreadList;
    /// <summary>
    /// A separate copy of unreadList.users. It is handed to the scroll view and indexed by
    /// OnInitializeItem, so both must see the same list.
    /// </summary>
    List<MessageRoomData.UnreadMessageData> contents = new List<MessageRoomData.UnreadMessageData>( );

    void Awake( )
    {
        //最初に非表示に
        main.SetActive( false );

        //キャラアイコンアセット生成
        iconAsset = new CharacterIconAsset( loader );
    }

    /// <summary>
    /// シーン開始時に呼ばれる
    /// </summary>
    void OnStartScene( object bootParam )
    {
        // The direct cast requires bootParam to be a BootParam. Any other type throws
        // InvalidCastException, and null throws when .del is read.
        callback = ( ( BootParam )bootParam ).del;

        //受信リストを取得
        var service = new ProtocolService.DefaultService( )
        {
            url = "message/list/",
            isLoading = false,
        };
        service.onRecieveResponse += response =>
        {
            //処理して
            var param = response.responseObject.param;
            unreadList = new MessageRoomData.UnreadMessageDataList( iconAsset, param );
            // Clearing first keeps a repeated response from appending duplicates of earlier
            // senders.
            contents.Clear( );
            foreach( var user in unreadList.users )
            {
                contents.Add( user );
            }
            // The loader starts only after unreadList exists, because building it is what
            // registers every sender's icon with iconAsset.
            loader.Load( );
        };
        ProtocolManager.Request( service );
        // The loading indicator shown here is hidden in OnLoadAsset.
        SceneManager.instance.ShowLoading( );
    }

    /// <summary>
    /// リソースロードコールバック
    /// </summary>
    public void OnLoadAsset( )
    {
        //表示開始
        main.SetActive( true );

        //リスト生成
        scrollView.SetScrollView<MessageRoomData.UnreadMessageData>( prefabItem, contents, OnInitializeItem, unreadList.users.Count );

        //ローディング非表示
        SceneManager.instance.HideLoading( );

        //お知らせポップアップ表示
        noticePopup.SetActive( unreadList.users.Count == 0 );
    }

    /// <summary>
    /// アイテム初期化
    /// </summary>
    void OnInitializeItem( GameObject obj, int wrapIdx, int realIdx )
    {
        // The scroll view can ask for an index past the end of contents. In that case the row is
        // left untouched.
        if( contents.Count <= realIdx ) return;
        var item = obj.GetComponent<UnreadMessageItem>( );
        item.Init( contents[realIdx], iconAsset );
        item.onClickMessage = ( data ) =>
        {
            // num is the sender's unread count. The callback runs only for a nonzero count and
            // before this scene is removed, so the receiver sees the unread state as it was at the
            // moment of the tap.
            if( data.num != 0 )
            {
                if( callback != null )
                {
                    callback( );
                }
            }
            // This scene is removed by its own SceneRoot id before MessageRoom is added. The list
            // therefore does not stay underneath the room.
            SceneManager.instance.RemoveScene( GetComponent<SceneRoot>( ).sceneId );
            SceneManager.instance.AddScene( SceneId.MessageRoom, new MessageRoomData.MessageRoomBootParam
            {
                uid = data.sendUser.uid,
            } );
        };
    }

    /// <summary>
    /// お知らせポップアップを非表示に
    /// </summary>
    public void HideNoticePopup( )
    {
        noticePopup.SetActive( false );
    }

    /// <summary>
    /// 閉じるボタン押下時に呼ばれる
    /// </summary>
    public void OnClose( )
    {
        // Closing removes the scene by the fixed MessageList id, unlike the row click, which uses
        // this object's SceneRoot id.
        SceneManager.instance.RemoveScene( SceneId.MessageList );
    }
}
