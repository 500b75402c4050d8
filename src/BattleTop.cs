using UnityEngine;

/// <summary>
/// The battle menu (SceneId.BattleTop): the footer's battle button and the guild and share events open it, and the
/// colosseum, rate battle and free battle screens go back to it. Each button opens one battle mode (no boot parameter: its home).
/// </summary>
public class BattleTop : MonoBehaviour
{
	private void OnStartScene(object param)
	{
		MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButton(Footer.TYPE.BATTLE);
	}

	public void OnClickColosseum()
	{
		// The colosseum's default parameter returns here.
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Colosseum, null);
	}

	public void OnClickRateBattle()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.RateBattle, null);
	}

	public void OnClickFreeBattle()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.FreeBattle, null);
	}

	public void OnClickMultiBattle()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MultiBattle, null);
	}

	public void OnClickTournament()
	{
		// No tournament id: the regular tournament.
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Tournament, null);
	}
}
