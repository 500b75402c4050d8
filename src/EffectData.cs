using UnityEngine;

/// <summary>One effect of an EffectController: the prefab shown, after how many frames (30 fps), for how long (0: kept) and whether in front.</summary>
[System.Serializable]
public class EffectData
{
	public GameObject _prefab;
	public int _delayFrames;
	public float _durationSeconds;
	public bool _isFront;
}
