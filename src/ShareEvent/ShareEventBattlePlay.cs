/*
 * Runs the battle for ShareEventBattle: Play stores the finish callback and starts BattleLoader
 * with the server's direction data, and OnBattleFinished invokes that stored callback when one was
 * given.
 */
using UnityEngine;

namespace ShareEvent
{
    /// <summary>
    /// 敵共闘のバトルの実行
    /// </summary>
    public class ShareEventBattlePlay : MonoBehaviour
    {
        public delegate void Callbak();

        [SerializeField]
        private BattleLoader battleLoader;
        private Callbak callback;

        /// <summary>
        /// 実行
        /// </summary>
        public void Play(BattleData.BattleDirection direct, Callbak callback)
        {
            this.callback = callback;
            this.battleLoader.BattleStart(direct, 0f, 0f, false);
        }

        /// <summary>
        /// バトル終了した時のコールバック
        /// </summary>
        public void OnBattleFinished()
        {
            if(this.callback != null) this.callback();
        }
    }
}
