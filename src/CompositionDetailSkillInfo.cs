/*
 * Passes the skill master to the nested skill view and shows the gran and coin rates as
 * whole-number percentages.
 */
using UnityEngine;
using MasterData;


public class CompositionDetailSkillInfo : MonoBehaviour {

    public CompositionCharSkillInfo _skillinfo;
    public UILabel _gran_rate;
    public UILabel _coin_rate;

    public void Init(Skill2 master, int gran_rate, int coin_rate) {
        this._skillinfo.Init(master);
        this._gran_rate.text = gran_rate.ToString() + "%";
        this._coin_rate.text = coin_rate.ToString() + "%";
    }
}
