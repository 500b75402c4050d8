/*
 * Holds a skill's display data as strings: id, name, description, motion, atlas, and target and
 * skill effect names. All of it is copied from a dictionary record.
 */
using System.Collections.Generic;

public class SkillData
{
    // ===========================================================================
    // 変数.
    // ===========================================================================
    /// <summary>
    /// Id.
    /// </summary>
    public string id;

    /// <summary>
    /// Name.
    /// </summary>
    public string name;

    /// <summary>
    /// Desc.
    /// </summary>
    public string desc;

    /// <summary>
    /// Motion.
    /// </summary>
    public string motion;

    /// <summary>
    /// Atlas.
    /// </summary>
    public string atlas;

    /// <summary>
    /// ターゲット演出エフェクト.
    /// </summary>
    public string t_effect;

    /// <summary>
    /// スキル演出エフェクト.
    /// </summary>
    public string s_effect;

    // ===========================================================================
    // 関数.
    // ===========================================================================
    public SkillData(IDictionary<string, object> data)
    {
        // One variable serves as the out target for every lookup below.
        object d = null;

        // A null record leaves every field null rather than throwing.
        if (data == null)
        {
            return;
        }

        // Each key is optional, and a missing key leaves its field null. A present value is stored
        // through ToString, so a number is stored as text; for example 5 becomes "5". A null value
        // throws NullReferenceException.
        if (data.TryGetValue("id", out d))
        {
            id = d.ToString();
        }

        if (data.TryGetValue("name", out d))
        {
            name = d.ToString();
        }

        if (data.TryGetValue("desc", out d))
        {
            desc = d.ToString();
        }

        if (data.TryGetValue("motion", out d))
        {
            motion = d.ToString();
        }

        if (data.TryGetValue("atlas", out d))
        {
            atlas = d.ToString();
        }

        if (data.TryGetValue("t_effect", out d))
        {
            t_effect = d.ToString();
        }

        if (data.TryGetValue("s_effect", out d))
        {
            s_effect = d.ToString();
        }
    }
}
