/*
 * Popup listing users so the player can pick one as an opponent. It follows the same flow as the
 * guild member list, without sorting. Show requests the user list and shows a loading indicator.
 * The response turns the "users" array into UserData entries and queues their favorite icons.
 * OnLoadAsset hides the indicator and builds up to 16 BattleUser rows in the order received. A tap
 * on a row closes the popup with that user's uid, and a tap outside closes it with null.
 */
using System;
using System.Collections.Generic;
using Commons;
using ProtocolService;
using UnityEngine;

namespace FreeBattle
{
    /// <summary>
    /// フレンドバトルの対戦相手を決定する時に、ユーザ一覧を表示するクラス
    /// </summary>
    public class SelectList : UIPopup
    {
        [SerializeField]
        private AssetBundleLoader loader;

        [SerializeField]
        private UIScrollView scrollView;

        [SerializeField]
        private GameObject itemPrefab;

        [SerializeField]
        private UISlider slider;

        private Callback callback;

        private CharacterIconAsset iconAsset;

        /// <summary>
        /// Cleared at each response, so a repeated Show does not add users on top of the previous
        /// list.
        /// </summary>
        private List<UserData> contents = new List<UserData>();

        /// <summary>
        /// Marked obsolete with the error flag, so callers must use the two-argument overload.
        /// </summary>
        [System.Obsolete("cannot use this function.", true)]
        public override void Show(Callback callback)
        {
        }

        /// <summary>
        /// ユーザ一覧を表示させるメソッド
        /// </summary>
        /// <param name="gname">未使用</param>
        /// <param name="callback">終了後に呼ばれるコールバック</param>
        public virtual void Show(string gname, Callback callback)
        {
            this.callback = callback;

            var service = new DefaultService();
            service.url = "freebattle/userlist/";

            service.onRecieveResponse += this.OnReceiveProtocol;

            service.isLoading = false;
            ProtocolManager.Request(service);
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
        }

        /// <summary>
        /// ユーザ情報を含んだレスポンスが返ってきた時の処理
        /// </summary>
        /// <param name="service"></param>
        public void OnReceiveProtocol(ProtocolServiceBase service)
        {
            if (this.iconAsset == null)
            {
                this.iconAsset = new CharacterIconAsset(this.loader);
            }
            this.contents.Clear();
            object users;
            // ユーザ情報はあるか
            if (service.responseObject.param.TryGetValue("users", out users))
            {
                // 情報があればユーザーデータ作成
                foreach (var it in users as object[])
                {
                    // Each array element becomes one UserData. A response without "users" leaves
                    // the list empty.
                    contents.Add(new UserData(it as IDictionary<string, object>));
                }
            }
            this.loader.Clear();
            // フレンドバトルのユーザ情報には「favorite」でお気に入りの情報が加わっている
            foreach (var user in contents)
            {
                // Users with no favorite, or a favorite with master id 0, get no icon request.
                if (user.favorite != null && user.favorite.mid != 0)
                {
                    this.iconAsset.AddLoadMasterId(user.favorite.mid);
                }
            }
            this.loader.Load(true);
        }

        /// <summary>
        /// 素材を読み込んだ後に表示
        /// </summary>
        public void OnLoadAsset()
        {
            MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
            gameObject.SetActive(true);
            this.UpdateList();
        }

        /// <summary>
        /// 一覧を配置しなおす処理
        /// </summary>
        private void UpdateList()
        {
            var scrollContent = this.scrollView.GetComponent<UIScrollContent>();
            scrollContent.ResetAll();
            //　スクロールできるように
            this.scrollView.restrictWithinPanel = true;
            //　コールバックメソッド追加
            scrollContent.onInitializeItem = this.OnInitializeItem;
            // 最小値対象
            scrollContent.minIndex = 0;
            // 最大値
            scrollContent.maxIndex = contents.Count - 1;

            // At most 16 row objects are created. The rest of the range up to Count-1 is filled
            // through OnInitializeItem.
            var displayCount = Math.Min(contents.Count, 16);
            for (var i = 0; i < displayCount; ++i)
            {
                var item = NGUITools.AddChild(this.scrollView.gameObject, this.itemPrefab);
                var unit = item.GetComponent<BattleUser>();
                unit.asset = this.iconAsset;
                // asset is assigned before the first OnInitializeItem call, which sets the row's
                // data.
                unit.onClick = this.OnPressItem;

                this.OnInitializeItem(item, 0, i);
            }

            scrollContent.SortBasedOnScrollMovement();

            this.scrollView.ResetPosition();
            this.slider.value = 0.0f;

            // The popup opens only now, after the rows exist, using the callback stored by Show.
            base.Show(this.callback);
        }

        /// <summary>
        /// ユーザの表示を行うコールバック
        /// </summary>
        /// <param name="obj">初期化する<see cref="BattleUser"/></param>
        /// <param name="wrapIdx">表示するインデックス</param>
        /// <param name="realIdx">表示するデータのインデックス</param>
        public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
        {
            var item = obj.GetComponent<BattleUser>();
            // realIdx indexes contents, which stays in the order the server sent.
            item.data = this.contents[realIdx];
        }

        /// <summary>
        /// ユーザを押した時の処理
        /// </summary>
        /// <param name="item">押されたユーザ</param>
        private void OnPressItem(BattleUser item)
        {
            this.Close(item.data.uid.ToString());
        }

        /// <summary>
        /// ウインドウ外をタップした時の処理
        /// </summary>
        public void OnPressClose()
        {
            this.Close(null);
        }
    }
}
