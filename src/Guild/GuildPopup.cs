/*
 * Base for guild popups. Its cancel and return handlers invoke optional parameterless callbacks
 * and do nothing when those are unset.
 */
using UnityEngine;

namespace Guild
{
  public class GuildPopup : MonoBehaviour
  {
    public GuildPopup.OnDetailCallback onClickCancel;
    public GuildPopup.OnDetailCallback onClickReturn;

    public void OnClickCancel()
    {
      if (this.onClickCancel == null)
        return;
      this.onClickCancel();
    }

    public void OnClickReturn()
    {
      if (this.onClickReturn == null)
        return;
      this.onClickReturn();
    }

    public delegate void OnDetailCallback();
  }
}
