/*
 * Parses recommended skill books: RecommendSkill walks the "skillbooks" array and builds one
 * RecommendBook per element, and each book reads mid and skillid. A null dictionary or a missing
 * key leaves the defaults, so absent values read as 0.
 */
using System.Collections.Generic;
using MasterData;

namespace CompositionData
{
  public class RecommendBook
  {
    public int mid;
    public int skillid;

    public RecommendBook(IDictionary<string, object> data) {
      if (data == null)
        return;

      object obj;
      if (data.TryGetValue("mid", out obj))
        mid = int.Parse(obj.ToString());

      if (data.TryGetValue("skillid", out obj))
        skillid = int.Parse(obj.ToString());
    }
  }

  public class RecommendSkill
  {
    public List<RecommendBook> books = new List<RecommendBook>();

    public RecommendSkill(IDictionary<string, object> data)
    {
      if (data == null)
        return;

      object obj;

      if (data.TryGetValue("skillbooks", out obj))
      {
        foreach (object r in obj as object[])
        {
          books.Add(new RecommendBook(r as IDictionary<string, object>));
        }
      }
    }
  }
}
