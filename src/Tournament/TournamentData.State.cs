/*
 * Parses the whole tournament screen state from one response dictionary. Scalars, texts and flags
 * are copied directly. Nested objects (my_status, schedule, my_result) and arrays of dictionaries
 * (area_list, battle_histories, finalists) are handed to their own constructors. Every key is
 * optional, and a null dictionary leaves everything at its defaults. TournamentEntry rebuilds this
 * object from each entry response and reads view_type, ng_reason, the mask flag and the image
 * fields from it.
 */
namespace Tournament
{
    public class TournamentData
    {
        public int view_type;
        public string ng_reason = string.Empty;
        public HomeStatusData my_status;
        /// <summary>
        /// The lists start empty, so a missing array key leaves an empty list rather than null.
        /// Each constructor call fills fresh lists, so entries never pile up across responses.
        /// </summary>
        public System.Collections.Generic.List<AreaData> area_list = new System.Collections.Generic.List<AreaData>();
        public int first_history_flg;
        public System.Collections.Generic.List<HomeBattleHistoryData> battle_histories = new System.Collections.Generic.List<HomeBattleHistoryData> ();
        public int day;
        public int battle_flg;
        public ScheduleData schedule;
        public long starttime;
        public int navi_id;
        public RankingMyData my_result;
        public int second_history_flg;
        public System.Collections.Generic.List<FinalistData> finalists = new System.Collections.Generic.List<FinalistData> ();
        public string entryButtonText = string.Empty;

        /// <summary>
        /// When this is true, TournamentEntry shows its mask panel over the entry screen.
        /// </summary>
        public bool disableTournament;
        public bool enableTips;
        public string titleMessage;
        public string confirmMessage;

        public string imgUrl;
        /// <summary>
        /// This is kept as text; TournamentEntry parses it with int.Parse as the vertical offset of
        /// the downloaded image.
        /// </summary>
        public string imgPos;

        public TournamentData(System.Collections.Generic.IDictionary<string, object> data) {
            if (data == null) {
                return;
            }

            object obj;
            if (data.TryGetValue("view_type", out obj)) {
                view_type = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("ng_reason", out obj)) {
                ng_reason = obj.ToString();
            }
            if (data.TryGetValue("area_list", out obj)) {
                // The value must be an object[]. Any other type makes the as-cast null, and the
                // foreach then throws. Each element is cast to a dictionary before being wrapped.
                foreach (var temp in (obj as object[])) {
                    area_list.Add(new AreaData(temp as System.Collections.Generic.IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("my_status", out obj)) {
                // The nested dictionary is parsed by HomeStatusData, which tolerates a null but
                // not malformed numbers.
                my_status = new HomeStatusData(obj as System.Collections.Generic.IDictionary<string, object>);
            }
            if (data.TryGetValue("first_history_flg", out obj)) {
                first_history_flg = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("second_history_flg", out obj)) {
                second_history_flg = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("battle_histories", out obj)) {
                foreach (var temp in (obj as object[])) {
                    battle_histories.Add(new HomeBattleHistoryData(temp as System.Collections.Generic.IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("day", out obj)) {
                day = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("battle_flg", out obj)) {
                battle_flg = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("schedule", out obj)) {
                schedule = new ScheduleData(obj as System.Collections.Generic.IDictionary<string, object>);
            }
            if (data.TryGetValue("starttime", out obj)) {
                // starttime is parsed as long, unlike most counters here, which use int.Parse.
                starttime = long.Parse(obj.ToString());
            }
            if (data.TryGetValue("navi_id", out obj)) {
                navi_id = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("my_result", out obj)) {
                my_result = new RankingMyData(obj as System.Collections.Generic.IDictionary<string, object>);
            }
            if (data.TryGetValue("finalists", out obj)) {
                foreach (var temp in (obj as object[])) {
                    finalists.Add(new FinalistData(temp as System.Collections.Generic.IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("enable_tips", out obj))
            {
                // Both flags are true only when the text is exactly "1"; for example "true" or "2"
                // both give false.
                enableTips = (obj.ToString() == "1");
            }
            // The key is "disable", while the field is disableTournament; the differing names must
            // be kept in step.
            if (data.TryGetValue("disable", out obj)) {
                disableTournament = (obj.ToString() == "1");
            }
            if (data.TryGetValue("title_msg", out obj))
            {
                titleMessage = obj.ToString();
            }
            if (data.TryGetValue("confirm_msg", out obj))
            {
                confirmMessage = obj.ToString();
            }
            if (data.TryGetValue("img_url", out obj))
            {
                imgUrl = obj.ToString();
            }
            if (data.TryGetValue("img_pos", out obj))
            {
                imgPos = obj.ToString();
            }
            // entryButtonText starts as an empty string, while titleMessage, confirmMessage,
            // imgUrl and imgPos stay null when their keys are absent.
            if (data.TryGetValue("entry_btn_text", out obj))
            {
                entryButtonText = obj.ToString ();
            }
        }
    }
}
