/*
 * Shows a past-ranking popup for one area. Show sends a ranking request with the area id, the two
 * counts and the tournament id. OnReceiveProtocol parses the reply into rankingData and queues a
 * character icon for each listed user and for the player. OnLoadAsset then fills the view from
 * that data: ranks 1 to 3 go into the podium panels, rank 0 is dropped, and every other rank
 * becomes a row in a recycled scroll list. rankingData, iconAsset and contents are shared between
 * these methods, so OnReceiveProtocol has to run before OnLoadAsset.
 */
using UnityEngine;
using System.Collections.Generic;
using Commons;

namespace Tournament
{
    public class PastRanking : TournamentPopup
    {
        /// <summary>
        /// Widgets for one podium slot. OnLoadAsset indexes winners 0, 1 and 2 for ranks 1, 2 and
        /// 3, so the list needs at least three entries.
        /// </summary>
        [System.Serializable]
        public class WinnerInfo
        {
            public GameObject panel = null;
            public CharacterIconBase icon = null;
            [SerializeField] internal UserTitlePrefab titlePrefab = null;
            public UILabel name = null;
            public UILabel point = null;
        }

        [SerializeField] private AssetBundleLoader loader = null;
        [SerializeField] private UIScrollView scrollView = null;
        [SerializeField] private UISlider slider = null;
        [SerializeField] private GameObject itemPrefab = null;
        [SerializeField] private CharacterIconBase charIcon = null;
        [SerializeField] private UILabel rankLabel = null;
        [SerializeField] private UILabel titleLabel = null;
        [SerializeField] private List<WinnerInfo> winners = new List<WinnerInfo>();

        private UIPopup.Callback callback = null;
        private PastRankingData rankingData = null;
        private CharacterIconAsset iconAsset = null;
        private List<RankingUserData> contents = new List<RankingUserData>();

        /// <summary>
        /// The error flag makes any call to this overload a compile error, so callers must use the
        /// six-argument Show that carries the area and counts.
        /// </summary>
        [System.Obsolete("cannot use this function.", true)]
        public override void Show(TournamentData data, UIPopup.Callback callback) { }

        /// <summary>
        /// Only stores the data and callback, sends the request and shows the connect overlay. The
        /// popup stays hidden until OnLoadAsset, which hides the overlay and calls base.Show with
        /// what was stored here.
        /// </summary>
        public virtual void Show(string title, int aid, int total, int local, TournamentData data, UIPopup.Callback callback)
        {
            tdata = data;
            this.callback = callback;
            titleLabel.text = title;

            var service = new ProtocolService.DefaultService();
            service.url = "tournament/legend/ranking/";
            service.onRecieveResponse += this.OnReceiveProtocol;

            // The three ints are sent as decimal strings.
            service.request.param.Add("aid", aid.ToString());
            service.request.param.Add("total_count", total.ToString());
            service.request.param.Add("local_count", local.ToString());
            service.request.param.Add("tid", Tournament.tournamentID);
            service.isLoading = false;

            ProtocolManager.Request(service);
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        }

        public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
        {
            rankingData = new PastRankingData(service.responseObject.param);

            // The icon asset is built once and reused on later requests. loader.Clear drops
            // whatever an earlier reply queued, so each load covers only the current list.
            if (iconAsset == null) iconAsset = new CharacterIconAsset(loader);
            loader.Clear();

            // The player's favorite can be null, so it is queued only when present.
            if (rankingData.my_data.favorite != null)
            {
                iconAsset.AddLoadMasterId(rankingData.my_data.favorite.mid);
            }

            foreach (RankingUserData user in rankingData.user_list)
            {
                iconAsset.AddLoadMasterId(user.favorite.mid);
            }

            loader.Load(true);
        }

        /// <summary>
        /// Fills one podium slot. With a lasttype of "A" and a score of 120, the point text is "A
        /// 120BP"; with an empty lasttype it is "120BP". Unlike list rows, no enableLastType flag
        /// is checked here.
        /// </summary>
        private void SetWinner(WinnerInfo info, RankingUserData data)
        {
            info.panel.SetActive(true);

            info.icon.Init(data.favorite, iconAsset, null);
            info.icon.profile = CharacterIconBase.PROFILE.TAP;
            info.icon.userID = data.favorite.uid;

            info.titlePrefab.Init(data.title1, data.title2);
            info.name.text = data.uname;
            if (!string.IsNullOrEmpty(data.lasttype))
            {
                info.point.text = string.Format("{0} {1}BP", data.lasttype, data.score);
            }
            else
            {
                info.point.text = string.Format("{0}BP", data.score);
            }
        }

        public void OnLoadAsset()
        {
            MonoSingleton<SceneManager>.instance.HideLoading();
            gameObject.SetActive(true);

            // Clearing the rows and hiding all podium panels first keeps a repeated show from
            // carrying over entries from the previous area.
            contents.Clear();

            foreach (WinnerInfo info in winners)
            {
                info.panel.SetActive(false);
            }

            foreach (RankingUserData data in rankingData.user_list)
            {
                // Negative ranks and ranks of 4 and up fall to default and become list rows.
                // Setting enableLastType lets RankCharaIcon prefix the score with lasttype for
                // those rows.
                switch (data.rank)
                {
                    case 0:
                        //NOP
                        break;

                    case 1:
                        SetWinner(winners[0], data);
                        break;

                    case 2:
                        SetWinner(winners[1], data);
                        break;

                    case 3:
                        SetWinner(winners[2], data);
                        break;

                    default:
                        data.enableLastType = true;
                        contents.Add(data);
                        break;
                }
            }

            if (rankingData.my_data.favorite != null)
            {
                charIcon.gameObject.SetActive(true);
                charIcon.Init(rankingData.my_data.favorite, iconAsset, null);
            }
            else
            {
                charIcon.gameObject.SetActive(false);
            }

            // A rank of 0 or below shows "-". Any higher rank is formatted with the rank-unit
            // string.
            rankLabel.text = rankingData.my_data.rank <= 0 ? "-" : Localization.Format("CMN_RANK_UNIT_FORMAT", rankingData.my_data.rank);

            var content = scrollView.GetComponent<UIScrollContent>();
            content.ResetAll();

            scrollView.restrictWithinPanel = true;

            content.onInitializeItem = OnInitializeItem;
            content.minIndex = 0;
            // With no rows, maxIndex becomes -1.
            content.maxIndex = contents.Count - 1;

            // At most 16 row objects are created. With 40 rows, 16 objects are made, and
            // OnInitializeItem later rebinds them by realIdx. The asset is assigned before the
            // data because the RankCharaIcon data setter passes it to the icon.
            var loadNum = System.Math.Min(contents.Count, 16);
            for (var i = 0; i < loadNum; i++)
            {
                var item = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
                var script = item.GetComponent<RankCharaIcon>();
                script.asset = iconAsset;
                OnInitializeItem(item, 0, i);
            }

            content.SortBasedOnScrollMovement();
            scrollView.ResetPosition();
            slider.value = 0.0f;

            base.Show(tdata, callback);
        }

        /// <summary>
        /// realIdx indexes contents directly. wrapIdx is not used.
        /// </summary>
        public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
        {
            obj.GetComponent<RankCharaIcon>().data = contents[realIdx];
        }
    }
}
