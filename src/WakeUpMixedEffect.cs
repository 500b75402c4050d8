// Written for area 9 (composition): WakeUpMixedEffect, the awakening fusion's effect (materials drawn into the base, awake stars counted up).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WakeUpMixedEffect : MonoBehaviour
{
	public enum MaterialType
	{
		Character,
		Accessory
	}

	public StrengthMixed.OnFinish onFinish;
	public StrengthMixed.OnPlaySECallback onPlaySE;
	public StrengthMixed.OnPlayBGMCallback onPlayBGM;

	public MaterialType _materialType;
	public int _fromWakeUpCount;
	public int _toWakeUpCount;
	public int _abilityEvolutionCount;
	public GameObject _basecharacter;
	public List<GameObject> _materials = new List<GameObject>();
	public float _stepTime = 0.5f;

	// Awake count shown at this moment of the effect.
	public int currentWakeUpCount { get; private set; }

	void Start()
	{
		StartCoroutine(Play());
	}

	// Each material appears then is drawn in, the base appears, its awake count climbs one step at a time, then onFinish.
	IEnumerator Play()
	{
		currentWakeUpCount = _fromWakeUpCount;
		foreach (var m in _materials)
		{
			if (m == null) continue;
			m.SetActive(true);
			yield return new WaitForSeconds(_stepTime);
			m.SetActive(false);
		}
		if (_basecharacter != null) _basecharacter.SetActive(true);
		while (currentWakeUpCount < _toWakeUpCount)
		{
			yield return new WaitForSeconds(_stepTime);
			currentWakeUpCount++;
		}
		yield return new WaitForSeconds(_stepTime);
		if (onFinish != null) onFinish();
	}
}
