/// <summary>
/// Forwards cancel and return clicks to callbacks set by other code; an unassigned callback makes
/// that click do nothing.
/// </summary>
public class GuildPopup : UnityEngine.MonoBehaviour {
	public delegate void OnDetailCallback();
	public OnDetailCallback onClickCancel = null;
	public OnDetailCallback onClickReturn = null;

	public void OnClickCancel() {
		if (null != onClickCancel)
			onClickCancel();
	}

	public void OnClickReturn() {
		if (null != onClickReturn)
			onClickReturn();
	}
}
