/*
 * Draws a two-sided gauge whose rate splits a fixed pixel length between left and right bars and
 * whose mark places a marker; set both, then call UpdateView.
 */
using UnityEngine;

public class VSGauge : MonoBehaviour
{
    [SerializeField] private UISprite _leftBar;

    [SerializeField] private UISprite _rightBar;
    [SerializeField] private UISprite _markSprite;

    /// <summary>
    /// ゲージの全長
    /// </summary>
    [SerializeField] 
    private int _barFullPixel = 100;

    // ゲージ
    float _rate;
    // マーク位置
    float _mark;

    public float rate { get => _rate; set => _rate = Mathf.Clamp(value, 0f,1f); }
    public float mark { get => _mark; set => _mark = Mathf.Clamp(value, 0f, 1f); }

    /// <summary>
    /// ゲージの表示を変更します。
    /// </summary>
    public void UpdateView()
    {
        // 1.ゲージのサイズを変える
        _leftBar.width = (int)(_barFullPixel * _rate);
        // Taking the remainder after the truncated left width keeps the total fixed: 100 px at
        // rate 0.333 gives 33 and 67.
        _rightBar.width = _barFullPixel - _leftBar.width;

        // 2.マーク位置を変える
        _markSprite.transform.localPosition =
            new Vector3(_leftBar.transform.localPosition.x + _barFullPixel * _mark, 0, 0);
    }
}
