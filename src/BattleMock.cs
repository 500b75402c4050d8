/*
 * Test stub that starts a battle with null direction data when its scene starts and returns to
 * MyPage when it ends.
 */
using UnityEngine;

public class BattleMock : MonoBehaviour
{
	public BattleLoader battleLoader;

	private void OnStartScene(object bootParam)
	{
		battleLoader.groundId = "test";
		battleLoader.BattleStart(null);
	}

	public void OnBattleFinish()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
	}
}
