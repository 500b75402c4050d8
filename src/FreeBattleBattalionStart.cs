/*
 * Shows the "battle n" banner with the battalion start spine, then calls back once the banner
 * ends. It ends when the "shinou" animation completes, when it is tapped, or after 1.6 seconds if
 * the animation could not start. Every exit goes through Hide, which deactivates the banner and
 * invokes the callback.
 */
using UnityEngine;

public class FreeBattleBattalionStart : MonoBehaviour
{
    public delegate void OnAnimationFinished();
    private OnAnimationFinished onFinished;
    [SerializeField] private UILabel msgLabel;
    [SerializeField] private SpineUtility spine;

    /// <summary>
    /// The same asset name is queued into the shared loader by FreeBattleBattalion before Show is
    /// called.
    /// </summary>
    public string spineName { get { return "battle_start/battalion"; } }
    public void Show( int count, AssetBundleLoader loader, OnAnimationFinished callback )
    {
        onFinished = callback;
        gameObject.SetActive(true);
        msgLabel.text = Localization.Format( "CMN_BATTLE_COUNT_FORMAT", count );

        var data = new SpineUtility.SpineAssetDirect( spineName, "skeleton" );
        if( data != null )
        {
            spine.gameObject.SetActive( true );
            spine.sortingOrder = 1;
            spine.Create( SpineUtility.Load( data, loader ) );
            spine.skeletonAnimation.Reset();
            // A null skeleton skips the animation and falls through to the 1.6-second timer.
            if( spine.skeletonAnimation.skeleton != null )
            {
                var t = spine.SetAnimation( "shinou", false );
                if( t != null )
                {
                    t.Event += OnSpineEvent;
                    t.Complete += OnSpineComplete;

                    return;
                }
            }
        }
        spine.gameObject.SetActive( false );
        // The fallback timer runs Hide by name.
        Invoke( "Hide",1.6f );
    }

    void OnSpineEvent( Spine.AnimationState state, int trackIndex, Spine.Event e )
    {
    }

    void OnSpineComplete( Spine.AnimationState state, int trackIndex, int loopCount )
    {
        OnFinish();
    }


    void OnFinish()
    {
        spine.gameObject.SetActive( false );
        Hide();
    }

    public void OnTap()
    {
        // Cancels the pending fallback timer before hiding, so the timer cannot run Hide a second
        // time.
        CancelInvoke( "Hide" );
        Hide();
    }
    public void Hide()
    {
        gameObject.SetActive( false );

        if( onFinished != null )
        {
            onFinished();
        }
    }
}
