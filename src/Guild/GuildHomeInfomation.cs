/*
 * Fills the guild information panel from home data: name, code, creation date, experience values
 * and a battle record with a computed win rate. It then hides the streak label when the streak is
 * 1 or less and repositions the record table. OnClickReturn swaps back to normalMenu, and OnEnable
 * resets the scale of every LongTap button under the panel each time the panel is enabled.
 */
using Commons;
using UnityEngine;

namespace Guild
{
    public class GuildHomeInfomation : MonoBehaviour
    {
        [SerializeField] private GameObject normalMenu;

        // 戦績以外の他のステータス
        [SerializeField] private UILabel guildName;
        [SerializeField] private UILabel guildID;
        [SerializeField] private UILabel guildCreated;
        [SerializeField] private UILabel guildTotalScore;
        [SerializeField] private UILabel guildnextLvScore;

        // 戦績関連
        /// <summary>
        /// 戦績列の中身を整理する
        /// </summary>
        [SerializeField] private UITable gvgRecordTable;
        [SerializeField] private UILabel guildGvGWinCount;
        [SerializeField] private UILabel guildGvGLoseCount;
        [SerializeField] private UILabel guildWinStreakNow;
        [SerializeField] private UILabel guildWinStreakRecord;
        [SerializeField] private UILabel guildWinRate;

        public void SetActiveGuildInfo(bool actFlag)
        {
            gameObject.SetActive(actFlag);
        }

        public void Init(GuildData.GuildHomeData data)
        {
            this.guildName.text = data.guildName;
            this.guildID.text = data.guildCode;
            this.guildCreated.text = data.guildCreateDT.ToString("yyyy/MM/dd");
            this.guildTotalScore.text = data.guildExp.ToString();
            this.guildnextLvScore.text = data.guildExpToNeedNextLv.ToString();

            // 戦績の取得
            var winCount = data.GetBattleDataWinCount();
            var loseCount = data.GetBattleDataLoseCount();
            var numberOfWinsInARow = data.GetBattleDataWinStreak();

            this.guildGvGWinCount.text = winCount.ToString();
            this.guildGvGLoseCount.text = loseCount.ToString();
            this.guildWinStreakNow.text = Localization.Format("BTL_HOT_STRAIGH_FORMAT", numberOfWinsInARow);
            this.guildWinStreakRecord.text = data.GetBattleDataWinStreakMax().ToString();

            // 引き分けはカウントしない
            // 防衛は当然カウントしない
            if ((winCount + loseCount) > 0)
            {
                // Example: 3 wins and 1 loss gives 3 / 4 * 100 = 75, shown as "75%" because "0.#"
                // drops a zero decimal; 2 wins and 1 loss gives 66.67, shown as "66.7%".
                this.guildWinRate.text = string.Format("{0}%", ((float)winCount / (winCount + loseCount) * 100.0f).ToString("0.#"));
            }
            else
            {
                // With no wins or losses the text is the fixed "0.0%", so no division by zero
                // happens.
                this.guildWinRate.text = "0.0%";
            }

            // 1以下なら0連勝表示なんかしたくないので。
            guildWinStreakNow.gameObject.SetActive(numberOfWinsInARow > 1);
            // Runs after the streak label's active state is set, so the table is laid out with
            // that label shown or hidden.
            gvgRecordTable.Reposition();
        }

        public void OnClickReturn()
        {
            normalMenu.SetActive(true);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs on every enable, not only the first.
        /// </summary>
        private void OnEnable()
        {
            // ボタンのスケールを戻す
            var buttons = GetComponentsInChildren<Commons.LongTap>();
            foreach (var button in buttons) {
              button.transform.localScale = Vector3.one;
            }
        }
    }
}
