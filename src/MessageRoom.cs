/*
 * Runs a one-to-one chat room. It loads the message history over HTTP and shows it in a chat
 * popup, then exchanges live messages through socket events. OnStartScene registers the socket
 * handlers and stores the partner's id in cuid. It then requests "message/room/". The response
 * builds msglist, picks the local uid and registers assets with the popup. After the loader
 * finishes, the sizes are laid out, the list is shown and only then is the socket connected. Sends
 * go through OnSendActual. A failed send is held in pendingText until the next "p connected" event
 * resends it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SocketIO;
using Commons;

/// <summary>
/// 個人チャット画面
/// </summary>
public class MessageRoom : MonoBehaviour
{
    /// <summary>アセットバンドルローダー</summary>
    [SerializeField]
    AssetBundleLoader loader;

    /// <summary>チャットAPIマネージャー</summary>
    [SerializeField]
    ChatApiManager chatManager;

    /// <summary>メイン</summary>
    [SerializeField]
    GameObject main = null;

    /// <summary>チャットポップアッププレハブ</summary>
    [SerializeField]
    ChatRoomPopupPrefab chatPopup;

    /// <summary>メッセージ内容</summary>
    MessageRoomData.MessageDataList msglist;

    /// <summary>自身のユーザーID</summary>
    string uid;

    /// <summary>送信先ユーザーのユーザーID</summary>
    string cuid;

    /// <summary>接続待ちフラグ</summary>
    bool isPending = false;
    /// <summary>
    /// Only one unsent text is kept. A second failed send overwrites the first before any resend.
    /// </summary>
    string pendingText;

    /// <summary>デフォルトサイズ</summary>
    const int defaultSize = 99999;

    void Awake( )
    {
        //最初に非表示に
        main.SetActive( false );
    }

    /// <summary>
    /// シーン開始時に行うこと
    /// </summary>
    public void OnStartScene( object bootParam )
    {
        //ブートパラメータ取得
        MessageRoomData.MessageRoomBootParam param = bootParam as MessageRoomData.MessageRoomBootParam;
        // Without a MessageRoomBootParam, the room opens for a fixed built-in user id.
        if( param == null )
        {
            param = new MessageRoomData.MessageRoomBootParam( )
            {
                uid = 160524000000000,
            };
        }

        //コネクトイベントを登録
        chatManager.SetEventCallback( "connect", ( SocketIOEvent e ) =>
        {
            // The event name emitted depends on SystemSetting.isUseChatAPI. The payload is
            // identical in both branches: session id, own uid and partner cuid. Both ids are set
            // before Connect is called.
            if( MonoSingleton<SystemSetting>.instance.isUseChatAPI )
            {
                chatManager.Emit( "p lconnected", new Dictionary<string, string>( )
                    {
                        { "sessionid" , ProtocolManager.instance.GetSessionId( ) },
                        { "uid"       , this.uid },
                        { "cuid"      , this.cuid },
                    } );
            }
            else
            {
                chatManager.Emit( "p connected", new Dictionary<string, string>( )
                    {
                        { "sessionid" , ProtocolManager.instance.GetSessionId( ) },
                        { "uid"       , this.uid },
                        { "cuid"      , this.cuid },
                    } );
            }
        } );

        //エラーイベントを登録
        chatManager.SetEventCallback( "error", ( SocketIOEvent e ) =>
        {
        } );

        //閉じたイベントを登録
        chatManager.SetEventCallback( "close", ( SocketIOEvent e ) =>
        {
            chatManager.Close( );
        } );

        //p connectedイベント登録
        chatManager.SetEventCallback( "p connected", ( SocketIOEvent e ) =>
        {
            // The resend happens once. Clearing the flag first means a second "p connected" does
            // not resend the same text.
            if( isPending )
            {
                isPending = false;
                OnSendActual( pendingText );
            }
        } );

        //pメッセージ受信イベント登録
        chatManager.SetEventCallback( "p message", ( SocketIOEvent e ) =>
        {
            // Missing fields keep these defaults: uid "0", empty text and empty date. The uid is
            // later read with long.Parse, so a non-numeric value throws inside the handler.
            string uid = "0";
            e.data.GetField( ref uid, "uid" );
            string msg = string.Empty;
            e.data.GetField( ref msg, "text" );
            string date = string.Empty;
            e.data.GetField( ref date, "date" );

            //取得したデータを格納
            MessageRoomData.MessageData message = new MessageRoomData.MessageData
            {
                uid = long.Parse( uid ),
                msg = msg,
                date = date,
            };

            //NGワードを検証
            if( DataManager.instance.FindNGWord( msg ) ) return;

            //メッセージがnullかnum0だったら作成
            if( msglist.messages != null && 0 < msglist.messages.Count )
            {
                // msglist is assigned before chatManager.Connect runs in the loader callback, so
                // this handler can use it. Each new message is sized from an offset taken from the
                // last message's pos minus its size. An empty or null list starts at 0.0f instead.
                MessageRoomData.MessageData lastMessage = msglist.messages.Last( );
                chatPopup.calcItem.SetupSize( message, lastMessage.pos - lastMessage.size );
                msglist.messages.Add( message );
            }
            else
            {
                //作ってみた
                msglist.messages = new List<MessageRoomData.MessageData>( );
                chatPopup.calcItem.SetupSize( message, 0.0f );
                msglist.messages.Add( message );
            }

            // When the popup shows newest-first, it gets a reversed copy. msglist.messages itself
            // stays in arrival order, so the next message is still sized from its true last entry.
            chatPopup.messages = (chatPopup.isReverse)
                ? msglist.messages.AsEnumerable().Reverse().ToList()
                : msglist.messages;

            chatPopup.ReloadMessageList( );
        } );

        //送信先ユーザーIDを保持
        cuid = param.uid.ToString( );

        //受信リストを取得
        ProtocolService.DefaultService service = new ProtocolService.DefaultService( )
        {
            url = "message/room/",
            request =
            {
                param =
                {
                    { "cuid", cuid }
                }
            },
            isLoading = false,
        };
        // Two users are expected. The local uid is whichever of users[0] and users[1] is not cuid.
        // For example, with users 5 and 9 and cuid "9", uid becomes "5".
        service.onRecieveResponse += response =>
        {
            //処理して
            var responseParam = response.responseObject.param;
            // The MessageDataList constructor drops messages that contain NG words. It also
            // registers each user's icon with a new CharacterIconAsset bound to the same loader.
            msglist = new MessageRoomData.MessageDataList( new CharacterIconAsset( loader ), responseParam );

            //他ユーザーのデータがなかったら帰る
            if( msglist.users.Count < 2 )
            {
                // With fewer than two users, the scene closes right away. The loader is never
                // started and the socket is never connected.
                SceneManager.instance.HideLoading( );
                SceneManager.instance.RemoveScene( SceneId.MessageRoom );
                return;
            }

            //ユーザー番号を決定
            uid = (cuid == msglist.users[0].uid.ToString( ))
                ? msglist.users[1].uid.ToString( )
                : msglist.users[0].uid.ToString( );

            //チャットプレハブにアセット登録
            chatPopup.AddAsset( loader, OnSendActual, msglist.chatBootParam );

            //ローダーに登録
            loader.onLoad.Add( new EventDelegate( ( ) =>
            {
                // Clearing the onLoad list makes this setup run once, even if the loader fires
                // onLoad again.
                loader.onLoad.Clear( );

                //メインを表示
                main.SetActive( true );

                //列をサイズ再計算してStartY取得
                float startY = 0.0f;
                // SetupSize returns the start offset for the next item, so the offsets are
                // chained. The first message starts at 0.0f, the second at the value returned for
                // the first, and so on.
                foreach( var message in msglist.messages )
                {
                    startY = chatPopup.calcItem.SetupSize( message, startY );
                }

                //メッセージ初期化
                chatPopup.messages = msglist.messages;

                //チャットポップアップを初期化
                chatPopup.Init( ChatRoomPopupPrefab.CHATTYPE.PERSONAL, OnInitializeItem, OnClose );
                // Init has to run before ReloadMessageList so the popup knows its row initializer,
                // OnInitializeItem.
                chatPopup.ReloadMessageList( );

                //ローディング非表示
                SceneManager.instance.HideLoading( );
                // Connecting comes last. By this point, the "connect" handler's uid and cuid and
                // the "p message" handler's msglist are all set.
                chatManager.Connect();
            } ) );
            loader.Load( );

        };
        ProtocolManager.Request( service );
        SceneManager.instance.ShowLoading( );
    }

    /// <summary>
    /// コールバック_送信
    /// </summary>
    void OnSendActual( string text )
    {
        // Sends the text as a "p message" event with "chat/room/send/" and the partner's cuid. The
        // first callback clears the input. The second stores the text for the "p connected"
        // resend.
        chatManager.OnSendMessage( text, "p message", "chat/room/send/",   
            new Dictionary<string, string>( )
            {
                { "cuid", cuid }
            }
            , () =>
            {
                chatPopup.ClearInput( );
            }
            , () =>
            {
                pendingText = text;
                isPending = true;
            }
        );     
    }

    /// <summary>
    /// 閉じるボタン押下時
    /// </summary>
    public void OnClose( )
    {
        SceneManager.instance.RemoveScene( SceneId.MessageRoom );
    }

    /// <summary>
    /// アイテム初期化
    /// </summary>
    void OnInitializeItem( GameObject go, int wrapIndex, int realIndex )
    {
        // Rows with an index beyond the shown messages are skipped. This covers a null or empty
        // list.
        if( chatPopup.messages != null && 0 < chatPopup.messages.Count && chatPopup.messages.Count > realIndex )
        {
            var item = go.GetComponent<MessageItem>( );
            var message = chatPopup.messages[realIndex];
            // Any sender that is not users[0] is drawn as users[1]. This relies on the two-user
            // check made when the room loaded.
            var user = (message.uid == msglist.users[0].uid) ? msglist.users[0] : msglist.users[1];
            // A message counts as the local user's own when its uid, written as a string, equals
            // uid.
            item.Init( user, user.name, chatPopup.iconAsset, message, message.uid.ToString( ) == uid, false, false, chatPopup.chatStamp );
        }
    }
}
