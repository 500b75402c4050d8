/*
 * Final guild creation popup. Show fills the chosen name and policies and displays a fixed cost.
 * The create button hides the popup and opens the shared confirm dialog. Yes calls the parent's
 * create handler, No brings this popup back, and Cancel closes it and tells the parent.
 */
using ProtocolService;
using UnityEngine;

public class GuildPopupCreateConfirm : GuildPopup
{
    [SerializeField]
    private UILabel guildName;

    [SerializeField]
    private UILabel policyParam;

    [SerializeField]
    private UILabel policyBattle;

    [SerializeField]
    private UILabel policyTens;

    [SerializeField]
    private UILabel policyChat;

    [SerializeField]
    private UILabel useGran;

    [SerializeField]
    private GuildConfirmDialog confirmDialog;

    private GuildEntry parent;

    /// <summary>
    /// Looks the component up on every access and gives null if the object has none.
    /// </summary>
    public TweenPosition TweenPosition => base.gameObject.GetComponent<TweenPosition>();

    public void Show(string name, string param, string battle, string tens, string chat, GuildEntry parent)
    {
        this.parent = parent;
        guildName.text = name;
        policyParam.text = param;
        policyBattle.text = battle;
        policyTens.text = tens;
        policyChat.text = chat;
        useGran.text = "100,000";
        base.gameObject.SetActive(value: true);
    }

    public void OnClickPopupCreateGuild()
    {
        base.gameObject.SetActive(value: false);
        // The dialog's lists are cleared because the dialog is shared; otherwise handlers added
        // earlier would also run.
        confirmDialog.onYesBtn.Clear();
        confirmDialog.onNoBtn.Clear();
        // The delegates find their methods by name strings, which must match the public methods
        // below.
        EventDelegate item = new EventDelegate(this, "OnClickConfirmOk");
        confirmDialog.onYesBtn.Add(item);
        item = new EventDelegate(this, "OnClickConfirmCancel");
        confirmDialog.onNoBtn.Add(item);
        confirmDialog.Init("ギルド結成", "ギルドを結成します。\nよろしいですか？");
        confirmDialog.gameObject.SetActive(value: true);
    }

    public void OnClickConfirmOk()
    {
        confirmDialog.gameObject.SetActive(value: false);
        parent.OnClickPopupCreateGuild();
    }

    public void OnClickConfirmCancel()
    {
        confirmDialog.gameObject.SetActive(value: false);
        base.gameObject.SetActive(value: true);
    }

    public void OnClickCancel()
    {
        base.gameObject.SetActive(value: false);
        parent.ClosePopup();
    }
}
