/*
 * Shows the tournament schedule popup. AddAsset has to be called first: it keeps the loader and
 * registers the schedule image bundle. Show fills the area title and period, and on the first show
 * loads the schedule texture from that stored loader.
 */
using UnityEngine;

namespace Tournament
{
    public class Schedule : TournamentPopup
    {
        [SerializeField] private UILabel titleLabel = null;
        [SerializeField] private UILabel dateLabel = null;
        [SerializeField] private UITexture scheduleTexture = null;

        private AssetBundleLoader loader = null;

        internal void AddAsset(AssetBundleLoader loader)
        {
            this.loader = loader;
            loader.Add("common/notice/tournament_schedule");
        }

        public override void Show(TournamentData data, UIPopup.Callback callback)
        {
            titleLabel.text = data.my_status.area.GetTitle();
            dateLabel.text = Localization.Format("CMN_PERIOD_FORMAT", data.schedule.start, data.schedule.end);
            // The texture is loaded only while none is assigned, so later shows reuse it. A
            // missing scheduleTexture skips the image entirely.
            if (scheduleTexture != null && scheduleTexture.mainTexture == null)
            {
                scheduleTexture.mainTexture = loader.LoadObject("common/notice/tournament_schedule", "tournament_schedule.png") as Texture2D;
                scheduleTexture.MakePixelPerfect();
            }

            base.Show(data, callback);
        }
    }
}
