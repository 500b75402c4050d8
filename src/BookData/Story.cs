/*
 * Fills three read-only fields from a key/value dictionary; a missing key leaves its field null or
 * 0.
 */
using System.Collections.Generic;

namespace BookData
{
  /// <summary>
  /// ストーリー本データ
  /// </summary>
  class Story
  {
    readonly internal string id;
    readonly internal string name;
    readonly internal int qaid;

    // コンストラクタ
    internal Story(IDictionary<string, object> data)
    {
      object buffer;
      if(data.TryGetValue("idname", out buffer))
      {
        id = buffer.ToString();
      }
      if(data.TryGetValue("name", out buffer))
      {
        name = buffer.ToString();
      }
      if(data.TryGetValue("qaid", out buffer))
      {
        // Parses the value's text form, so a non-integer value throws a FormatException.
        qaid = int.Parse(buffer.ToString());
      }
    }
  }
}
