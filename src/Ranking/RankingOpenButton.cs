/*
 * Opens the common ranking scene, passing the configured scene parameter, when the LongTap on the
 * same object is tapped.
 */
using UnityEngine;

namespace Ranking
{
    //ランキングウィンドウを表示する
    public class RankingOpenButton : MonoBehaviour
    {
        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("show")] 
        internal AddSceneParam show;

        void Awake()
        {
            var tap = gameObject.GetComponent<Commons.LongTap>();
            if (tap != null)
            {
                // Clearing first leaves OpenRanking as the only tap handler; without a LongTap
                // nothing is bound.
                tap.onTap.Clear();
                tap.onTap.Add(new EventDelegate(this.OpenRanking));
            }
        }

        //ウィンドウを開く
        public void OpenRanking()
        {
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, new CommonRanking.Param(show));
        }
    }
}
