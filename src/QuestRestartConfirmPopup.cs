using UnityEngine;

/// <summary>
/// Offers to go back into a quest run left unfinished: shown when the server says one can restart;
/// Yes resumes it (QuestPlay without a boot parameter asks quest/play/restart/), No retires it.
/// </summary>
public class QuestRestartConfirmPopup : MonoBehaviour
{
	[SerializeField] UILabel message;

	public void Init(bool isEnableRestart, bool isLastNoQpt)
	{
		if (message != null)
			message.text = Localization.Get(isLastNoQpt ? "QST_RESTART_CONFIRM_NOQPT" : "QST_RESTART_CONFIRM");
		gameObject.SetActive(isEnableRestart);
	}

	public void OnClickYes()
	{
		gameObject.SetActive(false);
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestPlay, null);
	}

	public void OnClickNo()
	{
		gameObject.SetActive(false);
		var service = new ProtocolService.DefaultService();
		service.url = "quest/play/retire/";
		ProtocolManager.Request(service);
	}
}
