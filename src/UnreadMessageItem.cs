/*
 * Shows one row of the sender list. Init keeps the data and draws the sender as a friend-style row
 * sorted by last login, using ConvertFriendUser. It shows a "!" badge when there are unread
 * messages and shows the friend mark. A tap hands the stored data to onClickMessage, which
 * MessageList sets to open the chat room.
 */
using System;
using UnityEngine;

/// <summary>個人チャット一覧アイテム</summary>
public class UnreadMessageItem : MonoBehaviour
{
    /// <summary>キャラアイコン</summary>
    [SerializeField]
    Friend.FriendItem item;

    /// <summary>未読通知表示</summary>
    [SerializeField]
    NoticeNumPrefab noticeNumPrefab;

    /// <summary>フレンドマーク</summary>
    [SerializeField]
    GameObject friendMark;

    /// <summary>データ</summary>
    internal MessageRoomData.UnreadMessageData data;

    /// <summary>メッセージ押下時に呼ばれるコールバック</summary>
    internal Action<MessageRoomData.UnreadMessageData> onClickMessage;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="data">未読メッセージデータ</param>
    /// <param name="iconAsset">アイコンアセット</param>
    internal void Init( MessageRoomData.UnreadMessageData data, CharacterIconAsset iconAsset )
    {
        // Stored so that OnClickMessage passes the same object this row was drawn from.
        this.data = data;
        //最終ログイン時間ならラストログインを送る
        this.item.Init( Friend.FriendSortPopup.SORT_TYPE.LAST_LOGIN, data.ConvertFriendUser(iconAsset), iconAsset );
        //メッセージ
        noticeNumPrefab.Init( (data.num == 0) ? string.Empty : "!");
        //フレンドマーク表示
        friendMark.SetActive( data.sendUser.isFriend );
    }

    /// <summary>
    /// チャットを押下時に呼ばれる
    /// </summary>
    public void OnClickMessage( )
    {
        //既に開かれている個人チャット一覧を消す
        if( onClickMessage != null )
        {
            // Nothing happens on a tap if no handler has been assigned.
            onClickMessage( data );
        }
    }
}
