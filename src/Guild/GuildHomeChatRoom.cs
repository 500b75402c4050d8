/*
 * Adapts the shared chat popup prefab for guild chat. GuildHome calls Init with the assets, home
 * data and send and hide callbacks, then hands over its message list with UpdateMessages. Show
 * opens the popup with this class's item initialiser and hide handler. Each visible row is filled
 * by matching its message's sender against the guild's current members, then its former members.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Commons;

namespace Guild
{
    /// <summary>
    /// ギルドチャット
    /// </summary>
    public class GuildHomeChatRoom : MonoBehaviour
    {
        [SerializeField]
        private ChatRoomPopupPrefab chatPopup;

        private GuildData.GuildHomeData homeData;
        private System.Action onHide;

        /// <summary>
        /// Exposed so GuildHome can compute item positions before the list is drawn.
        /// </summary>
        internal MessageItem calcItem { get { return chatPopup.calcItem; } }

        internal void Init( AssetBundleLoader loader, GuildData.GuildHomeData homeData, System.Action<string> onSendActual, System.Action onHide)
        {
            this.homeData = homeData;
            this.onHide = onHide;
            this.chatPopup.AddAsset(loader, onSendActual, homeData.chatBootParam);
        }

        /// <summary>
        /// Stores the list reference rather than copying its items, so later additions by the
        /// caller appear after ReloadMessageList.
        /// </summary>
        internal void UpdateMessages(List<MessageRoomData.MessageData> messages)
        {
            this.chatPopup.messages = messages;
        }

        internal void Show()
        {
            this.gameObject.SetActive(true);
            this.chatPopup.Init(ChatRoomPopupPrefab.CHATTYPE.GUILD, OnInitializeItem, Hide);
        }

        /// <summary>
        /// Called per list row. realIndex selects the message, and rows past the end of the list
        /// are left untouched. Only current members get the own, master and sub-master flags;
        /// former or unknown senders get none, and an empty name when not found.
        /// </summary>
        private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
        {
            var uid = MonoSingleton<DataManager>.instance.playerData.uid;

            var messages = this.chatPopup.messages;
            if (messages != null && messages.Count > 0 && messages.Count > realIndex)
            {
                var item = go.GetComponent<MessageItem>();
                var c = messages[realIndex];

                var member = this.homeData.guildMembers.FirstOrDefault(m => m.uid == c.uid.ToString());
                if (member != null)
                {
                    item.Init(member, member.name, this.chatPopup.iconAsset, c, member.uid == uid, member.IsMaster(), member.IsSubMaster(), this.chatPopup.chatStamp);
                }
                else
                {
                    var user = this.homeData.leavedMembers.FirstOrDefault(l => l.uid == c.uid.ToString());
                    item.Init(user, user == null ? string.Empty : user.name, this.chatPopup.iconAsset, c, false, false, false, this.chatPopup.chatStamp);
                }
            }
        }

        /// <summary>
        /// Runs the hide callback from Init after deactivating; GuildHome uses it to reset the
        /// unread count.
        /// </summary>
        private void Hide()
        {
            this.gameObject.SetActive(false);
            if (onHide != null)
            {
                this.onHide();
            }
        }

        internal void ReloadMessageList()
        {
            this.chatPopup.ReloadMessageList();
        }

        internal void OnSend()
        {
            this.chatPopup.OnSend();
        }

        internal void ClearInput()
        {
            this.chatPopup.ClearInput();
        }
    }
}
