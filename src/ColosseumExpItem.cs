/*
 * Holds the widgets of one experience result row, public fields for the level and experience
 * before and after a gain, and three state flags; the class has no logic of its own.
 */
using UnityEngine;

public class ColosseumExpItem : MonoBehaviour
{
    public CharacterIconBase icon;
    public TweenProgressValue slider;
    public UILabel getExpLabel;
    public UILabel expLabel;
    public UILabel levelLabel;
    public GameObject container;
    public GameObject infomation;

    /// <summary>
    /// HideInInspector keeps these runtime values public while leaving them out of the Inspector.
    /// </summary>
    [HideInInspector]
    public int cur_level;
    [HideInInspector]
    public int prev_level;
    [HideInInspector]
    public int get_exp;
    [HideInInspector]
    public long prev_exp;
    [HideInInspector]
    public long prev_exp_max;
    [HideInInspector]
    public int next_level;
    [HideInInspector]
    public long next_exp;
    [HideInInspector]
    public long next_exp_max;
    [HideInInspector]
    public int level_max;
    [HideInInspector]
    public bool chgexp = false;
    [HideInInspector]
    public bool fin = false;
    [HideInInspector]
    public bool popup = false;
}
