/*
 * Shows the guild message panel: Show resets the scroll view and table layout, binds the input
 * field's send button to SendMessageToServer and activates the panel, and OnClickCancel hides it
 * again.
 */
using UnityEngine;

namespace Guild
{
    public class GuildHomeMessageRoom : MonoBehaviour
    {
        [SerializeField] private UIScrollView scrollview = null;
        [SerializeField] private UITable table = null;
        [SerializeField] private GameObject guildMessageprefab = null;
        [SerializeField] private MessageInputFieldBehaviour inputField = null;

        public void Show()
        {
            UpdateMessageList();
            inputField.onClickSendBtn = this.SendMessageToServer;
            this.gameObject.SetActive(true);
        }

        public void SendMessageToServer(string text)
        {
            Debug.LogError(text);
        }

        public void UpdateMessageList()
        {
            // The scroll position is reset before the table lays out its rows again.
            scrollview.ResetPosition();
			table.Reposition();
        }

        public void OnClickCancel()
        {
			this.gameObject.SetActive(false);
        }
    }
}
