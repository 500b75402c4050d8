/*
 * Starts a battle through battleLoader and, when OnBattleFinished is called, invokes the callback
 * from the latest Play, if there is one.
 */
namespace Tournament
{
	using UnityEngine;

	//---------------------------------------------------------
	// TournamentBattlePlay
	//---------------------------------------------------------
	public class TournamentBattlePlay : MonoBehaviour
	{
		[SerializeField] private BattleLoader battleLoader;
		private Callbak callback;

		public delegate void Callbak();

		public void Play(BattleData.BattleDirection direct, Callbak callback)
		{
			// A later Play replaces the stored callback.
			this.callback = callback;
			battleLoader.BattleStart(direct, 0f, 0f, false, false, false);
		}

		public void OnBattleFinished()
		{
			if (callback != null) {
				callback();
			}
		}
	}
}
