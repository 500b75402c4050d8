/*
 * Shows the battle header: field depth, enemy count, both guild names, the point bar split,
 * animated point totals and a countdown. Reload copies the values from LinkFieldData and sets the
 * remaining seconds, which Update decrements every frame. The previous point totals are kept so
 * that each Reload tweens from the old total to the new one.
 */
using UnityEngine;

namespace LinkField
{
    /// <summary>
    /// Linkフィールドの上部に並ぶバナー類のクラス
    /// </summary>
	public class LinkFieldHeader : MonoBehaviour
	{
        [SerializeField]
        private GameObject inSessionGroup = null;
        [SerializeField]
        private GameObject finishedGroup = null;
        [SerializeField]
        private UILabel depthLabel = null;
        [SerializeField]
        private UILabel enemyNumLabel = null;
        [SerializeField]
        private UILabel timeLimitLabel = null;
        [SerializeField]
        private UILabel myGuildNameLabel = null;
        [SerializeField]
        private UILabel vsGuildNameLabel = null;
        [SerializeField]
        private UISprite myGuildPtBar = null;
        [SerializeField]
        private UISprite vsGuildPtBar = null;
        [SerializeField]
        private TweenProgressText myGuildPtLabel = null;
        [SerializeField]
        private TweenProgressText vsGuildPtLabel = null;
        /// <summary>
        /// The two point bars share this width, and the second takes whatever the first leaves.
        /// </summary>
        private const int pointBarFullPixel = 574;
        private int oldMyGuildPt = 0;
        private int oldVsGuildPt = 0;
        private double timeLimit = 0d;	// 残り時間(秒)

        private void Update()
        {
            // At zero or below the countdown stops and the label keeps its last text.
            if (this.timeLimit <= 0d)
            {
                return;
            }
            this.timeLimit -= (double)Time.deltaTime;
            // The shown value is clamped at zero so the last frame never prints negative time.
            this.timeLimitLabel.text = Utility.ConvertToTextFromSecond((this.timeLimit <= 0.0) ? 0.0 : this.timeLimit);
        }

        internal void Reload(LinkFieldData data)
        {
            this.inSessionGroup.SetActive(data.rCode != LinkFieldData.RESPONSE_CODE.FINISHED);
            this.finishedGroup.SetActive(data.rCode == LinkFieldData.RESPONSE_CODE.FINISHED);
            this.depthLabel.text = data.status.nowField.ToString();
            this.enemyNumLabel.text = string.Format("{0}/{1}", data.status.numEnemy, data.status.maxEnemy);
            // The server's text is shown first and is overwritten each frame only while a
            // countdown runs. For example, remainTime 90 counts down from 90 seconds, while 300
            // stores 0 and leaves the server text in place.
            this.timeLimitLabel.text = data.status.timeLimit;
            this.timeLimit = data.status.remainTime >= 120 ? 0 : data.status.remainTime;	// 時間切れ後も120秒戦闘可能なので、120未満の場合のみ残り時間表示

            if (data.myGuild != null)
            {
                this.myGuildNameLabel.text = data.myGuild.name;
            }
            if (data.vsGuild != null)
            {
                this.vsGuildNameLabel.text = data.vsGuild.name;
            }

            // For example, a rate of 0.25 gives 574 × 0.25 = 143.5, truncated to 143, and the
            // opposing bar gets 431, so the two widths always add up to 574.
            this.myGuildPtBar.width = (int)((float)pointBarFullPixel * data.status.myGuildBarRate);
            this.vsGuildPtBar.width = LinkFieldHeader.pointBarFullPixel - this.myGuildPtBar.width;
            this.oldMyGuildPt = this.UpdateGuildPoint(this.myGuildPtLabel, this.oldMyGuildPt, data.status.myPoint);
            this.oldVsGuildPt = this.UpdateGuildPoint(this.vsGuildPtLabel, this.oldVsGuildPt, data.status.vsPoint);
        }

        /// <summary>
        /// Tweens the label from the previous total to the new one; an unchanged total replays with
        /// from equal to to, so nothing moves. The returned value becomes the stored old total.
        /// </summary>
        private int UpdateGuildPoint(TweenProgressText ptLabel, int oldPt, int newPt)
        {
            if (oldPt == newPt)
            {
                ptLabel.from = ptLabel.to = newPt;
            }
            else
            {
                ptLabel.from = oldPt;
                ptLabel.to = newPt;
            }
            ptLabel.ResetToBeginning();
            ptLabel.PlayForward();
            return newPt;
        }
	}
}
