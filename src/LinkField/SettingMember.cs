/*
 * Builds one party-setting member from a server dictionary: each key that is present is converted
 * through ToString and int.Parse or an enum cast, and absent keys leave defaults. When "char" is
 * present, its master id is queued on the given icon asset so the icon loads with the other
 * assets. Copy returns a new member with the same values, and the position can change later only
 * through UpdatePosType.
 */
using System.Collections.Generic;

namespace LinkField
{
    internal class SettingMember
    {
        /// <summary>
        /// Used only by Copy, which fills the properties itself.
        /// </summary>
        private SettingMember() { }

        public SettingMember(IDictionary<string, object> data, CharacterIconAsset iconAsset)
        {
            object obj;

            if (data.TryGetValue("type", out obj))
            {
                // The number maps to PositionType, where 0 is NONE, 1 MEMBER and 2 BOSS; int.Parse
                // throws FormatException on non-numeric text.
                posType = (PositionType)int.Parse(obj.ToString());
            }

            if (data.TryGetValue("uid", out obj))
            {
                uid = obj.ToString();
            }

            if (data.TryGetValue("name", out obj))
            {
                name = obj.ToString();
            }

            if (data.TryGetValue("level", out obj))
            {
                level = int.Parse(obj.ToString());
            }

            if (data.TryGetValue("title1", out obj))
            {
                title1 = int.Parse(obj.ToString());
            }

            if (data.TryGetValue("title2", out obj))
            {
                title2 = int.Parse(obj.ToString());
            }

            if (data.TryGetValue("title2", out obj))
            {
                title2 = int.Parse(obj.ToString());
            }

            if (data.TryGetValue("bpt", out obj))
            {
                bpt = int.Parse(obj.ToString());
            }

            if (data.TryGetValue("char", out obj))
            {
                // The as-cast passes null when "char" is not a dictionary.
                charData = new CharacterIconBase.Data(obj as IDictionary<string, object>);
                // icon読み込みを開始
                if (charData != null)
                {
                    // Only queues the id; the icon loads when the owner calls Load on the loader.
                    iconAsset.AddLoadMasterId(charData.mid);
                }
            }
        }

        internal PositionType posType { get; private set; }
        internal string uid { get; private set; }
        internal string name { get; private set; }
        internal int level { get; private set; }
        internal int title1 { get; private set; }
        internal int title2 { get; private set; }
        internal int bpt { get; private set; }
        internal CharacterIconBase.Data charData { get; private set; }

        internal void UpdatePosType(PositionType posType)
        {
            this.posType = posType;
        }

        /// <summary>
        /// charData is copied as a reference, so the copy and the original share the same character
        /// data object.
        /// </summary>
        internal SettingMember Copy()
        {
            var member = new SettingMember();
            member.posType = posType;
            member.uid = uid;
            member.name = name;
            member.level = level;
            member.title1 = title1;
            member.title2 = title2;
            member.bpt = bpt;
            member.charData = charData;
            return member;
        }

        internal enum PositionType
        {
            /// <summary>
            /// NONE is the default value when the "type" key is absent.
            /// </summary>
            NONE = 0,
            MEMBER,
            BOSS
        }
    }
}
