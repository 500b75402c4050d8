/*
 * Plays three NGUI tweens on the quest menu when OnStart is called, and pauses and resumes them by
 * turning their components off and on.
 */
using UnityEngine;

public class QuestAnimationMenu : MonoBehaviour
{
    [SerializeField] private TweenRotation barSymbol;
    [SerializeField] private TweenRotation rightParts;
    [SerializeField] private TweenPosition leftParts;

    /// <summary>
    /// Tween系アニメーション開始
    /// </summary>
    public void OnStart()
    {
        barSymbol.PlayForward();
        leftParts.PlayForward();
        rightParts.PlayForward();
    }

    /// <summary>
    /// Scene一時停止時処理
    /// </summary>
    public void OnSuspend()
    {
        // Disabling the components stops their updates until OnResume enables the same three
        // again.
        barSymbol.enabled = false;
        leftParts.enabled = false;
        rightParts.enabled = false;
    }
    
    /// <summary>
    /// Scene復帰時処理
    /// </summary>
    public void OnResume()
    {
        barSymbol.enabled = true;
        leftParts.enabled = true;
        rightParts.enabled = true;
    }
}
