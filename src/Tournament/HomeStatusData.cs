/*
 * Holds the player's own tournament status, parsed from a dictionary. It covers score, rank, a
 * nested area object and several numeric flags. Any missing key keeps its default, so type stays
 * NOENTRY.
 */
namespace Tournament
{
	public class HomeStatusData {
		public int score;
		public int rank;
		public AreaInfoData area;
		public ENTRYTYPE type = ENTRYTYPE.NOENTRY;
        public int lose_flg;
		public int partyBtnStatus;
		public int decide_flg;

		public HomeStatusData(System.Collections.Generic.IDictionary<string, object> data) {
			if (data == null) {
				return;
			}

			object obj;
			if (data.TryGetValue("area", out obj)) {
				area = new AreaInfoData(obj as System.Collections.Generic.IDictionary<string, object>);
			}
			if (data.TryGetValue("score", out obj)) {
				score = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("rank", out obj)) {
				rank = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("type", out obj)) {
				type = (ENTRYTYPE)int.Parse(obj.ToString());
			}
            if (data.TryGetValue("lose_flg", out obj)) {
                lose_flg = int.Parse(obj.ToString());
            }
			// The dictionary key is "partybtn", not the field name, so renaming one without the
			// other silently drops the value.
			if (data.TryGetValue("partybtn", out obj)) {
				partyBtnStatus = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("decide_flg", out obj)) {
				decide_flg = int.Parse(obj.ToString());
			}
		}
	}
}
