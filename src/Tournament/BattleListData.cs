/*
 * Builds one battle-list row from a decoded key/value dictionary. Each key that is present is
 * copied into a public field of the same name, and absent keys keep their defaults. A null
 * dictionary gives a placeholder row with no data.
 */
namespace Tournament
{
	public class BattleListData {
		public string uname = string.Empty;
		public int title1;
		public int title2;
		public int level;
		public FavoriteData favorite;
		public long total_score;
		public long score;
		public long rank;
		public RESULTTYPE result;
		public long rectime;
		public long replayid;
		public int win;
		public int lose;
		public int rest;
		/// <summary>
		/// This is set only when the constructor receives null, and it marks the row as a
		/// placeholder rather than a real entry.
		/// </summary>
		public bool spacer;

		public BattleListData(System.Collections.Generic.IDictionary<string, object> data) {
			if (data == null) {
				spacer = true;
				return;
			}

			// Each present value is converted to text and parsed. A key that is present with a
			// null value or non-numeric text throws instead of being skipped.
			object obj;
			if (data.TryGetValue("uname", out obj)) {
				uname = obj.ToString();
			}
			if (data.TryGetValue("title1", out obj)) {
				title1 = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("title2", out obj)) {
				title2 = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("level", out obj)) {
				level = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("favorite", out obj)) {
				favorite = new FavoriteData(obj as System.Collections.Generic.IDictionary<string, object>);
			}
			if (data.TryGetValue("total_score", out obj)) {
				total_score = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("score", out obj)) {
				score = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("rank", out obj)) {
				rank = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("result", out obj)) {
				// The number is cast to RESULTTYPE with no range check, so an unknown code becomes
				// an enum value that has no named member.
				result = (RESULTTYPE)int.Parse(obj.ToString());
			}
			// Unlike the other numeric keys, an empty rectime string is skipped and leaves 0, so
			// int.Parse never sees it.
			if (data.TryGetValue("rectime", out obj) && !string.IsNullOrEmpty(obj.ToString())) {
				rectime = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("replayid", out obj)) {
				replayid = long.Parse(obj.ToString());
			}
			if (data.TryGetValue("win", out obj)) {
				win = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("lose", out obj)) {
				lose = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("rest", out obj)) {
				rest = int.Parse(obj.ToString());
			}
		}
	}
}
