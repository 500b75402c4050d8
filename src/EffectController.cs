/*
 * Spawns the effects listed in _effectList, each after its own delay, under this object or under a
 * front panel. Start launches one EmitEffect coroutine per entry, so all delays count from the
 * same moment and the entries run in parallel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ガチャ演出共通のエフェクトを出すクラス
/// </summary>
public class EffectController : MonoBehaviour {
    /// <summary>
    /// エフェクトリスト
    /// </summary>
    public List<EffectData> _effectList;

    /// <summary>
    /// 前面エフェクト用パネル
    /// </summary>
    public Transform _frontPanel;

    /// <summary>
    /// 前面に飛ばすオブジェクト
    /// </summary>
    public GameObject _frontToBackObj;

    /// <summary>
    /// 使用するオブジェクト群
    /// </summary>
    public GameObject container;

    public WakeUpMixedEffect.MaterialType materialType;

    /// <summary>
    /// フレーム制御用
    /// </summary>
    int _countFrame = 0;

    // Use this for initialization
    void Start () {
        foreach (EffectData data in _effectList) {
            StartCoroutine (EmitEffect (data));
        }
    }

    // Update is called once per frame
    void Update () {
    }

    IEnumerator EmitEffect (EffectData data) {
        // Delays are given in frames and converted at about 1/30 s per frame, so a delay of 15
        // frames waits roughly 0.5 s of scaled game time.
        float time = data._delayFrames * 0.0333333f;
        yield return new WaitForSeconds (time);

        if (data._prefab != null) {
            GameObject eft = (GameObject)Instantiate (data._prefab);
            WingSetEffect wing = eft.GetComponent<WingSetEffect>();
            if( wing != null ) {
                wing.materialType = materialType;
            }
            // _frontPanel is read only after the delay, so a panel assigned by the creator right
            // after instantiation still applies.
            if (data._isFront && _frontPanel != null) {
                eft.transform.parent = _frontPanel;
            } else {
                eft.transform.parent = gameObject.transform;
            }
            eft.transform.localScale = Vector3.one;
            eft.transform.localPosition = Vector3.zero;

            // A zero duration keeps the effect until it or its parent is destroyed.
            if (data._durationSeconds != 0) {
                Destroy (eft, data._durationSeconds);
            }
        }
    }
}
