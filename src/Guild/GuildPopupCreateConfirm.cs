/*
 * Final step of guild creation. Show fills the chosen name and policy texts. Create hides this
 * popup and opens a yes/no dialog. Yes hands control to the parent GuildEntry, and No reopens this
 * popup.
 */
using UnityEngine;

namespace Guild
{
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

    public TweenPosition TweenPosition
    {
      get
      {
        return this.gameObject.GetComponent<TweenPosition>();
      }
    }

    public void Show(string name, string param, string battle, string tens, string chat, GuildEntry parent)
    {
      this.parent = parent;
      this.guildName.text = name;
      this.policyParam.text = param;
      this.policyBattle.text = battle;
      this.policyTens.text = tens;
      this.policyChat.text = chat;
      // The `useGran` label always shows the fixed text "100,000", whatever the arguments.
      this.useGran.text = "100,000";
      this.gameObject.SetActive(true);
    }

    public void OnClickPopupCreateGuild()
    {
      this.gameObject.SetActive(false);
      // Clearing first keeps repeated opens from stacking handlers on the shared dialog.
      this.confirmDialog.onYesBtn.Clear();
      this.confirmDialog.onNoBtn.Clear();
      // Bound by method name, so renaming OnClickConfirmOk or OnClickConfirmCancel silently breaks
      // the dialog buttons.
      EventDelegate eventDelegate1 = new EventDelegate((MonoBehaviour) this, "OnClickConfirmOk");
      this.confirmDialog.onYesBtn.Add(eventDelegate1);
      EventDelegate eventDelegate2 = new EventDelegate((MonoBehaviour) this, "OnClickConfirmCancel");
      this.confirmDialog.onNoBtn.Add(eventDelegate2);
      this.confirmDialog.Init(Localization.Get("GLD_SETUP"), Localization.Get("GLD_SETUP_CONFIRM"));
      this.confirmDialog.gameObject.SetActive(true);
    }

    public void OnClickConfirmOk()
    {
      this.confirmDialog.gameObject.SetActive(false);
      this.parent.OnClickPopupCreateGuild();
    }

    public void OnClickConfirmCancel()
    {
      this.confirmDialog.gameObject.SetActive(false);
      this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides rather than overrides GuildPopup.OnClickCancel, because the base is not virtual. A
    /// call through a GuildPopup reference runs the base version instead.
    /// </summary>
    public void OnClickCancel()
    {
      this.gameObject.SetActive(false);
      this.parent.ClosePopup();
    }
  }
}
