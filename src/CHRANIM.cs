using System;

/// <summary>A character's motions; ToText() gives the skeleton's animation name (index 1: the transformed form's).</summary>
public enum CHRANIM
{
	NONE,
	[CharaAnim("idle"), CharaAnim("trans_idle", 1)] IDLE,
	[CharaAnim("wait"), CharaAnim("trans_wait", 1)] WAIT,
	[CharaAnim("run"), CharaAnim("trans_run", 1)] RUN,
	[CharaAnim("attack"), CharaAnim("trans_attack", 1)] ATTACK,
	[CharaAnim("aim"), CharaAnim("trans_aim", 1)] AIM,
	[CharaAnim("aim_loop"), CharaAnim("trans_aim_loop", 1)] AIM_LOOP,
	[CharaAnim("aria"), CharaAnim("trans_aria", 1)] ARIA,
	[CharaAnim("aria_in"), CharaAnim("trans_aria_in", 1)] ARIA_IN,
	[CharaAnim("aria_loop"), CharaAnim("trans_aria_loop", 1)] ARIA_LOOP,
	[CharaAnim("ability"), CharaAnim("trans_ability", 1)] ABILITY,
	[CharaAnim("damage"), CharaAnim("trans_damage", 1)] DAMAGE,
	[CharaAnim("dead"), CharaAnim("trans_dead", 1)] DEAD,
	[CharaAnim("trans_in"), CharaAnim("trans_in", 1)] TRANS_IN,
	[CharaAnim("trans_loop"), CharaAnim("trans_loop", 1)] TRANS_LOOP,
	[CharaAnim("trans_out"), CharaAnim("trans_out", 1)] TRANS_OUT,
}

/// <summary>A motion's animation name; id 0 is the normal form, id 1 the transformed one.</summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class CharaAnimAttribute : TextAttribute
{
	public CharaAnimAttribute(string text, int id = 0) : base(text, id)
	{
	}

	/// <summary>True when the name is one of the motion's animation names (either form).</summary>
	public static bool IsEqualAnim(CHRANIM anim, string name)
	{
		return !string.IsNullOrEmpty(name) && (anim.ToText(0) == name || anim.ToText(1) == name);
	}
}
