/*
 * Fills three read-only fields from a key/value dictionary using the short keys "qaid", "acapt"
 * and "aname"; absent keys leave null or 0.
 */
using System.Collections.Generic;

namespace BookData {
  /// <summary>
  /// ストーリーandエリア本データ
  /// </summary>
  class StoryArea {
    readonly internal int qaid;
    readonly internal string areaCaption;
    readonly internal string areaName;

    // コンストラクタ
    internal StoryArea(IDictionary<string, object> data) {
      object buffer;
      if(data.TryGetValue("qaid", out buffer)) {
        // Non-numeric text makes int.Parse throw.
        qaid = int.Parse(buffer.ToString());
      }
      if(data.TryGetValue("acapt", out buffer)) {
        areaCaption = buffer.ToString();
      }
      if(data.TryGetValue("aname", out buffer)) {
        areaName = buffer.ToString();
      }
    }
  }
}
