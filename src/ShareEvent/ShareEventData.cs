/*
 * Turns the server's response dictionaries for the shared-enemy event into plain data objects.
 * ShareEventData is the top level: it builds one ShareInfo and hands that same instance to every
 * EnemyDetailInfo in its slain and share lists, so they all read and update shared values such as
 * remain together. ShareDetailData wraps a single enemy with no ShareInfo. The constructors set
 * only the fields whose keys are present and keep the field defaults otherwise; numbers are parsed
 * from each value's string form.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// シェアイベント用データ管理
/// </summary>
namespace ShareEvent
{
    /// <summary>
    /// イベント情報
    /// </summary>
    public class ShareInfo
    {
        public int evid;                // シェアイベントID
        public int count;               // 避難民撃破総数
        public bool appear;             // はっけん中フラグ
        public string imgurl = string.Empty;   // 避難所情報の画像パス
        public int remain;              // シェア残り回数
        public bool evquest_flg = true; // 避難所ボタンのフラグ
        public long enddate;            // 避難民出現終了日時
        public bool isGuildMember;      // ギルド勧誘エリア表示判定
        public string notice = "[FFFFFF][-]";    // 詳細表示の避難民のアイコン下部のテキスト（次の撃破報酬ポイント、もしくは「はっけん中」）
       
        /// <summary>
        /// /コンストラクタ
        /// </summary>
        public ShareInfo(IDictionary<string, object> data)
        {
            // With null data every field keeps its default: zeros, empty strings, evquest_flg true
            // and the default notice markup.
            if (null == data)
            {
                return;
            }

            object value;

            if (data.TryGetValue("evid", out value))
            {
                this.evid = int.Parse(value.ToString());
            }
            if (data.TryGetValue("count", out value))
            {
                this.count = int.Parse(value.ToString());
            }
            if (data.TryGetValue("appear", out value))
            {
                // appear is true only for exactly 1, while the other flags here use != 0. For
                // example, a value of 2 gives appear false but isGuildMember true.
                this.appear = int.Parse(value.ToString()) == 1;
            }
            if (data.TryGetValue("imgurl", out value))
            {
                this.imgurl = value.ToString();
            }
            if (data.TryGetValue("remain", out value))
            {
                this.remain = int.Parse(value.ToString());
            }
            if (data.TryGetValue("enddate", out value))
            {
                this.enddate = long.Parse(value.ToString());
            }
            if(data.TryGetValue("guild_flg", out value))
            {
                // The guild_flg key fills isGuildMember.
                isGuildMember = int.Parse(value.ToString()) != 0;
            }
            if(data.TryGetValue("evquest_flg", out value))
            {
                evquest_flg = int.Parse(value.ToString()) != 0;
            }
            
			if (data.TryGetValue("notice", out value))
			{
				notice = value.ToString();
			}
        }
    }

    // 避難民出現条件情報
    public class EnemyCondInfo{
        public int eid;        // 対象の避難民EID
        public int type;       // 対象EID撃破条件のタイプ
        public int count;      // 撃破カウント
        public int count_max;  // 撃破上限
        public string info = string.Empty;   // コメント情報
       
        /// <summary>
        /// /コンストラクタ
        /// </summary>
        public EnemyCondInfo(IDictionary<string, object> data){
            if (null == data) {
                return;
            }

            object value;

            // The target key fills eid.
            if (data.TryGetValue("target", out value)) {
                this.eid = int.Parse(value.ToString());
            }
            if (data.TryGetValue("type", out value)) {
                this.type = int.Parse(value.ToString());
            }
            if (data.TryGetValue("count", out value)) {
                this.count = int.Parse(value.ToString());
            }
            if (data.TryGetValue("maxnum", out value)) {
                this.count_max = int.Parse(value.ToString());
            }
            if (data.TryGetValue("info", out value)) {
                this.info = value.ToString();
            }
        }
    }

    /// <summary>
    /// 避難民クエスト開始情報
    /// </summary>
    public class EnemyQuestInfo {
        public int cid;       // クエストエリアグループID
        public int aid;       // クエストエリアID
        public int qid;       // クエストID
        public string name = string.Empty;    // クエスト名
       
        /// <summary>
        /// /コンストラクタ
        /// </summary>
        public EnemyQuestInfo(IDictionary<string, object> data){
            if (null == data){
                return;
            }

            object value;

            if (data.TryGetValue("qcid", out value)){
                this.cid = int.Parse(value.ToString());
            }
            if (data.TryGetValue("qaid", out value)){
                this.aid = int.Parse(value.ToString());
            }
            if (data.TryGetValue("qid", out value)){
                this.qid = int.Parse(value.ToString());
            }
            if (data.TryGetValue("name", out value)){
                this.name = value.ToString();
            }
        }
    }

    /// <summary>
    /// Uses the order of TYPE to sort rewards in EnemyDetailInfo.
    /// </summary>
    class EnemyRewardInfo
    {
        public enum TYPE { COMMON, DISCOVERER_ONLY, SHARE_ONLY }
        public TYPE type;
        public BonusData.Item itemData;

        /// <summary>
        /// The parsed type integer is cast directly to TYPE, so 0, 1 and 2 map to COMMON,
        /// DISCOVERER_ONLY and SHARE_ONLY in declaration order.
        /// </summary>
        public EnemyRewardInfo(BonusData.Loaders loaders, IDictionary<string, object> data)
        {
            object value;
            if (data.TryGetValue("type", out value)) this.type = (TYPE)(int.Parse(value.ToString()));
            if (data.TryGetValue("bonus", out value)) this.itemData = new BonusData.Item(loaders, value as IDictionary<string, object>);
        }
    }

    /// <summary>
    /// 避難民セット情報
    /// </summary>
    public class EnemyDetailInfo{
        // 避難民
        public int eid;             // シナリオのキャラクターID
        public int rare;            // レアリティ
        public int attr = 1;          // 属性
        public string byword =string.Empty;     // キャッチフレーズ
        public string name = string.Empty;    // 名称
        public int win;                 // 討伐カウント
        public int lose;                // 遭遇カウント
        public int s_win;               // シェア撃破総数
        public int s_lose;              // シェア遭遇総数
        public int s_count;             // シェア成功率
        public bool s_flag;             // シェア済みフラグ
        public long remain;             // クールタイム
        public int index;               // 報酬インデックス
        public string discover = string.Empty;// 発見した村の名前
        public string d_uid = string.Empty; // 発見した村のキャラクターID
        public List<EnemyCondInfo> cond = new List<EnemyCondInfo>();   // 出現条件
        public List<EnemyQuestInfo> quest = new List<EnemyQuestInfo>();  // クエスト情報

        public string info = string.Empty;    // 補足情報
        public int bgid;            // バトル背景ID
        public bool guild_flg;          // ギルドメンバー判定
        public ShareInfo shareInfo;

        public Texture2D texture;//画像
        internal List<EnemyRewardInfo> rewards = new List<EnemyRewardInfo>();

        /// <summary>
        /// These are not read from data in this constructor. They stay 0 unless assigned after
        /// construction, and ShareEventBattle.ExitBattle reads them to choose the quest to return
        /// to.
        /// </summary>
        public int chapterId = 0;
        public int areaId = 0;
        public int questId = 0;
        public int doneStatus = 0;
        public QuestData.QUESTTYPE qType;

        /// <summary>
        /// Records whole seconds since app start at the moment of construction, with the fraction
        /// truncated.
        /// </summary>
        public long startTime = (long)Time.realtimeSinceStartup;

        /// <summary>
        /// /コンストラクタ
        /// </summary>
        public EnemyDetailInfo(IDictionary<string, object> data, ShareInfo sinfo, BonusData.Loaders loaders = null){
            // Stored before the null check, so even an info built from null data keeps the given
            // ShareInfo.
            this.shareInfo = sinfo;

            if (null == data){
                return;
            }

            object value;

            // The seid key fills eid, which ShareEventBattle uses in its asset paths and its
            // requests.
            if (data.TryGetValue("seid", out value)){
                this.eid = int.Parse(value.ToString());
            }
            if (data.TryGetValue("rarity", out value)){
                this.rare = int.Parse(value.ToString());
            }
            if (data.TryGetValue("attr", out value)){
                this.attr = int.Parse(value.ToString());
            }
            if (data.TryGetValue("byword", out value)){
                this.byword = value.ToString();
            }
            if (data.TryGetValue("name", out value)){
                this.name = value.ToString();
            }
            if (data.TryGetValue("wins", out value)){
                this.win = int.Parse(value.ToString());
            }
            if (data.TryGetValue("losses", out value)){
                this.lose = int.Parse(value.ToString());
            }
            if (data.TryGetValue("s_wins", out value)){
                this.s_win = int.Parse(value.ToString());
            }
            if (data.TryGetValue("s_losses", out value)){
                this.s_lose = int.Parse(value.ToString());
            }
            if (data.TryGetValue("share_cnt", out value)){
                this.s_count = int.Parse(value.ToString());
            }
            if (data.TryGetValue("share_flg", out value)){
                this.s_flag = int.Parse(value.ToString()) != 0;
            }
            if (data.TryGetValue("remain", out value)){
                this.remain = long.Parse(value.ToString());
            }
            if (data.TryGetValue("index", out value)) {
                this.index = int.Parse(value.ToString());
            }
            if (data.TryGetValue("discoverer", out value)){
                this.discover = value.ToString();
            }
            if (data.TryGetValue("d_uid", out value)){
                this.d_uid = value.ToString();
            }
            if (data.TryGetValue("info", out value)){
                this.info = value.ToString();
            }
            if (data.TryGetValue("background", out value)){
                this.bgid = int.Parse(value.ToString());
            }
            if (data.TryGetValue("guild_flg", out value)){
                this.guild_flg = int.Parse(value.ToString()) != 0;
            }
            if (data.TryGetValue("appear_terms", out value)){
                // Each array element becomes one condition; an element that is not a dictionary is
                // passed on as null and yields a default condition.
                foreach (object obj in value as object[]){
                    this.cond.Add(new EnemyCondInfo(obj as IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("appear_quest", out value)){
                foreach (object obj in value as object[]){
                    this.quest.Add(new EnemyQuestInfo(obj as IDictionary<string, object>));
                }
            }
            // Rewards are built only when loaders are given. They are sorted by type descending,
            // then by item mid ascending; for example, SHARE_ONLY comes first, then
            // DISCOVERER_ONLY, then COMMON, with lower mids first within a type.
            if (loaders != null && data.TryGetValue("drop_rewards", out value))
            {
                this.rewards.Clear();
                this.rewards.AddRange((value as object[])
                    .Select(o => new EnemyRewardInfo(loaders, o as IDictionary<string, object>))
                    .OrderByDescending(reward => reward.type)
                    .ThenBy(reward => reward.itemData.mid));
            }
        }
    }

    /// <summary>
    /// シェアイベント用データ管理
    /// </summary>
    public class ShareEventData{
        public ShareInfo info;//イベント情報
        public List<EnemyDetailInfo> slains = new List<EnemyDetailInfo>();//倒した者リスト
        public List<EnemyDetailInfo> shares = new List<EnemyDetailInfo>();//シェアする者リスト
        public bool noUnit;//ガチャで人出すか出さないか
        public CampaignVoice campaignVoice;//キャンペーンボイス情報
        public bool is_boxgacha;//ボックスガチャ数IDかどうか
        public string imgurl = string.Empty;

        /// <summary>
        /// /コンストラクタ
        /// </summary>
        public ShareEventData(IDictionary<string, object> data, BonusData.Loaders loaders = null){
            if (null == data){
                return;
            }

            object value;

            // Parsed before the enemy lists, because each enemy receives this.info; if the key is
            // absent they receive null.
            if (data.TryGetValue("share_info", out value)){
                this.info = new ShareInfo(value as IDictionary<string, object>);
                // The large event banner is queued only when no image URL was sent and a loader is
                // available.
                if (string.IsNullOrEmpty(info.imgurl) && loaders != null)
                {
                    loaders.loader.Add(Commons.AssetBundleNameUtility.GetEventLargeBanner(info.evid,0));
                }
            }
            if (data.TryGetValue("infoimg", out value))
            {
                this.imgurl = value.ToString();
            }
            if (data.TryGetValue("nounit", out value))
            {
                // Only the exact string "1" sets the flag.
                this.noUnit = value.ToString() == "1";
            }
            if (data.TryGetValue("is_boxgacha", out value))
            {
                this.is_boxgacha = value.ToString() == "1";
            }
            if (data.TryGetValue("enemy_info", out value)){
                foreach (object obj in value as object[]){
                    this.slains.Add(new EnemyDetailInfo(obj as IDictionary<string, object>, this.info, loaders));
                }
            }
            if (data.TryGetValue("share_list", out value)){
                foreach (object obj in value as object[]){
                    this.shares.Add(new EnemyDetailInfo(obj as IDictionary<string, object>, this.info, loaders));
                }
            }
            if (data.TryGetValue("cpvoice", out value)){
                // Without loaders the voice is parsed with no loader, so its asset is not queued.
                this.campaignVoice = new CampaignVoice(value as IDictionary<string, object>, loaders != null ? loaders.loader : null);
            }
        }
    }

    /// <summary>
    /// 避難民情報
    /// </summary>
    public class ShareDetailData{
        public EnemyDetailInfo detail;

        /// <summary>
        /// /コンストラクタ
        /// </summary>
        public ShareDetailData(IDictionary<string, object> data, BonusData.Loaders loaders = null){
            if(null == data){
                return;
            }

            object value;

            if(data.TryGetValue("share_detail", out value)){
                // A single detail gets no ShareInfo, so its shareInfo is null.
                this.detail = new EnemyDetailInfo(value as IDictionary<string, object>, null, loaders);
            }
        }
    }
}
