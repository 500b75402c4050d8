/*
 * Popup listing guild members so the player can pick one as an opponent. Show records the
 * callback, restores the saved sort and requests the member list while a loading indicator is
 * shown. The response is turned into GuildBattleData, and the members' favorite-card icons are
 * queued on the loader. OnLoadAsset hides the indicator and calls UpdateList, which sorts the
 * members, builds up to 16 rows in the scroll content and opens the popup. A tap on a row closes
 * the popup with the member's uid, and a tap outside closes it with null.
 */
using System;
using System.Collections.Generic;
using Commons;
using ProtocolService;
using UnityEngine;

namespace FreeBattle
{
    /// <summary>
    /// フレンドバトルの対戦相手となるギルドメンバーを選択するためのクラス
    /// </summary>
    public class SelectGuildMember : UIPopup
    {
        [SerializeField]
        private AssetBundleLoader loader;

        [SerializeField]
        private UIScrollView scrollView;

        [SerializeField]
        private GameObject itemPrefab;

        [SerializeField]
        private UISlider slider;

        /// <summary>
        /// ギルドメンバーのリストの上に表示する、ギルド名
        /// </summary>
        [SerializeField]
        private UILabel guildNameLabel;

        /// <summary>
        /// 現在のソート名を表示させるラベル
        /// </summary>
        [SerializeField]
        private UILabel sortLabel;

        /// <summary>
        /// Held until UpdateList actually opens the popup.
        /// </summary>
        private Callback callback;

        private CharacterIconAsset iconAsset;

        /// <summary>
        /// Null until the server response arrives. UpdateList and OnInitializeItem both index into
        /// it.
        /// </summary>
        private List<GuildMemberData> contents;

        /// <summary>
        /// SortMenuから帰ってきたソート情報を入れておく変数
        /// </summary>
        private SortMenu.Result sortStatus;

        /// <summary>
        /// ソートするために使うキー情報
        /// </summary>
        private string sortKey
        {
            get
            {
                // The key is prefixed with the scene id, so each scene keeps its own saved sort
                // type.
                return GetComponentInParent<SceneRoot>().sceneId.ToString() + ":MemberSort";
            }
        }

        /// <summary>
        /// ソートの降順・昇順を判別するのに使用するキー
        /// </summary>
        private string orderKey
        {
            get
            {
                return GetComponentInParent<SceneRoot>().sceneId.ToString() + ":MemberOrder";
            }
        }

        /// <summary>
        /// Marked obsolete with the error flag, so callers must use the overload that takes the
        /// guild name.
        /// </summary>
        [System.Obsolete("cannot use this function.", true)]
        public override void Show(Callback callback)
        {
        }

        /// <summary>
        /// ギルドメンバーを表示させる処理
        /// </summary>
        /// <param name="gname">上部に表示させるギルド名</param>
        /// <param name="callback">終了後に呼ばれるコールバック</param>
        public virtual void Show(string gname, Callback callback)
        {
            this.callback = callback;
            this.guildNameLabel.text = gname;
            // The saved sort is read again on every Show, so changes saved from another instance
            // in the same scene are picked up.
            this.InitSortParam();

            var service = new DefaultService();
            service.url = "freebattle/guild/member/";

            service.onRecieveResponse += this.OnReceiveProtocol;

            service.isLoading = false;
            ProtocolManager.Request(service);
            // The indicator stays up through loading and is hidden in OnLoadAsset.
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
        }

        /// <summary>
        /// サーバーからのレスポンスが返ってきた時の処理
        /// </summary>
        /// <param name="service"></param>
        public void OnReceiveProtocol(ProtocolServiceBase service)
        {
            var data = new GuildBattleData(service.responseObject.param);

            this.contents = data.members;

            if (this.iconAsset == null)
            {
                this.iconAsset = new CharacterIconAsset(this.loader);
            }
            this.loader.Clear();
            foreach (var item in contents)
            {
                // Members whose favorite card has master id 0 get no icon request.
                if (item.favcard.mid != 0)
                {
                    this.iconAsset.AddLoadMasterId(item.favcard.mid);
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
            // ソート
            switch (this.sortStatus.guildType)
            {
                // Each comparer returns the sign of the key difference and breaks ties by
                // ascending uid in both directions. For example, in descending join order, a
                // joindt of 100 against a b joindt of 200 gives sign(200-100)=1, so a comes after
                // b. Sort types without a case here leave the list in server order.
                case SortMenu.GUILD_TYPE.JOIN_DATE:
                    if (this.sortStatus.orderType == SortMenu.ORDER_TYPE.DESC)
                    {
                        this.contents.Sort((a, b) =>
                        {
                            int result = Math.Sign(b.joindt - a.joindt);
                            return result != 0 ? result : Math.Sign(a.uid - b.uid);
                        });
                    }
                    else
                    {
                        this.contents.Sort((a, b) => 
                        {
                            int result = Math.Sign(a.joindt - b.joindt);
                            return result != 0 ? result : Math.Sign(a.uid - b.uid);
                        });
                    }
                    break;
                // Same scheme, keyed on the last login time.
                case SortMenu.GUILD_TYPE.LAST_LOGIN:
                    if (this.sortStatus.orderType == SortMenu.ORDER_TYPE.DESC)
                    {
                        this.contents.Sort((a, b) =>
                        {
                            var result = Math.Sign(b.lastlogin - a.lastlogin);
                            return  result != 0 ? result : Math.Sign(a.uid - b.uid);
                        });
                    }
                    else
                    {
                        this.contents.Sort((a, b) =>
                        {
                            var result = Math.Sign(a.lastlogin - b.lastlogin);
                            return result != 0 ? result : Math.Sign(a.uid - b.uid);
                        });
                    }
                    break;
                // Same scheme, keyed on player level.
                case SortMenu.GUILD_TYPE.USER_RANK:
                    if (this.sortStatus.orderType == SortMenu.ORDER_TYPE.DESC)
                    {
                        this.contents.Sort((a, b) =>
                        {
                            var result = Math.Sign(b.level - a.level);
                            return result != 0 ? result : Math.Sign(a.uid - b.uid);
                        });
                    }
                    else
                    {
                        this.contents.Sort((a, b) =>
                        {
                            var result = Math.Sign(a.level - b.level);
                            return result != 0 ? result : Math.Sign(a.uid - b.uid);
                        });
                    }
                    break;
                // Same scheme, keyed on bpt.
                case SortMenu.GUILD_TYPE.USER_POWER:
                    if (this.sortStatus.orderType == SortMenu.ORDER_TYPE.DESC)
                    {
                        this.contents.Sort((a, b) =>
                        {
                            var result = Math.Sign(b.bpt - a.bpt);
                            return result != 0 ? result : Math.Sign(a.uid - b.uid);
                        });
                    }
                    else
                    {
                        this.contents.Sort((a, b) =>
                        {
                            var result = Math.Sign(a.bpt - b.bpt);
                            return result != 0 ? result : Math.Sign(a.uid - b.uid);
                        });
                    }
                    break;
            }

            // 現在のソートカテゴリに変える
            this.sortLabel.text = string.Format("{0}/{1}", this.sortStatus.guildType.ToText(0), this.sortStatus.orderType.ToText(0));

            // The scroll content is reset and given the full index range before rows are added.
            // For an empty list the range becomes 0 to -1 and no rows are built.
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

            // 表示用のアイテムは最大16個まで作成する
            var displayCount = Math.Min(contents.Count, 16);
            // At most 16 row objects are made. For example, with 40 members, rows are first filled
            // with indices 0 to 15, and later indices up to 39 are filled through
            // OnInitializeItem, which the scroll content holds.
            for (var i = 0; i < displayCount; ++i)
            {
                var item = NGUITools.AddChild(this.scrollView.gameObject, this.itemPrefab);
                var unit = item.GetComponent<GuildMember>();
                // asset and onClick are set before the row is filled, because the GuildMember data
                // setter builds its icon from asset.
                unit.asset = this.iconAsset;
                unit.onClick = this.OnPressItem;

                this.OnInitializeItem(item, 0, i);
            }

            scrollContent.SortBasedOnScrollMovement();

            this.scrollView.ResetPosition();
            this.slider.value = 0.0f;

            // The popup is opened on every rebuild, including the one after a sort change, with
            // the callback stored by Show.
            base.Show(this.callback);
        }

        /// <summary>
        /// ギルドフレンドの表示を行うコールバック
        /// </summary>
        /// <param name="obj">初期化する<see cref="GuildMember"/></param>
        /// <param name="wrapIdx">表示するインデックス</param>
        /// <param name="realIdx">表示するデータのインデックス</param>
        public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
        {
            var data = this.contents[realIdx];
            var item = obj.GetComponent<GuildMember>();

            // sortType must be assigned before data, because the data setter picks the description
            // line from it.
            item.sortType = this.sortStatus.guildType;
            item.data = data;
        }

        /// <summary>
        /// ギルドフレンドを押した時の処理
        /// </summary>
        /// <param name="item">押されたギルドフレンド</param>
        private void OnPressItem(GuildMember item)
        {
            // The result passed to the callback is the member's uid as a string. A tap outside the
            // window gives null.
            this.Close(item.data.uid.ToString());
        }

        /// <summary>
        /// ウインドウ外をタップした時の処理
        /// </summary>
        public void OnPressClose()
        {
            this.Close(null);
        }

        /// <summary>
        /// ソートに使用するパラメーターを初期化する
        /// </summary>
        private void InitSortParam()
        {
            if (this.sortStatus == null)
            {
                this.sortStatus = new SortMenu.Result(SortMenu.MODE.GUILD);
            }
            // Without a saved value both settings default to 1, cast straight to the enums.
            this.sortStatus.guildType = (SortMenu.GUILD_TYPE)PlayerPrefs.GetInt(this.sortKey, 1);
            this.sortStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(this.orderKey, 1);
        }

        /// <summary>
        /// ソートに使用したパラメーターを保存し、最後に使用されたパラメーターの状態にする
        /// </summary>
        public void SaveSortParam()
        {
            // Nothing is saved while no sort has been set up.
            if (this.sortStatus != null)
            {
                PlayerPrefs.SetInt(this.sortKey, (int)this.sortStatus.guildType);
                PlayerPrefs.SetInt(this.orderKey, (int)this.sortStatus.orderType);
            }
        }

        /// <summary>
        /// ソートボタンを押した時の処理
        /// </summary>
        public void OnPressSort()
        {
            var param = new SortMenu.BootParam();
            param.onSelected = this.OnSelectedSort;
            param.initStatus = this.sortStatus;
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.SortMenu, param);
        }

        /// <summary>
        /// ソートメニューを閉じた後に呼ばれるコールバック
        /// </summary>
        /// <param name="result">ソートのパラメーターを入れているもの</param>
        public void OnSelectedSort(SortMenu.Result result)
        {
            // A null result leaves the current sort as it is. The sort menu scene is removed in
            // either case.
            if (result != null)
            {
                this.sortStatus = result;
                this.SaveSortParam();

                // ソートを行う
                this.UpdateList();
            }
            MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SortMenu);
        }
    }
}
