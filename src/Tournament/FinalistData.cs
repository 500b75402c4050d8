/*
 * Reads one finalist from a dictionary. It takes the favorite entry and a numeric result cast to
 * RESULTTYPE, and the result stays LOSE when the key or the whole dictionary is missing.
 */
namespace Tournament
{
	public class FinalistData {
		public FavoriteData favorite;
		public RESULTTYPE result = RESULTTYPE.LOSE;

		public FinalistData(System.Collections.Generic.IDictionary<string, object> data) {
			if (data == null) {
				return;
			}

			object obj;
			if (data.TryGetValue("favorite", out obj)) {
				favorite = new FavoriteData(obj as System.Collections.Generic.IDictionary<string, object>);
			}
			if (data.TryGetValue("result", out obj)) {
				result = (RESULTTYPE)int.Parse(obj.ToString());
			}
		}
	}
}
