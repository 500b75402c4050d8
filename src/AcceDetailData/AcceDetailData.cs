/*
 * Turns dictionary records (string keys to objects) into two kinds of object: HowtoGetInfo
 * describes one way to obtain something, and Skill describes one skill entry. A field is set only
 * when its key is present. Numeric values go through ToString and then int.Parse, so a non-numeric
 * value throws FormatException. Skill looks up its master record through DataManager only after id
 * has been assigned.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using MasterData;

namespace AcceDetailData {
    public class HowtoGetInfo {
        public AcceDetailData.HOWTOGETTYPE type;
        public string text;
        public int get_id1;
        public int get_id2;
        public AcceDetailData.HOWTOGETSTATUS status;

        public HowtoGetInfo(IDictionary<string, object> data) {
            object obj;

            if (data.TryGetValue("type", out obj)) {
                var num = int.Parse(obj.ToString());
                // A type number outside the enum becomes NONE, so an undefined enum value is never
                // stored.
                if (Enum.IsDefined(typeof(HOWTOGETTYPE), num)) {
                    type = (HOWTOGETTYPE)num;
                } else {
                    type = HOWTOGETTYPE.NONE;
                }
            }
            if (data.TryGetValue("name", out obj)) {
                text = obj.ToString();
            }
            if (data.TryGetValue("get_id1", out obj)) {
                get_id1 = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("get_id2", out obj)) {
                get_id2 = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("get_status", out obj)) {
                var num = int.Parse(obj.ToString());
                // An unknown status becomes STS_ERROR, and AcceDetailViewHowto skips entries with
                // that status.
                if (Enum.IsDefined(typeof(HOWTOGETSTATUS), num)) {
                    status = (HOWTOGETSTATUS)num;
                } else {
                    status = HOWTOGETSTATUS.STS_ERROR;
                }
            }
        }
    }

    public class Skill {
        public int id;
        public int slot;
        public bool used;

        public MasterData.Skill master;

        public Skill(int skid) {
            this.id = skid;

            Init();
        }

        public Skill(IDictionary<string, object> data) {
            object obj;

            if (data.TryGetValue("skid", out obj)) {
                id = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("slot", out obj)) {
                slot = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("use_flg", out obj)) {
                // Any nonzero flag counts as used; for example "2" gives true.
                used = int.Parse(obj.ToString()) == 0 ? false : true;
            }

            Init();
        }

        /// <summary>
        /// Both constructors call this after id is set; if "skid" is missing, the lookup uses 0.
        /// </summary>
        void Init() {
            this.master = DataManager.instance.GetSkill(id);
        }
    }
}
