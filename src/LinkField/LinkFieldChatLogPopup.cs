/*
 * Wraps a chat room popup to show the guild chat log inside the link field. Show opens the popup
 * in guild mode, with OnInitializeItem filling each list row and Hide as the close action. Each
 * row's sender is looked up in the member list stored by Init. Init must therefore run before
 * Show.
 */
using System.Collections.Generic;
using System.Linq;
using Commons;
using UnityEngine;

namespace LinkField
{
	public class LinkFieldChatLogPopup : MonoBehaviour
	{
        [SerializeField] private LinkFieldChatView parent;
		[SerializeField] private ChatRoomPopupPrefab chatPopup;

		/// <summary>
		/// These properties pass the popup's own members through without copying them.
		/// </summary>
		internal MessageItem calcItem { get { return chatPopup.calcItem; } }
		internal ChatStampUtility chatStamp { get { return chatPopup.chatStamp; } }
		internal CharacterIconAsset iconAsset { get { return chatPopup.iconAsset; } }
		internal List<MessageRoomData.MessageData> messages { get { return chatPopup.messages; } }
		
		private LinkFieldData data;
		
		internal void Init(AssetBundleLoader loader, LinkFieldData data)
		{
			this.data = data;
			
            // The parent view's OnClickSetPatternStr is passed to the popup as its handler.
            chatPopup.AddAsset(loader, parent.OnClickSetPatternStr, data.chatBootParam);
		}

		internal void UpdateMessages(List<MessageRoomData.MessageData> messages)
		{
            chatPopup.messages = messages;
		}
		
		internal void Show()
		{
			gameObject.SetActive(true);
            // Hide is passed as the popup's close callback.
            chatPopup.Init(ChatRoomPopupPrefab.CHATTYPE.GUILD, OnInitializeItem, Hide);
		}
		
		private void Hide()
		{
			gameObject.SetActive(false);
		}
		
		private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
		{
            var myUid = MonoSingleton<DataManager>.instance.playerData.uid;
            var messages = chatPopup.messages;
            // Rows with an index past the message list are left unchanged.
            if (messages != null && messages.Count > 0 && messages.Count > realIndex)
            {
                // メッセージ表示のセットアップ
                var messageItem = go.GetComponent<MessageItem>();
                var msgData = messages[realIndex];
                // The uid is compared as a string. A message whose sender is not in memberList
                // leaves the row as it was.
                var member = data.memberList.FirstOrDefault(m => m.uid == msgData.uid.ToString());
                if (member != null)
                {
                    // The message is marked as the player's own when the member's uid matches the
                    // player's uid.
                    messageItem.Init(member.iconData, member.name, chatPopup.iconAsset, msgData, member.uid == myUid, member.IsMaster, member.IsSubMaster, chatPopup.chatStamp);
                }
            }
		}

        public void ReloadMessageList()
        {
            chatPopup.ReloadMessageList();
        }

        internal void OnSend()
        {
            chatPopup.OnSend();
        }

        internal void ClearInput()
        {
            chatPopup.ClearInput();
        }
	}
}
