/*
 * Turns battle data received as string-keyed dictionaries into typed objects for the battle view.
 * Each constructor reads its keys with TryGetValue and parses the value's string form, so a
 * missing key or a null dictionary leaves the field at its default, while a present but malformed
 * value throws from Parse. The types nest the same way the data does: a BattleAction holds
 * motions, effects, ailments and BattleParam steps, and each step holds BattleTarget and
 * BattlePosition lists. An Ability holds AbilityParam lists of AbilityTarget, and StatusParam
 * holds BattlePartyParam lists for both sides. Several parsers read the global
 * ConfigMenu.enableBattleEffect when constructed and drop or replace effect and sound data when it
 * is off; others consult DataManager master data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BattleData
{
    /// <summary>
    /// Party member state built from one member entry; mid, attr, rare and awake are assigned here
    /// but declared in the base class.
    /// </summary>
    public class BattleParty : CharacterIconBase.Data
    {
	    public int pos;											// ポジション
	    public int hp;											// HP
	    /// <summary>
	    /// Copy of hp taken once, right after parsing, and not updated by this class afterwards.
	    /// </summary>
	    public int bhp;
	    public int mhp;											// 最大HP
	    public int offence;										// 攻撃力
	    public int deffence;									// 防御力
	    public int agility;										// 素早さ
	    public bool noblack;
	    public int defeatSeId;
	    public int pos_y;
	    public int pos_c;
	    public int pos_t;
	    public float rate_e;
	    public float rate_z;
        public int index;                                       // パーティのインデックス

        // no server
        public int order = 0;                                   // 戦闘ターン配置の番号
        public int num = 0;                                     // 敵数

        // client only
        public bool is_player = true;
        public CHARTYPE type = CHARTYPE.NORMAL;
        public int size = 1;
        public string name = string.Empty;
        public List<int> slot = new List<int>();
        /// <summary>
        /// Filled from the "deadeffect" key, and 1 when that key is absent.
        /// </summary>
        public int deadmotion = 1;

	    /// <summary>
	    /// Keys are read in a fixed order that matters at two points: bhp copies hp only after hp
	    /// has been parsed, and the name fallback needs type and mid to be set already.
	    /// </summary>
	    public BattleParty(IDictionary<string, object> data)
	    {
		    if (null != data)
		    {
			    object obj;
                if(data.TryGetValue("mid",out obj))
                {
                    mid = long.Parse(obj.ToString());
                }
			    if (data.TryGetValue("pos", out obj))
                {
                    pos = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("index", out obj))
                {
                    index = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("hp", out obj))
                {
                    // Numeric stats go through float first, so a fractional string is accepted and
                    // truncated toward zero: "123.7" gives 123 and "-2.5" gives -2.
                    hp = (int)float.Parse(obj.ToString());
                }
                if (data.TryGetValue("mhp",out obj))
                {
                    mhp = (int)float.Parse(obj.ToString());
                }
                if (data.TryGetValue("iatk",out obj))
                {
                    offence = (int)float.Parse(obj.ToString());
                }
                if (data.TryGetValue("idfc",out obj))
                {
                    deffence = (int)float.Parse(obj.ToString());
                }
                if (data.TryGetValue("iagi",out obj))
                {
                    agility = (int)float.Parse(obj.ToString());
                }
                if (data.TryGetValue("attr",out obj))
			    {
				    attr = int.Parse(obj.ToString());
			    }
			    if (data.TryGetValue("rarity", out obj))
			    {
				    rare = int.Parse(obj.ToString());
			    }
				if (data.TryGetValue("type", out obj))
				{
					type = (CHARTYPE)int.Parse(obj.ToString());
				}
			    if (data.TryGetValue("noblack", out obj))
			    {
				    // Only the value 1 sets the flag; 0, 2 or any other integer leaves it false.
				    noblack = (int.Parse(obj.ToString()) == 1);
			    }
			    if (data.TryGetValue("defeatse", out obj))
			    {
				    defeatSeId = int.Parse(obj.ToString());
			    }
			    if (data.TryGetValue("awake", out obj))
			    {
				    awake = int.Parse(obj.ToString());
			    }
			    if (data.TryGetValue("deadeffect", out obj))
			    {
				    deadmotion = int.Parse(obj.ToString());
			    }
                if (data.TryGetValue("size", out obj))
                {
                    size = int.Parse(obj.ToString());
                }
			    if (data.TryGetValue("y_pos", out obj))
			    {
				    pos_y = int.Parse(obj.ToString());
			    }
			    if (data.TryGetValue("c_pos", out obj))
			    {
				    pos_c = int.Parse(obj.ToString());
			    }
			    if (data.TryGetValue("t_pos", out obj))
			    {
				    pos_t = int.Parse(obj.ToString());
			    }
			    if (data.TryGetValue("e_size", out obj))
			    {
				    // Sent as a percentage: "150" gives 1.5, and an absent key leaves 0.
				    rate_e = (int.Parse(obj.ToString())/100.0f);
			    }
			    if (data.TryGetValue("z_rate", out obj))
			    {
				    // Sent as a percentage added on top of 1: "20" gives 1.2 and "-50" gives 0.5,
				    // while an absent key leaves 0 rather than 1.
				    rate_z = ((int.Parse(obj.ToString()) / 100.0f) + 1.0f);
			    }

			    // bhp starts equal to the parsed hp, or 0 when hp was absent.
			    bhp = hp;

                IList<object> list;
                if (data.TryGetValue("slot", out obj))
                {
                    // The slot list is read as an object[], and each element's string form is
                    // parsed as an int in the order received.
                    list = obj as object[];
                    foreach (var item in list)
                    {
                        slot.Add(int.Parse(item.ToString()));
                    }
                }
                if (data.TryGetValue("name", out obj))
                {
                    // A name key present with a null value keeps the empty default, which then
                    // allows the master-data fallback below.
                    if (null != obj)
                    {
                        name = obj.ToString();
                    }
                }
                // Only normal characters whose data carried no name fall back to the master
                // character looked up by mid; if that lookup returns null, the name stays empty.
                if (type == CHARTYPE.NORMAL && string.IsNullOrEmpty(name))
                {
                    MasterData.Character obj2 = MonoSingleton<DataManager>.instance.GetCharacter(mid);
                    if (null != obj2)
                    {
                        name = obj2.name;
                    }
                }
            }
	    }
    }

    /// <summary>
    /// Motion description with a motion type, color and move value, each left at 0 when its key is
    /// absent.
    /// </summary>
    public class BattleMotion
    {
        public MOTIONTYPE type;
        public int color;
        public int move;

        public BattleMotion(IDictionary<string, object> data)
        {
            if(data != null)
            {
                object obj;
                if(data.TryGetValue("id",out obj))
                {
                    type = (MOTIONTYPE)int.Parse(obj.ToString());
                }
                if(data.TryGetValue("color", out obj))
                {
                    color = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("move", out obj))
                {
                    move = int.Parse(obj.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Effect reference naming a Spine asset and animation, plus id, color and depth values.
    /// </summary>
    public class BattleEffect
    {
        public int id;
        public int color;
        public int depth;

        public string spine = string.Empty;
        public string anim = string.Empty;

        public BattleEffect(IDictionary<string, object> data, string defaultSpine, string defaultAnime, bool enableBattleEffect = true)
        {
            if(data != null)
            {
                object obj;
                if(data.TryGetValue("id",out obj))
                {
                    id = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("color", out obj))
                {
                    color = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("depth", out obj))
                {
                    depth = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("spine", out obj))
                {
                    spine = obj.ToString();
                }
                if (data.TryGetValue("anime", out obj))
                {
                    anim = obj.ToString();
                }
                // The global setting is read here. When effects are off, a non-empty spine or anim
                // is replaced by the caller's default, while an empty one stays empty, so an entry
                // that named no asset still names none.
                if (!ConfigMenu.enableBattleEffect)
                {
                    // エフェクトがフリーズ防止のため、強制的に上書きする

                    if (!string.IsNullOrEmpty(spine))
                    {
                        spine = defaultSpine;
                    }

                    if (!string.IsNullOrEmpty(anim))
                    {
                        anim = defaultAnime;
                    }
                }
            }
        }
    }

    /// <summary>
    /// One affected character within a BattleParam. It records the side and index, motion and
    /// effect, voice and sound ids for the damage and the in, loop and out phases, the hit result,
    /// ailments and parameter changes.
    /// </summary>
    public class BattleTarget
    {
        // no server
        public bool is_player = true;
        public int index = 1;                       // パーティのインデックス

        // server
        public BattleMotion motion;
        public BattleEffect effect = null;

        public List<int> dmg_se = new List<int>();
        public int dmg_voice = 0;
        public List<int> tra_in_se = new List<int>();
        public int tra_in_voice = 0;
        public List<int> tra_loop_se = new List<int>();
        public int tra_loop_voice = 0;
        public List<int> tra_out_se = new List<int>();
        public int tra_out_voice = 0;

        public ATTACKTYPE type;
        public float c_scale;
        public int value;
        public ATTACKSTATE critical;
        public int endflg;

        public int color = 1;

        public Dictionary<int, int> almt = new Dictionary<int, int>();
        public Dictionary<int, int> prms = new Dictionary<int, int>();

        public BattleTarget(IDictionary<string, object> data, string defaultSpine, string defaultAnime)
        {
            if (null != data)
            {
                object obj;

                if (data.TryGetValue("party", out obj))
                {
                    // Only the exact string "1" marks the player side; any other present value
                    // means enemy, and an absent key keeps the default true.
                    is_player = (obj.ToString() == "1" ? true : false);
                }

                if (data.TryGetValue("target", out obj))
                {
                    index = int.Parse(obj.ToString());
                }

                if (data.TryGetValue("action", out obj))
                {
                    motion = new BattleMotion(obj as IDictionary<string, object>);
                }

                if (data.TryGetValue("effect", out obj))
                {
                    // A present effect key always creates a BattleEffect; a non-dictionary value
                    // becomes null, and that constructor then leaves every field at its default.
                    effect = new BattleEffect(obj as IDictionary<string, object>, defaultSpine, defaultAnime, ConfigMenu.enableBattleEffect);
                }

                if (data.TryGetValue("voice", out obj))
				{
					dmg_voice = int.Parse(obj.ToString());
				}

                // Damage sounds are skipped entirely when effects are off, which leaves dmg_se
                // empty; the tra_ sound lists below are read regardless of the setting.
                if (ConfigMenu.enableBattleEffect && data.TryGetValue("seids", out obj))
			    {
				    var seids = obj as object[];
				    foreach (var item in seids)
				    {
					    dmg_se.Add(int.Parse(item.ToString()));
				    }
			    }

                if (data.TryGetValue("tra_in_voice", out obj))
				{
					tra_in_voice = int.Parse(obj.ToString());
				}

			    if (data.TryGetValue("tra_in_seids", out obj))
			    {
				    var seids = obj as object[];
				    foreach (var item in seids)
				    {
					    tra_in_se.Add(int.Parse(item.ToString()));
				    }
			    }

				if (data.TryGetValue("tra_loop_voice", out obj))
				{
					tra_loop_voice = int.Parse(obj.ToString());
				}
				if (data.TryGetValue("tra_loop_seids", out obj))
			    {
				    var seids = obj as object[];
				    foreach (var item in seids)
				    {
					    tra_loop_se.Add(int.Parse(item.ToString()));
				    }
			    }

				if (data.TryGetValue("tra_out_voice", out obj))
				{
					tra_out_voice = int.Parse(obj.ToString());
				}
				if (data.TryGetValue("tra_out_seids", out obj))
			    {
				    var seids = obj as object[];
				    foreach (var item in seids)
				    {
					    tra_out_se.Add(int.Parse(item.ToString()));
				    }
			    }

				if (data.TryGetValue("type", out obj))
				{
					type = (ATTACKTYPE)int.Parse(obj.ToString());
				}
				if (data.TryGetValue("value", out obj))
				{
					// A null value keeps value at 0, because calling ToString on it would
					// otherwise throw.
					if (null != obj)
					{
						value = int.Parse(obj.ToString());
					}
				}
				if (data.TryGetValue("color", out obj))
				{
					color = int.Parse(obj.ToString());
				}
				if (data.TryGetValue("critical", out obj))
				{
					critical = (ATTACKSTATE)int.Parse(obj.ToString());
				}
				if (data.TryGetValue("endflg", out obj))
				{
					endflg = int.Parse(obj.ToString());
				}

                if (data.TryGetValue("ailment", out obj))
			    {
				    // Ailments arrive as a Dictionary<string, object> whose keys and values are
				    // both parsed to int. Any other shape is ignored and almt stays empty. Keys
				    // that are equal after parsing, such as "1" and "01", overwrite each other, so
				    // the last one enumerated wins.
				    var almts = obj as Dictionary<string, object>;
				    if (null != almts)
				    {
					    foreach (var item in almts)
					    {
						    almt[int.Parse(item.Key.ToString())] = int.Parse(item.Value.ToString());
					    }
				    }
			    }
			    if (data.TryGetValue("param", out obj))
			    {
				    // Same shape and rules as the ailment map above, filling prms instead.
				    var prpm = obj as Dictionary<string, object>;
				    if (null != prpm)
				    {
					    foreach (var item in prpm)
					    {
						    prms[int.Parse(item.Key.ToString())] = int.Parse(item.Value.ToString());
					    }
				    }
			    }

                // EX追加
                if (data.TryGetValue("c_scale", out obj))
                {
                    // Parsed as a plain float with no clamping, unlike BattleParam.s_scale.
                    c_scale = float.Parse(obj.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Vertical placement of one character, selected by side and party index.
    /// </summary>
    public class BattlePosition
    {
        // no server
        public int y_pos;
        public bool is_player = true;
        public int index = 1;                       // パーティのインデックス

        public BattlePosition(IDictionary<string, object> data)
        {
            if (null != data)
            {
                object obj;

                // The side is read from "player" here, not from "party" as in the sibling types;
                // "1" means player.
                if (data.TryGetValue("player", out obj))
                {
                    is_player = (obj.ToString() == "1" ? true : false);
                }

                if (data.TryGetValue("index", out obj))
                {
                    index = int.Parse(obj.ToString());
                }

                if (data.TryGetValue("y_pos", out obj))
                {
                    y_pos = int.Parse(obj.ToString());
                }
            }
        }
    }

    /// <summary>
    /// One step of an action: screen shake, its targets, screen scaling, optional music and
    /// background ids, a sequence number and optional character positions.
    /// </summary>
    public class BattleParam
    {
        public int shake;
        public List<BattleTarget> target = new List<BattleTarget>();
        public bool fire;
        public float s_scale;
        public int bgm;
        public int bgid;
        public List<BattlePosition> positions;
        public int seq;
        public BattleParam(IDictionary<string, object> data, string defaultSpine, string defaultAnime)
        {
            if(data != null)
            {
                object obj;
                IList<object> param_list;
                if(data.TryGetValue("shake",out obj))
                {
                    shake = int.Parse(obj.ToString());
                }
                if(data.TryGetValue("effects",out obj))
                {
                    param_list = obj as object[];
                    foreach (var param in param_list)
                    {
                        // Targets keep the order received, and each one gets the same default
                        // spine and animation passed down from the action.
                        target.Add(new BattleTarget(param as IDictionary<string, object>, defaultSpine, defaultAnime));
                    }
                }

                if (data.TryGetValue("s_scale", out obj))
                {
                    // Clamped to 0..1, so "1.5" gives 1 and "-0.2" gives 0.
                    s_scale = Mathf.Clamp01(float.Parse(obj.ToString()));
                }

                // 特殊演出
                if (data.TryGetValue("bgm", out obj))
                {
                    bgm = int.Parse(obj.ToString());
                }

                if (data.TryGetValue("bg", out obj))
                {
                    bgid = int.Parse(obj.ToString());
                }

                if (data.TryGetValue("seq", out obj))
                {
                    seq = int.Parse(obj.ToString());
                }

                if (data.TryGetValue("positions", out obj))
                {
                    // positions stays null unless the key is present, whereas target always starts
                    // as an empty list.
                    positions = new List<BattlePosition>();

                    param_list = obj as object[];
                    foreach (var param in param_list)
                    {
                        positions.Add(new BattlePosition(param as IDictionary<string, object>));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Status snapshot of one party member by index: hp, ailment and parameter maps, and an end
    /// flag.
    /// </summary>
    public class BattlePartyParam 
    {
        public int hp;
        public Dictionary<int, int> almt = new Dictionary<int, int>();
        public Dictionary<int, int> prms = new Dictionary<int, int>();
        public int endflg;
        public int index;
        public BattlePartyParam(IDictionary<string, object> data)
        {
            if (data != null)
            {
                object obj;
                if (data.TryGetValue("hp", out obj))
                {
                    // Unlike BattleParty, hp is parsed directly as an int here, so a fractional
                    // string such as "10.5" throws instead of truncating.
                    hp = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("index", out obj))
                {
                    index = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("ailment", out obj))
                {
                    var _almt = obj as Dictionary<string, object>;
                    if(_almt != null)
                    {
                        foreach(var a in _almt)
                        {
                            almt[int.Parse(a.Key.ToString())] = int.Parse(a.Value.ToString());
                        }
                    }
                }
                if (data.TryGetValue("param", out obj))
                {
                    var _prms = obj as Dictionary<string, object>;
                    if (_prms != null)
                    {
                        foreach (var a in _prms)
                        {
                            prms[int.Parse(a.Key.ToString())] = int.Parse(a.Value.ToString());
                        }
                    }
                }
                if (data.TryGetValue("endflg", out obj))
                {
                    endflg = int.Parse(obj.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Ailments attached to a character identified by side and src index.
    /// </summary>
    public class Ailment 
    {
        public Dictionary<int, int> almt;

        // no server
        public bool is_player = true;
        public int index = 1;                       // パーティのインデックス

        public Ailment(IDictionary<string, object> data)
        {
            if (null != data)
            {
                object obj;

                if (data.TryGetValue("party", out obj))
                {
                    is_player = (obj.ToString() == "1" ? true : false);
                }

                if (data.TryGetValue("src", out obj))
                {
                    index = int.Parse(obj.ToString());
                }

                if (data.TryGetValue("ailment", out obj))
                {
                    var almts = obj as Dictionary<string, object>;
                    if (null != almts)
                    {
                        // almt is created only when the data holds a dictionary and stays null
                        // otherwise, whereas BattleTarget and BattlePartyParam start with an empty
                        // map.
                        almt = new Dictionary<int, int>();
                        foreach (var item in almts)
                        {
                            almt[int.Parse(item.Key.ToString())] = int.Parse(item.Value.ToString());
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// One action in a battle turn: who acts, which skill, its motion, effect and swap effect,
    /// sounds, zoom and cut-in ids, ailments, and the ordered BattleParam steps that play it out.
    /// </summary>
    public class BattleAction
    {
        // no server
        public ABILITYTYPE actType;                 // 行動タイプ
        public int skillID;                         // スキルID
        public bool cancel;							// 中断フラグ
        public bool success;						// 行動成功フラグ

        public List<int> slot;
        public int slotID;

        // server
        public BattleMotion motion;
        public BattleEffect effect;
        public BattleEffect swap;

        public int voice;
        public int zoom;
        public int cutin;
        public int area_effect = 0;
        public int area_anim = 1;
        public List<int> area_se = new List<int>();
        public List<int> swap_se = new List<int>();
        public int phase;
        public int turn;
        public List<Ailment> ailments;
        public List<BattleParam> prms = new List<BattleParam>();

        // ex追加分
        public int stageEffect
        {
            get
            {
                // Picks the staging for skill actions, with zoom taking precedence over cut-in.
                // With skillID 5, zoom 1 and cutin 2 the result is 1; with zoom 0 and cutin 2 it
                // is 2; and with skillID 0 it is 0 whatever zoom and cutin hold.
                if (skillID > 0)
                {
                    if (zoom != 0)
                    {
                        return 1;
                    }
                    if (cutin != 0)
                    {
                        return 2;
                    }
                }

                return 0;
            }
        }

        public int areaAnim
        {
            get
            {
                // Chained through areaEffect, so the animation id is 0 unless there is an area
                // effect, which itself requires a skill. skillID 0 with area_anim 3 gives 0, while
                // skillID 7, area_effect 2 and area_anim 3 gives 3.
                return (areaEffect <= 0 ? 0 : area_anim);
            }
        }

        public int areaEffect
        {
            get
            {
                // Actions with skillID 0 or less report no area effect even if area_effect was
                // parsed.
                return (skillID <= 0 ? 0 : area_effect);
            }
        }

        // no server
        public bool is_player = true;
        public int index = 1;                       // パーティのインデックス

        public BattleAction(IDictionary<string, object> data, string defaultSpine, string defaultAnime)
        {
            if(data != null)
            {
                object obj;
                IList<object> param_list;
                if (data.TryGetValue("party", out obj))
                {
                    is_player = (obj.ToString() == "1" ? true : false);
                }
                if (data.TryGetValue("src", out obj))
                {
                    index = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("actiontype", out obj))
                {
                    actType = (ABILITYTYPE)int.Parse(obj.ToString());
                }
                if (data.TryGetValue("skillid", out obj))
                {
                    skillID = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("ngflg", out obj))
                {
                    // Both the cancel and success flags are true only for the value 1.
                    cancel = (int.Parse(obj.ToString()) == 1);
                }
                if (data.TryGetValue("okflg", out obj))
                {
                    success = (int.Parse(obj.ToString()) == 1);
                }
                if (data.TryGetValue("slot_no", out obj))
                {
                    slotID = int.Parse(obj.ToString());
                }

                // server
                if (data.TryGetValue("action", out obj))
                {
                    motion = new BattleMotion(obj as IDictionary<string, object>);
                }

                if (data.TryGetValue("effect", out obj))
                {
                    effect = new BattleEffect(obj as IDictionary<string, object>, defaultSpine, defaultAnime);
                }

                if (data.TryGetValue("swap", out obj))
                {
                    // swap stays null when its key is absent or its value is null.
                    if (null != obj)
                    {
                        swap = new BattleEffect(obj as IDictionary<string, object>, defaultSpine, defaultAnime);
                    }
                }

                if (data.TryGetValue("voice", out obj))
                {
                    voice = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("zoom", out obj))
                {
                    zoom = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("cutin", out obj))
                {
                    cutin = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("phase", out obj))
                {
                    phase = int.Parse(obj.ToString());
                }
                // With effects off, area_effect stays 0, so areaEffect and areaAnim both report 0,
                // even though area_anim itself is still parsed below.
                if (ConfigMenu.enableBattleEffect && data.TryGetValue("area_effect", out obj))
                {
                    area_effect = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("area_anim", out obj))
                {
                    area_anim = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("turn", out obj))
                {
                    turn = int.Parse(obj.ToString());
                }

                // Area sounds are also dropped when effects are off; swap sounds just below are
                // read regardless.
                if (ConfigMenu.enableBattleEffect && data.TryGetValue("seids", out obj))
				{
					var seids = obj as object[];
					foreach (var item in seids)
					{
						area_se.Add(int.Parse(item.ToString()));
					}
				}

                if (data.TryGetValue("swap_seids", out obj))
                {
                    var seids = obj as object[];
                    foreach (var item in seids)
                    {
                        swap_se.Add(int.Parse(item.ToString()));
                    }
                }

                // ailments and slot stay null unless their keys are present, whereas prms, area_se
                // and swap_se always start as empty lists.
                if (data.TryGetValue("ailment_list", out obj))
			    {
				    ailments = new List<Ailment>();
				    var seids = obj as object[];
				    foreach (var item in seids)
				    {
					    ailments.Add(new Ailment(item as IDictionary<string, object>));
				    }
			    }
                if (data.TryGetValue("params", out obj))
                {
                    param_list = obj as object[];
                    foreach (var param in param_list)
                    {
                        // Steps keep the order received, and each one passes the defaults on to
                        // its targets' effects.
                        prms.Add(new BattleParam(param as IDictionary<string, object>, defaultSpine, defaultAnime));
                    }
                }

                if (data.TryGetValue("slot", out obj))
                {
                    if (null != obj)
                    {
                        slot = new List<int>();
                        IList<object> list;
                        list = obj as object[];
                        foreach (var item in list)
	                    {
                            slot.Add(int.Parse(item.ToString()));
	                    }
                    }
                }
            }
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. The clone shares its lists, motion, effects and
        /// params with the original, so changing one of those through either object affects both.
        /// Only value fields such as skillID, cutin or is_player can be changed independently.
        /// </summary>
        public BattleAction Clone()
        {
            return (BattleAction)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Profile summary of a user: id and label values kept as strings, two title ids, a friend
    /// value, medal ids and the leader character's icon data.
    /// </summary>
    public class UserInfo
    {
        public string uid = string.Empty;
        public string name = string.Empty;
        public string guildName = string.Empty;
        public string bpt = string.Empty;
        public string rank = string.Empty;
        public int title1;
        public int title2;
        public int friend;
        public List<int> trophys = new List<int>();
        public CharacterIconBase.Data leader_data = new CharacterIconBase.Data();

        public UserInfo(IDictionary<string, object> data)
        {
            if (null != data)
            {
                object obj;

                if (data.TryGetValue("uid", out obj))
                {
                    uid = obj.ToString();
                }
                if (data.TryGetValue("name", out obj))
                {
                    name = obj.ToString();
                }
                if (data.TryGetValue("guild_name", out obj))
                {
                    guildName = obj.ToString();
                }
                if (data.TryGetValue("bpt", out obj))
                {
                    bpt = obj.ToString();
                }
                if (data.TryGetValue("rank", out obj))
                {
                    rank = obj.ToString();
                }
                if (data.TryGetValue("title1", out obj))
                {
                    title1 = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("title2", out obj))
                {
                    title2 = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("medals", out obj))
                {
                    // The "medals" entries are collected into trophys as ints, in the order
                    // received.
                    var list = obj as object[];
                    foreach (var item in list)
                    {
                        trophys.Add(int.Parse(item.ToString()));
                    }
                }
                if (data.TryGetValue("leader", out obj))
                {
                    // leader_data starts as an empty Data and is replaced only when the key is
                    // present.
                    leader_data = new CharacterIconBase.Data(obj as IDictionary<string, object>);
                }
                if (data.TryGetValue("friend", out obj))
                {
                    friend = int.Parse(obj.ToString());
                }
            }
        }
    }

    /// <summary>
    /// One affected character of an ability effect, with its sound ids, status type, value and hit
    /// state.
    /// </summary>
    public class AbilityTarget
    {
        public bool is_player = true;
        public int index = 1;                       // パーティのインデックス
        public List<int> se = new List<int>();
        public STATEUSTYPE type;
        public int value;
        public ATTACKSTATE critical;

        public AbilityTarget(IDictionary<string, object> data)
        {
            if (null != data)
            {
                object obj;

                if (data.TryGetValue("party", out obj))
                {
                    is_player = (obj.ToString() == "1" ? true : false);
                }

                if (data.TryGetValue("target", out obj))
                {
                    index = int.Parse(obj.ToString());
                }

                // Unlike BattleTarget, these sounds are read whether or not battle effects are
                // enabled.
                if (data.TryGetValue("seids", out obj))
                {
                    var seids = obj as object[];
                    foreach (var item in seids)
                    {
                        se.Add(int.Parse(item.ToString()));
                    }
                }

                if (data.TryGetValue("type", out obj))
                {
                    type = (STATEUSTYPE)int.Parse(obj.ToString());
                }
                if (data.TryGetValue("value", out obj))
                {
                    value = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("critical", out obj))
                {
                    critical = (ATTACKSTATE)int.Parse(obj.ToString());
                }
            }
        }
    }

    public class AbilityParam
    {
        public List<AbilityTarget> target = new List<AbilityTarget>();

        public AbilityParam(IDictionary<string, object> data)
        {
            object obj;
            // Checks for null data itself and reads only the effects list, turning each entry into
            // one AbilityTarget in order.
            if (null != data && data.TryGetValue("effects", out obj))
            {
                var list = obj as object[];
                foreach (var item in list)
                {
                    target.Add(new AbilityTarget(item as IDictionary<string, object>));
                }
            }
        }
    }

    /// <summary>
    /// An ability used by the character at side and src index, with its type, skill id, an extended
    /// type and its parameter steps.
    /// </summary>
    public class Ability
    {
        public int index;                           // パーティのindex
        public ABILITYTYPE type;                    // 行動タイプ
        public int skillID;                         // スキルID
        public ABILITYTYPE extType;                 // 必殺拡張スキル
        public List<AbilityParam> prms = new List<AbilityParam>();
        public bool is_player = true;

        public Ability(IDictionary<string, object> data)
        {
            if (null != data)
            {
                object obj;

                if (data.TryGetValue("party", out obj))
                {
                    is_player = (obj.ToString() == "1" ? true : false);
                }

                if (data.TryGetValue("src", out obj))
                {
                    index = int.Parse(obj.ToString());
                }

                if (data.TryGetValue("abilitytype", out obj))
                {
                    type = (ABILITYTYPE)int.Parse(obj.ToString());
                }
                if (data.TryGetValue("skillid", out obj))
                {
                    skillID = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("params", out obj))
                {
                    // Each params entry becomes one AbilityParam, kept in the order received.
                    foreach (var param in obj as object[])
                    {
                        prms.Add(new AbilityParam(param as IDictionary<string, object>));
                    }
                }

                // 必殺拡張スキル
                if (data.TryGetValue("exttype", out obj))
                {
                    extType = (ABILITYTYPE)int.Parse(obj.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Status of both sides, with one BattlePartyParam per listed member. Each list keeps the
    /// received order and is empty when its key is absent.
    /// </summary>
    public class StatusParam
    {
        public List<BattlePartyParam> players = new List<BattlePartyParam>();
        public List<BattlePartyParam> enemies = new List<BattlePartyParam>();

        public StatusParam(IDictionary<string, object> data)
        {
            if (data != null)
            {
                object obj;

                if (data.TryGetValue("players", out obj))
                {
                    object[] players_list = obj as object[];
                    foreach (var item in players_list)
                    {
                        BattlePartyParam param = new BattlePartyParam(item as IDictionary<string, object>);
                        players.Add(param);
                    }
                }

                if (data.TryGetValue("enemies", out obj))
                {
                    object[] enemies_list = obj as object[];
                    foreach (var item in enemies_list)
                    {
                        BattlePartyParam param = new BattlePartyParam(item as IDictionary<string, object>);
                        enemies.Add(param);
                    }
                }
            }
        }
    }

    /// <summary>
    /// One entry of the maximum-damage ranking: rank, side, member index, damage total, and the
    /// skill with its master record.
    /// </summary>
    public class MaxDamageRanking
    {
        public bool is_player = true;
        public int rank;
        public int index;
        /// <summary>
        /// Held as long, so totals above the int range parse without overflow.
        /// </summary>
        public long damage;

        public int skillid;
        public MasterData.Skill2 master;

        public MaxDamageRanking(IDictionary<string, object> data)
        {
            if (null != data)
            {
                object obj;

                if (data.TryGetValue("rank", out obj))
                {
                    rank = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("damage", out obj))
                {
                    damage = long.Parse(obj.ToString());
                }
                if (data.TryGetValue("party", out obj))
                {
                    // The side test is inverted compared with the other types: every value except
                    // "2" counts as player, so both "0" and "1" give true.
                    is_player = (obj.ToString() != "2" ? true : false);
                }
                if (data.TryGetValue("src", out obj))
                {
                    index = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("skillid", out obj))
                {
                    skillid = int.Parse(obj.ToString());
                }

                // The skill master is looked up even when skillid was absent, in which case id 0
                // is requested.
                master = MonoSingleton<DataManager>.instance.GetSkill2(skillid);
            }
        }
    }

    /// <summary>
    /// A display row for an action ranking: title, score, unit and type texts kept as strings, plus
    /// two colors decoded from hex.
    /// </summary>
    public class ActRanking
    {
        public bool is_player = true;
        public int index;
        public int skillid;
        public MasterData.Skill2 master;
        public string title = string.Empty;
        public string score = string.Empty;
        public string unit = string.Empty;
        public string type = string.Empty;
        public Color color = Color.white;
        public Color type_color = Color.white;

        public ActRanking(IDictionary<string, object> data)
        {
            if (null != data)
            {
                object obj;

                if (data.TryGetValue("party", out obj))
                {
                    is_player = (obj.ToString() != "2" ? true : false);
                }
                if (data.TryGetValue("src", out obj))
                {
                    index = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("title", out obj))
                {
                    title = obj.ToString();
                }
                if (data.TryGetValue("skillid", out obj))
                {
                    skillid = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("score", out obj))
                {
                    score = obj.ToString();
                }
                if (data.TryGetValue("unit", out obj))
                {
                    unit = obj.ToString();
                }
                if (data.TryGetValue("type", out obj))
                {
                    type = obj.ToString();
                }
                if (data.TryGetValue("color", out obj))
                {
                    // The color is a hex RGB string. "FF8000" gives n = 0xFF8000, which becomes
                    // red 255, green 128 and blue 0, because each byte cast keeps only the low
                    // eight bits. Alpha is fixed at 255, and bits above the low 24 are ignored.
                    int n = System.Convert.ToInt32(obj.ToString(), 16);
                    color = new Color32((byte)(n >> 16), (byte)(n >> 8), (byte)(n >> 0), 255);
                }
                if (data.TryGetValue("type_color", out obj))
                {
                    int n = System.Convert.ToInt32(obj.ToString(), 16);
                    // Decoded the same way as color: "00FF00" gives pure green at full alpha.
                    type_color = new Color32((byte)(n >> 16), (byte)(n >> 8), (byte)(n >> 0), 255);
                }

                // As in MaxDamageRanking, the master lookup runs even when skillid stayed 0.
                master = MonoSingleton<DataManager>.instance.GetSkill2(skillid);
            }
        }
    }
}
