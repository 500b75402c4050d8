using System.Collections.Generic;

/// <summary>
/// Each number goes through ToString and then int.Parse, so 12 and "12" both work, but 12.5 throws
/// FormatException.
/// </summary>
public class CharacterDataaa
{
    /// <summary>
    /// キャラクター ID
    /// </summary>
    public string cid;
    /// <summary>
    /// キャラクター Hp
    /// </summary>
    public int hp;
    /// <summary>
    /// キャラクター MaxHp
    /// </summary>
    public int mhp;
    /// <summary>
    /// 出撃位置
    /// </summary>
    public int pos;
    /// <summary>
    /// 連続チェイン数
    /// </summary>
    public int index;

    /// <summary>
    /// JSON変換
    /// </summary>
    public CharacterDataaa(IDictionary<string, object> data)
    {
        object d = null;

        // With null data, cid stays null and every number stays 0. A missing key leaves only its
        // own field at that default.
        if (data == null)
            return;

        //ObjectからCharacterData取得
        if (data.TryGetValue("cid", out d))
            cid = d.ToString();

        //ObjectからCharacterData取得
        if (data.TryGetValue("hp", out d))
            hp = int.Parse(d.ToString());

        //ObjectからCharacterData取得
        if (data.TryGetValue("mhp", out d))
            mhp = int.Parse(d.ToString());

        //ObjectからCharacterData取得
        if (data.TryGetValue("pos", out d))
            pos = int.Parse(d.ToString());

        //ObjectからCharacterData取得
        if (data.TryGetValue("index", out d))
            index = int.Parse(d.ToString());
    }
}
