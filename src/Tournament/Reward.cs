/*
 * Shows the reward list for the player's current area. Show requests rewards using the area id
 * from tdata. OnReceiveProtocol wraps the loader in BonusData.Loaders, builds rewardInfo through
 * it and starts loading. OnLoadAsset then flattens every reward's bonuses into scroll rows.
 * loaders is kept because each row's Init receives it again, and OnLoadAsset needs rewardInfo from
 * OnReceiveProtocol.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tournament
{
    public class Reward : TournamentPopup
    {
        [SerializeField] private AssetBundleLoader loader = null;
        [SerializeField] private UILabel titleLabel = null;
        [SerializeField] private UIScrollView scrollView = null;
        [SerializeField] private GameObject itemPrefab = null;
        [SerializeField] private UISlider slider = null;

        private UIPopup.Callback callback = null;
        private ItemIconAsset itemAsset = null;
        private RewardInfoData rewardInfo = null;
        private BonusData.Loaders loaders = null;
        private List<RewardItem.ItemInfo> contents = new List<RewardItem.ItemInfo>();

        public override void Show(TournamentData data, UIPopup.Callback callback)
        {
            tdata = data;
            this.callback = callback;

            var service = new ProtocolService.DefaultService();
            service.url = "tournament/reward/";
            service.onRecieveResponse += this.OnReceiveProtocol;

            // The area id comes from tdata.my_status.area, so the passed data must carry the
            // player's status area.
            service.request.param.Add("aid", tdata.my_status.area.aid.ToString());
            service.request.param.Add("tid", Tournament.tournamentID);
            service.isLoading = false;

            ProtocolManager.Request(service);
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        }

        public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
        {
            loaders = new BonusData.Loaders(loader);
            rewardInfo = new RewardInfoData(loaders, service.responseObject.param);
            loader.Load(true);
        }

        public void OnLoadAsset()
        {
            MonoSingleton<SceneManager>.instance.HideLoading();
            gameObject.SetActive(true);

            titleLabel.text = tdata.my_status.area.GetTitle();

            contents.Clear();
            for (var index = 0; index < rewardInfo.reward_list.Count; ++index)
            {
                var reward = rewardInfo.reward_list[index];
                for (var i = 0; i < reward.bonus_list.Count; ++i)
                {
                    // The first bonus of a reward carries the reward name and later ones an empty
                    // name. The last is flagged as the end of its group. A reward with three
                    // bonuses gives (name, not last), ("", not last), ("", last).
                    contents.Add(new RewardItem.ItemInfo(i == 0 ? reward.name : string.Empty, reward.bonus_list[i], i == reward.bonus_list.Count - 1, reward.fontsize));
                }
            }

            var content = scrollView.GetComponent<UIScrollContent>();
            content.ResetAll();

            scrollView.restrictWithinPanel = true;

            content.onInitializeItem = OnInitializeItem;
            content.minIndex = 0;
            content.maxIndex = contents.Count - 1;

            // At most 16 row objects are created; the rest are bound by index as the list scrolls.
            var loadNum = System.Math.Min(contents.Count, 16);
            for (var i = 0; i < loadNum; i++)
            {
                var item = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
                var script = item.GetComponent<RewardItem>();
                OnInitializeItem(item, 0, i);
            }

            content.SortBasedOnScrollMovement();
            scrollView.ResetPosition();
            slider.value = 0.0f;

            base.Show(tdata, callback);
        }

        public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
        {
            obj.GetComponent<RewardItem>().Init(loaders, contents[realIdx]);
        }
    }
}
