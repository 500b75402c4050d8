/*
 * Shows the guild message room. Show lays out the list and wires the input's send button to
 * SendMessageToServer, which only writes the text to the error log.
 */
using UnityEngine;

public class GuildHomeMessageRoom : MonoBehaviour
{
    [SerializeField] UIScrollView scrollview;
    [SerializeField] UITable table;
    [SerializeField] GameObject guildMessageprefab;
    [SerializeField] MessageInputFieldBehaviour inputField;

    public void Show()
    {
        UpdateMessageList();
        inputField.onClickSendBtn = SendMessageToServer;
        gameObject.SetActive(true);
    }

    public void SendMessageToServer(string text)
    {
        Debug.LogError(text);
    }

    public void UpdateMessageList()
    {
        // The scroll position is reset before the table repositions its entries.
        scrollview.ResetPosition();
        table.Reposition();
    }

    public void OnClickCancel()
    {
        this.gameObject.SetActive(false);
    }
}
