/*
 * Starts a battle from a direction via BattleLoader and stores the caller's callback;
 * OnBattleFinished invokes that callback, skipping it when null.
 */
using UnityEngine;

namespace FreeBattle
{
    public class FreeBattlePlay : MonoBehaviour
    {
        public delegate void Callbak();

        [SerializeField]
        private BattleLoader    battleLoader;

        private Callbak callback;

        public void Play(BattleData.BattleDirection direct, Callbak callback)
        {
            this.callback   = callback;
            battleLoader.BattleStart(direct);
        }

        public void OnBattleFinished()
        {
            if (callback != null)
            {
                callback();
            }
        }

    }
}
