/*
 * Holds the HP sprite, and its value property passes straight through to the tween base.
 */
using UnityEngine;

public class BattleHPBar : TweenProgressValue
{
	public UISprite hpSprite;

	public override float value
	{
		get
		{
			return base.value;
		}
		set
		{
			base.value = value;
		}
	}
}
