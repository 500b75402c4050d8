/*
 * Builds a skill book record from a string-keyed dictionary: the base constructor takes the same
 * data, then tid and table_name are read if present, while color keeps its white default.
 */
using System.Collections.Generic;
using UnityEngine;

public class AlchemyBookData : CompositionData.SkillBook
{
    public long tid;
    public string table_name = string.Empty;
    public Color color = Color.white;
    public AlchemyBookData(IDictionary<string, object> data) : base(data)
    {
        // With null data, the fields keep their defaults.
        if (data == null)
        {
            return;
        }
        object obj;
        if (data.TryGetValue("tid", out obj))
        {
            // Parsing the value's text means both the string "42" and a boxed 42 give 42.
            this.tid = long.Parse(obj.ToString());
        }
        if (data.TryGetValue("table_name", out obj))
        {
            this.table_name = obj.ToString();
        }
    }
}
