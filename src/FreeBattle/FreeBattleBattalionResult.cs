/*
 * Shows the outcome after a series of battalion battles. Show fills the title and result text,
 * places the navigator, and queues the win or lose spine, the navigator actions and the enemy
 * leader icon. OnLoadAsset then shows the popup, enemy info, navigator pose, a looping spine
 * animation and a tween. A button press hides the popup and passes the button's name to the
 * callback. FreeBattleBattalion treats those names as "replay", "continue" or leave.
 */
using UnityEngine;

namespace FreeBattle
{
    public class FreeBattleBattalionResult : MonoBehaviour
    {
        public delegate void OnFinished(string name);
        [SerializeField] private AssetBundleLoader loader;
        [SerializeField] private SpineUtility spineEffect;
        [SerializeField] private ColosseumNavi naviChar;
        [SerializeField] private UITweener tween;
        [SerializeField] private UILabel titleLabel;
        [SerializeField] private UILabel resultLabel;
        [SerializeField] private ColosseumEntryVSUser enemyInfo;

        private OnFinished onFinished;
        private FreeBattleBattalion.ResultRata resultData;
        private CharacterIconAsset charAsset;

        public void Show( FreeBattleBattalion.ResultRata data, bool tournament, OnFinished callback)
        {
            MonoSingleton<SceneManager>.instance.HideHeader(true);
            MonoSingleton<SceneManager>.instance.HideFooter(true);

            resultData = data;
            onFinished = callback;
            // The title key depends on the mode passed in: knockout for tournament, normal
            // otherwise.
            titleLabel.text = Localization.Get( tournament ? "BTL_KNOCKOUT_MATCH" : "BTL_NORMAL_MATCH" );
            resultLabel.text = resultData.resultText;
            if( !string.IsNullOrEmpty( resultData.navi_pos ) )
            {
                // Uses the same rule as the battalion panel: navi_pos is parsed as the Y position,
                // with X fixed at -160.
                naviChar.transform.localPosition = new Vector3( -160, int.Parse( resultData.navi_pos ), 0 );
            }

            loader.Clear();
            if( charAsset == null )
            {
                charAsset = new CharacterIconAsset( loader );
            }
            // This path must match the filename OnLoadAsset uses to build the spine.
            loader.Add( resultData.win ? "battle/result/win_2" : "battle/result/lose_2" );
            naviChar.AddAssets( loader, resultData.navi_id, resultData.action );
            // A missing enemy or a leader mid of 0 queues no icon.
            if( ( resultData.enemyData != null ) &&
                ( resultData.enemyData.leader_data.mid != 0 ) )
            {
                charAsset.AddLoadMasterId( resultData.enemyData.leader_data.mid );
            }

            loader.Load( true );
        }

        private void SetEnemyInfo()
        {
            if( resultData.enemyData == null )
            {
                return;
            }
            enemyInfo.Init( charAsset, resultData.enemyData );
        }
        public void OnLoadAsset()
        {
            gameObject.SetActive( true );
            SetEnemyInfo();

            string filename;
            string effectname;
            if( resultData.win )
            {
                // Navigator pose "001" is used on a win and "003" on a loss.
                naviChar.LoadAssets( loader, "001" );
                filename = "battle/result/win_2";
                // The win animation name comes from resultType padded to two digits. For example,
                // resultType 3 gives "win03", which plays as "win03_loop". A loss always plays
                // "lose01_loop".
                effectname = string.Format( "win{0:00}", resultData.resultType );
            }
            else
            {
                naviChar.LoadAssets( loader, "003" );
                filename = "battle/result/lose_2";
                effectname = "lose01";
            }

            SpineUtility.SpineAssetDirect spinedata = new SpineUtility.SpineAssetDirect( filename, "skeleton" );
            spineEffect.Create( SpineUtility.Load( spinedata, loader ) );
            spineEffect.SetAnimation( effectname + "_loop", true );

            // The tween is rewound before playing, so every showing animates from the start.
            tween.ResetToBeginning();
            tween.PlayForward();
        }

        public void OnAnimationFinished()
        {
            naviChar.PlayPopup();
        }

        public void OnPressButton( GameObject go )
        {
            gameObject.SetActive( false );

            if( onFinished != null )
            {
                onFinished( go.name );
            }
        }
    }
}
