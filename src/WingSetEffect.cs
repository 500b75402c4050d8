// Written for area 10 (gacha effects): WingSetEffect, the wing effect an EffectController emits, told which material (character or accessory) it shows.
using UnityEngine;

public class WingSetEffect : MonoBehaviour
{
	// Set by EffectController right after the effect is made.
	public WakeUpMixedEffect.MaterialType materialType;
}
