/*
 * Holds a decoded response's parameter map, with a text dump for debugging.
 */
using System.Collections.Generic;

/// <summary>
/// レスポンス本体
/// </summary>
public class ProtocolResponse
{
    public Dictionary<string, object> param = new Dictionary<string, object>();

    /// <summary>
    /// 文字列で出力
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        string str = string.Empty;
        foreach (var item in param)
        {
            // Each entry becomes "key : value" on its own line, below a "param:" heading.
            str += string.Format("{0} : {1}\n", item.Key, item.Value);
        }
        return "param:\n" + str;
    }
}
