/*
 * Shows a detail panel for one share-event enemy, fetched from the server by id. Show sends the
 * request and puts up the connecting overlay. The response handler builds the enemy data and
 * queues the enemy's cut-in image for loading. A one-shot load callback then hides the overlay and
 * fills the picture, labels, condition and quest lists and reward grid. The list callbacks and the
 * reward items all read the enemyData field set by that response.
 */
using UnityEngine;

namespace ShareEvent
{
    public class ShareEventEnemyDetail : MonoBehaviour
    {
        [SerializeField] AssetBundleLoader loader;
        [SerializeField] UITexture texture;
        [SerializeField] UILabel titleLabel;
        [SerializeField] UILabel battleCount;
        [SerializeField] UILabel winCount;
        [SerializeField] UILabel shareCount;
        [SerializeField] UIScrollView scrollView;
        [SerializeField] UIGrid grid;
        [SerializeField] GameObject itemPrefab;
        [SerializeField] UIScrollView conditionScrollView;
        [SerializeField] GameObject conditionItemPrefab;
        [SerializeField] UIScrollView questScrollView;
        [SerializeField] GameObject questItemPrefab;
        private EnemyDetailInfo enemyData;
        /// <summary>
        /// Created on the first Show and reused by later calls, both for parsing responses and for
        /// each reward item.
        /// </summary>
        BonusData.Loaders loaders;

        internal void Show(int id)
        {
            if(loaders == null)
            {
                loaders = new BonusData.Loaders(loader);
            }
            var service = new ProtocolService.DefaultService();
            service.url = "share/detail/";
            service.onRecieveResponse += OnReceiveProtocol;
            service.request.param.Add("seid", id.ToString());
            // The overlay is shown by hand here and only hidden inside the asset-load callback, so
            // it stays up through both the request and the image load.
            service.isLoading = false;
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
            ProtocolManager.Request(service);
        }

        private void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
        {
            // Clears the loader before queueing this enemy's cut-in.
            loader.Clear();

            var data = new ShareDetailData(service.responseObject.param, loaders);
            enemyData = data.detail;

            loader.Add("cutin_char/" + enemyData.eid.ToString());

            loader.onLoad.Add(new EventDelegate(() =>
            {
                // The handler removes itself first, so a later Show does not run it twice
                // alongside its own new handler.
                loader.onLoad.Clear();
                MonoSingleton<SceneManager>.instance.HideLoading(0, false);
                texture.mainTexture = loader.LoadObject("cutin_char/" + enemyData.eid.ToString(), "char.png") as Texture2D;
                if (texture.mainTexture != null)
                {
                    texture.MakePixelPerfect();
                    // After sizing to the image's native pixels, it is drawn at half that size.
                    texture.transform.localScale = new Vector3(0.5f, 0.5f, 1);
                }
                titleLabel.text = enemyData.byword;
                // Sums shared and regular results; for example, s_win 3, s_lose 2, win 10 and lose
                // 5 show as "20", and "#,0" groups thousands, as in 1234 becoming "1,234".
                battleCount.text = (enemyData.s_win + enemyData.s_lose + enemyData.win + enemyData.lose).ToString("#,0");
                winCount.text = (enemyData.s_win + enemyData.win).ToString("#,0");
                shareCount.text = (enemyData.s_count).ToString("#,0");

                this.gameObject.SetActive(true);

                Commons.ScrollViewUtility.SetScrollView(conditionScrollView, conditionItemPrefab, enemyData.cond, OnInitializeEnemyConditionItem, 6);
                Commons.ScrollViewUtility.SetScrollView(questScrollView, questItemPrefab, enemyData.quest, OnInitializeShareEventQuestItem,8);
             
                // Old reward entries are removed so reopening the panel does not duplicate them.
                NGUITools.DestroyChildren(grid.transform);

                foreach (var rewardInfo in enemyData.rewards)
                {
                    var obj = NGUITools.AddChild(grid.gameObject, itemPrefab);
                    var item = obj.GetComponent<ShareEventEnemyDetailDropItem>();
                    item.Init(loaders, rewardInfo);
                }

                grid.Reposition();
                scrollView.ResetPosition();
            }));
            loader.Load(true);
        }

        void OnInitializeShareEventQuestItem(GameObject obj, int wrapIdx, int realIdx)
        {
            // realIdx is the item's position in the full quest list, not in the recycled row
            // objects.
            obj.GetComponent<ShareEventEnemyDetailQuestItem>().Init(enemyData.quest[realIdx].name);           
        }

        void OnInitializeEnemyConditionItem(GameObject obj, int wrapIdx, int realIdx)
        {
            obj.GetComponent<ShareEventEnemyDetailConditionItem>().Init(enemyData.cond[realIdx]);
        }

        public void OnClickClose()
        {
            // Only hides the panel; the loaders and last data are kept for the next Show.
            this.gameObject.SetActive(false);
        }
    }
}
