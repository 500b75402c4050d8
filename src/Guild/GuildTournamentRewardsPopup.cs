/*
 * Shows the guild tournament result list as a scrolling popup and lets the player claim rewards.
 * Init must run first: it parses the server array into ranker Data sorted by sort, and Show does
 * nothing until then. Show builds at most six row objects and hands the scroll content
 * OnInitializeItem, so rows are refilled by real index while scrolling. The receive button posts a
 * request and reports the server message in a nested sub-popup.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Guild
{
    public class GuildTournamentRewardsPopup : MonoBehaviour
    {
        [SerializeField] private UIScrollView view;
        [SerializeField] private UIScrollContent viewContent;
        [SerializeField] private UIScrollBar scrollBar;
        [SerializeField] private GameObject rewardPrefab;
        [SerializeField] private GameObject rewardButton;
        [SerializeField] private GameObject closeButton;

        /// <summary>
        /// Serializable so its fields can be set in the inspector as part of this popup.
        /// </summary>
        [Serializable]
        private class ReceievedPopup
        {
            [SerializeField] private GameObject popupBase;
            [SerializeField] private UILabel resultLabel;

            public void Show(string message)
            {
                popupBase.SetActive(true);
                resultLabel.text = message;
            }

            public void Hide()
            {
                popupBase.SetActive(false);
            }
        }

        [SerializeField] private ReceievedPopup recievedPopup;

        private BonusData.Loaders loaders;
        private bool initialized = false;
        public bool isInitialized
        {
            get
            {
                return initialized;
            }
        }

        /// <summary>
        /// Ranker rows in ascending sort order; the real index from the scroll content indexes this
        /// list directly.
        /// </summary>
        private List<GuildTournamentRankerPrefab.Data> rewards = new List<GuildTournamentRankerPrefab.Data>();

        public void Init(BonusData.Loaders loaders, object data)
        {
            this.loaders = loaders;

            rewards = (data as object[]).Select(d => new GuildTournamentRankerPrefab.Data(loaders, d as IDictionary<string, object>)).ToList();
            // OrderBy is stable, so rankers with equal sort keep the server order.
            rewards = rewards.OrderBy(r => r.sort).ToList();

            view.restrictWithinPanel = true;
            view.disableDragIfFits = true;
            initialized = true;
        }

        public void Show(bool history = false)
        {
            if (!initialized) { return; }
            recievedPopup.Hide();
            gameObject.SetActive(true);
            // History mode shows only the close button; otherwise only the receive button is
            // shown.
            rewardButton.gameObject.SetActive(!history);
            closeButton.gameObject.SetActive(history);
            viewContent.ResetAll();
            viewContent.onInitializeItem = OnInitializeItem;
            viewContent.minIndex = 0;
            // With 10 rewards the scroll range is 0 to 9 while only six rows exist; with none,
            // maxIndex is -1 and no row is built.
            viewContent.maxIndex = rewards.Count - 1;
            int showCount = Math.Min(rewards.Count, 6);
            for (int i = 0; i < showCount; ++i)
            {
                // The wrap index passed here is always 0; OnInitializeItem ignores it and uses
                // only the real index.
                GameObject prefab = NGUITools.AddChild(view.gameObject, rewardPrefab);
                OnInitializeItem(prefab, 0, i);
            }
            viewContent.SortBasedOnScrollMovement();
            view.ResetPosition();
        }

        public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
        {
            GuildTournamentRankerPrefab prefab = obj.GetComponent<GuildTournamentRankerPrefab>();
            prefab.Init(loaders, rewards[realIdx]);
        }

        public void OnClickReceiveButton()
        {
            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "guild/tournamentreward/";
            // The "messages" value is shown as is; without it the sub-popup opens with an empty
            // label.
            service.onRecieveResponse += delegate(ProtocolService.ProtocolServiceBase response)
            {
                string message = string.Empty;
                var param = service.responseObject.param;
                if (param.TryGetValue("messages", out object obj))
                {
                    message = obj.ToString();
                }
                recievedPopup.Show(message);
            };
            service.isLoading = false;
            ProtocolManager.Request(service);
        }

        public void OnClose()
        {
            recievedPopup.Hide();
            gameObject.SetActive(false);
        }
    }
}
