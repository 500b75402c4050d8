/*
 * Turns server response dictionaries into the message models used by the list and room screens.
 * Each constructor reads keys with TryGetValue, so a missing key leaves the field at its default.
 * Numbers are parsed from ToString with int.Parse or long.Parse, which throw on non-numeric text.
 * SendUser also registers its master id with a CharacterIconAsset so the loader can fetch its
 * icon. UnreadMessageDataList backs the sender list, MessageDataList backs a room, and
 * MessageRoomBootParam carries the target user id between the two scenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MessageRoomData
{
    /// <summary>ユーザー情報返送用</summary>
    public class SendUser : CharacterIconBase.Data
    {
        public long uid;
        public string name;
        public int rank;
        public bool isFriend;
        public int title1;
        public int title2;
        public TitleData titleData;
        /// <summary>
        /// The integer "bg_stage" value is cast to the enum without a range check.
        /// </summary>
        internal Definition.RateBattleStage stage;

        public SendUser( CharacterIconAsset charIconAsset, IDictionary<string, object> data )
        {
            object tmp; 
            if( data.TryGetValue( "uid", out tmp ) )
            {
                this.uid = long.Parse( tmp.ToString( ) );
            }
            if( data.TryGetValue( "name", out tmp ) )
            {
                this.name = tmp.ToString( );
            }

            if( data.TryGetValue( "rank", out tmp ) )
            {
                this.rank = int.Parse( tmp.ToString( ) );
            }

            if( data.TryGetValue( "isfriend", out tmp ) )
            {
                // Only the exact value 1 marks a friend. "0", "2" or a missing key all leave
                // isFriend false.
                this.isFriend = int.Parse( tmp.ToString( ) ) == 1;
            }

            if( data.TryGetValue( "title1", out tmp) ) 
            {
                this.title1 = int.Parse( tmp.ToString( ) );
            }

            if( data.TryGetValue( "title2", out tmp ) ) 
            {
                this.title2 = int.Parse( tmp.ToString( ) );
            }

            if( this.titleData == null )
            {
                // Resolved from title1 and title2, so it must come after both are read. Missing
                // titles are resolved as 0.
                titleData = TitleData.GetTitle( title1, title2 );
            }

            if( data.TryGetValue( "bg_stage", out tmp ) )
            {
                stage = (Definition.RateBattleStage)int.Parse( tmp.ToString( ) );
            }

            // CharData sets mid, so it must run before AddLoadMasterId. Otherwise the icon would
            // be registered with mid 0.
            CharData( data );

            //アイコンアセットの読み込み登録
            charIconAsset.AddLoadMasterId( this.mid );
        }

        /// <summary>
        /// Fills the icon fields inherited from CharacterIconBase.Data: mid, cid, attr, rare and
        /// awake.
        /// </summary>
        private void CharData( IDictionary<string, object> data )
        {
            object tmp;
            if( data.TryGetValue( "mid", out tmp ) )
            {
                this.mid = long.Parse( tmp.ToString( ) );
            }
            if( data.TryGetValue( "cid", out tmp ) )
            {
                this.cid = tmp.ToString( );
            }
            if( data.TryGetValue( "attr", out tmp ) )
            {
                this.attr = int.Parse( tmp.ToString( ) );
            }
            if( data.TryGetValue( "rare", out tmp ) )
            {
                this.rare = int.Parse( tmp.ToString( ) );
            }

            if( data.TryGetValue( "awake", out tmp ) )
            {
                this.awake = int.Parse( tmp.ToString( ) );    
            }
        }
    }

    /// <summary>
    /// 未読メッセージ
    /// </summary>
    public class UnreadMessageData
    {
        public SendUser sendUser;
        public int num;
        public long date;

        public UnreadMessageData( CharacterIconAsset charIconAsset, IDictionary<string, object> data )
        {
            object tmp;
            if( data.TryGetValue( "num", out tmp ) )
            {
                this.num = int.Parse( tmp.ToString( ) );
            }
            if( data.TryGetValue( "date", out tmp ) )
            {
                this.date = long.Parse( tmp.ToString( ) );
            }
            // Without "cuser", sendUser stays null. ConvertFriendUser and UnreadMessageItem.Init
            // both read it.
            if( data.TryGetValue( "cuser", out tmp ) )
            {
                this.sendUser = new SendUser( charIconAsset, tmp as IDictionary<string, object> );
            }
        }

        /// <summary>
        /// friendUserに変換する
        /// </summary>
        internal Friend.FriendData.FriendUser ConvertFriendUser( CharacterIconAsset iconAsset )
        {
            // date is read as Unix time. time is the whole number of minutes since then,
            // truncated.
            DateTime date = UnixTime.FromUnixTime( this.date );
            DateTime now = DateTime.Now;
            int time;
            time = (int)( now - date ).TotalMinutes;
            Dictionary<string,object> param = new Dictionary<string, object>( );
            param[ "mid" ] = this.sendUser.mid.ToString( );
            param[ "awake" ] = this.sendUser.awake.ToString( );
            param[ "uid" ] = this.sendUser.uid.ToString( );
            param[ "name" ] = this.sendUser.name.ToString( );
            param[ "level" ] = this.sendUser.rank.ToString( );
            // lastplay is at least 1. Something 30 seconds old gives 0 minutes and sends "1". One
            // 150 seconds old sends "2". A future date, which gives a negative value, also sends
            // "1".
            param[ "lastplay" ] = ( time > 0 ? time : 1 ).ToString( );
            param[ "title1" ] = this.sendUser.title1.ToString( );
            param[ "title2" ] = this.sendUser.title2.ToString( );
            // The enum is stored as its integer, matching how SendUser parses "bg_stage".
            param[ "bg_stage" ] = ( (int) this.sendUser.stage ).ToString( );
            Friend.FriendData.FriendUser friendUser = new Friend.FriendData.FriendUser( iconAsset, param );
            return friendUser;
        }
    }

    /// <summary>ユーザーリストデータ</summary>
    public class UnreadMessageDataList
    {
        public List<UnreadMessageData> users = new List<UnreadMessageData>( );
        public UnreadMessageDataList( CharacterIconAsset charIconAsset, IDictionary<string, object> data )
        {
            object tmp;
            if( data.TryGetValue( "users", out tmp ) )
            {
                // Without "users", the list stays empty from its initializer. A value that is not
                // an object[] makes Select throw.
                users = ( tmp as object[] ).Select( o => new UnreadMessageData( charIconAsset, o as IDictionary<string, object> )).ToList( );
            }
        }
    }

    /// <summary>
    /// 個人チャット1投稿のデータ
    /// </summary>
    public class MessageData
    {
        /// <summary>送信者のユーザーID</summary>
        public long uid;
        /// <summary>メッセージ</summary>
        public string msg;
        /// <summary>送信日時</summary>
        public string date;

        //オリジナル
        public int size;
        /// <summary>
        /// Neither constructor sets size or pos. They are filled when the room lays out messages
        /// through SetupSize.
        /// </summary>
        public float pos;

        /// <summary>
        /// データ受信時に使用
        /// </summary>
        public MessageData() { }

        /// <summary>
        /// メッセージ一覧取得時に使用
        /// </summary>
        public MessageData( IDictionary<string, object> data )
        {
            object tmp;
            if( data.TryGetValue( "uid", out tmp ) )
            {
                this.uid = long.Parse( tmp.ToString( ) );
            }
            if( data.TryGetValue( "msg", out tmp ) )
            {
                this.msg = tmp.ToString( );
            }
            if( data.TryGetValue( "date", out tmp ) )
            {
                this.date = tmp.ToString( );
            }
        }
    }

    /// <summary>
    /// メッセージ一覧
    /// </summary>
    public class MessageDataList
    {
        /// <summary>ユーザー一覧</summary>
        public List<SendUser> users;

        /// <summary>メッセージ</summary>
        public List<MessageData> messages;

        /// <summary>チャットルームポップアップに渡すブートパラメータ</summary>
        internal Commons.ChatRoomPopupPrefab.BootParam chatBootParam;

        public MessageDataList( CharacterIconAsset charIconAsset, IDictionary<string, object> data )
        {
            object tmp;
            if( data.TryGetValue( "users", out tmp ) )
            {
                users = ( tmp as object[] ).Select( o => new SendUser( charIconAsset, o as IDictionary<string, object> ) ).ToList( );
            }
            if( data.TryGetValue( "messages", out tmp ) )
            {
                // Each entry is parsed once for the NG-word test and again for the result. Entries
                // whose msg matches an NG word are dropped. Without "messages", the list stays
                // null, which the room's receive handler checks for.
                messages = ( tmp as object[] ).Where(
                    o => !DataManager.instance.FindNGWord( new MessageData( o as IDictionary<string, object> ).msg )
                    ).Select( o => new MessageData( o as IDictionary<string, object> ) ).ToList( );
            }
            // The popup's boot parameters are built from the whole response dictionary, whichever
            // keys it holds.
            this.chatBootParam = new Commons.ChatRoomPopupPrefab.BootParam( data );
        }
    }

    public class MessageRoomBootParam
    {
        /// <summary>
        /// MessageList fills this from the tapped sender's sendUser.uid, and MessageRoom keeps it
        /// as cuid.
        /// </summary>
        public long uid; //遷移先のユーザーID
    }
}
