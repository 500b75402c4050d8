/*
 * Shows one shared enemy with a countdown. Setting data fills the icon, rarity and names,
 * highlights entries found by the current player and restarts the timer state. Update redraws the
 * remaining time at most once per whole second of realtimeSinceStartup, subtracting startTime to
 * get elapsed seconds. When remainTime runs out it shows the end text and disables the battle
 * button, doing so once.
 */
using UnityEngine;
using System;

namespace ShareEvent
{
    public class GuildShareItem : MonoBehaviour
    {
        [SerializeField]
        private MonsterIcon icon;
        [SerializeField]
        private UISprite rare;
        [SerializeField]
        private UILabel enemyName;
        [SerializeField]
        private UILabel finderName;
        [SerializeField]
        private UILabel remain;
        [SerializeField]
        private UISprite bgSprite;
        [SerializeField]
        private Commons.LongTap battleButton;

        /// <summary>
        /// Must be set before data, since the setter passes it to icon.Init.
        /// </summary>
        [HideInInspector]
        public MonsterIconAsset asset;

        public delegate void OnItemTap(GuildShareItem item);
        public OnItemTap onItemTap;
        private EnemyDetailInfo _data;
        public EnemyDetailInfo data
        {
            get { return _data; }
            set
            {
                _data = value;
                if (_data != null)
                {
                    // Entries whose discoverer uid matches the current player get the blue
                    // background.
                    if (MonoSingleton<DataManager>.instance.playerData != null
                        && MonoSingleton<DataManager>.instance.playerData.uid == _data.d_uid)
                    {
                        bgSprite.spriteName = "black_window_02_blue";
                    }
                    else
                    {
                        bgSprite.spriteName = "black_window";
                    }
                    icon.Init(asset, _data.eid, _data.attr, false);
                    rare.spriteName = "other_rarity_" + _data.rare;
                    enemyName.text = _data.name;
                    finderName.text = _data.discover;
                    remainTime = _data.remain;
                    startTime = _data.startTime;
                    // Zero lets the next Update redraw, unless the clock still truncates to 0.
                    lastUpdate = 0;
                    // Re-enabled because an earlier entry may have expired and disabled it.
                    battleButton.isEnabled = true;
                }
            }
        }
        private long lastUpdate;
        /// <summary>
        /// Update subtracts this from realtimeSinceStartup, so it must be a reading of that same
        /// clock.
        /// </summary>
        private long startTime;
        private long remainTime;

        void Update()
        {
            if (_data == null) { return; }
            TimeSpan ts;
            long now = (long)Time.realtimeSinceStartup;
            if (lastUpdate == now) { return; }
            lastUpdate = now;
            now -= startTime;
            // Example: remainTime 3700, startTime 100 and clock 160 give 60 s elapsed and 3640
            // left, which is 1 h 0 m 40 s and displays 1 hour.
            if (now < remainTime)
            {
                ts = TimeSpan.FromSeconds(remainTime - now);
                if (ts.Days > 0)
                {
                    remain.text = Localization.Format("CMN_REMAIN_DAYS_FORMAT", ts.Days);
                }
                else if (ts.Hours > 0)
                {
                    remain.text = Localization.Format("CMN_REMAIN_HOURS_FORMAT", ts.Hours);
                }
                else if (ts.Minutes > 0)
                {
                    remain.text = Localization.Format("CMN_REMAIN_MINUTES_FORMAT", ts.Minutes);
                }
                else
                {
                    remain.text = Localization.Format("CMN_REMAIN_SECONDS_FORMAT", ts.Seconds);
                }
            }
            else
            {
                // Checking isEnabled makes the end text get written only once.
                if (battleButton.isEnabled)
                {
                    remain.text = Localization.Get("CMN_REMAIN_END");
                    battleButton.isEnabled = false;
                }
            }
        }

        public void OnPressButton()
        {
            if (_data == null) { return; }
            if (onItemTap != null)
            {
                onItemTap(this);
            }
        }
    }
}
