/*
 * Extends SkillBook with the alchemy fields read from server data. When tid is missing it stays 0,
 * which the screen treats as a normal book, and table_name stays empty. color holds the group
 * color while the book is picked.
 */
namespace Alchemy
{
    using CompositionData;
    using System.Collections.Generic;
    using UnityEngine;

    public class AlchemyBookData : SkillBook
    {
        public long tid;
        public int beforeSelectedCount;
        public string table_name = string.Empty;
        public Color color = Color.white;

        public AlchemyBookData(IDictionary<string, object> data) : base(data)
        {
            if (data != null)
            {
                object obj2;
                if (data.TryGetValue("tid", out obj2))
                {
                    this.tid = long.Parse(obj2.ToString());
                }
                if (data.TryGetValue("table_name", out obj2))
                {
                    this.table_name = obj2.ToString();
                }
            }
        }
    }
}
