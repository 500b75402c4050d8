/*
 * Fetches the guild battle member list from the server, preloads character icons for the members'
 * characters, then fills a recycled scroll list with one entry per member. Show sends the request
 * and opens the loading indicator. OnReceiveMember stores the response in battleMember and
 * registers the icon loads. OnLoadAsset hides the indicator and builds the list. The list
 * callbacks all read battleMember, so OnLoadAsset and OnInitializeItem must not run before a
 * response has arrived; tapping an entry opens that member's profile, and OnClose hides the panel
 * and reports through onFinished.
 */
using System;
using UnityEngine;

namespace GuildBattle
{
    public class GuildBattleMember : MonoBehaviour
    {
        /// <summary>終了時のdelegate</summary>
        public delegate void OnFinished();

        /// <summary>終了コールバック</summary>
        public OnFinished onFinished;

        /// <summary>アセットローダー</summary>
        [SerializeField] AssetBundleLoader loader = null;

        /// <summary>スクロールビュー</summary>
        [SerializeField] UIScrollView scrollView;

        /// <summary>スクロールバー</summary>
        [SerializeField] UIScrollBar slider;

        /// <summary>メンバーリストのプレハブ</summary>
        [SerializeField] GameObject itemPrefab;

        /// <summary>ギルド名テキスト</summary>
        [SerializeField] UILabel guildName;

        /// <summary>メンバー人数</summary>
        [SerializeField] UILabel menberCount;
        
        /// <summary>表示用アセット</summary>
        CharacterIconAsset iconAsset = null;

        /// <summary>メンバーデータ</summary>
        BattleMember battleMember = null;
        
        /// <summary>
        /// 表示
        /// </summary>
        /// <param name="callback"></param>
        public void Show(OnFinished callback)
        {
            // The callback is kept for OnClose; a later Show replaces it.
            this.onFinished = callback;

            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "guildbattle/member/";
            service.onRecieveResponse += this.OnReceiveMember;
            service.isLoading = false;

            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);    
            ProtocolManager.Request(service);
        }

        private void OnReceiveMember(ProtocolService.ProtocolServiceBase service)
        {
            this.battleMember = new BattleMember(service.responseObject.param);

            // The icon asset wrapper is created once per component and reused on later opens,
            // bound to the same loader.
            if (this.iconAsset == null)
            {
                this.iconAsset = new CharacterIconAsset(this.loader);
            }

            // Clearing drops registrations from a previous open, so only this response's icons are
            // loaded.
            this.loader.Clear();

            foreach (MemberInfo info in this.battleMember.member)
            {
                foreach (BattleChara c in info.chara)
                {
                    // A master id of 0 marks an empty character slot, so no icon is requested for
                    // it.
                    if (c.mid != 0)
                    {
                        this.iconAsset.AddLoadMasterId(c.mid);
                    }
                }
            }
            this.loader.Load(true);

        }

        public void OnLoadAsset()
        {
            MonoSingleton<SceneManager>.instance.HideLoading();

            this.gameObject.SetActive(true);
            this.guildName.text = this.battleMember.name;
            this.menberCount.text = Localization.Format("CMN_HEADCOUNT_UNIT_FORMAT", this.battleMember.count);

            UIScrollContent scrollContent = this.scrollView.GetComponent<UIScrollContent>();
            scrollContent.ResetAll();
            this.scrollView.restrictWithinPanel = true;
            scrollContent.onInitializeItem = OnInitializeItem;
            scrollContent.minIndex = 0;
            // With an empty member list maxIndex becomes -1, and the loop below creates no items.
            scrollContent.maxIndex = this.battleMember.member.Count - 1;

            // At most 16 row objects are created: with 40 members, 16 objects are made for rows 0
            // to 15, and the remaining rows are reached through the onInitializeItem callback.
            int initializeNum = Math.Min(this.battleMember.member.Count, 16);

            for (int i = 0; i < initializeNum; i++)
            {
                GameObject obj = NGUITools.AddChild(this.scrollView.gameObject, this.itemPrefab);
                MemberItem item = obj.GetComponent<MemberItem>();
                // Every row shares the one icon asset, so the icons loaded above are reused.
                item.asset = this.iconAsset;
                item.onPress = OnPressButton;

                OnInitializeItem(obj, 0, i);
            }

            scrollContent.SortBasedOnScrollMovement();
            this.scrollView.ResetPosition();
            this.slider.value = 0;

        }

        /// <summary>
        /// Fills a row object with the member at realIdx; it is used both for the initial rows and
        /// as the scroll content's onInitializeItem callback.
        /// </summary>
        public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
        {
            MemberItem item = obj.GetComponent<MemberItem>();
            item.data = this.battleMember.member[realIdx];
        }

        private void OnPressButton(MemberItem item)
        {
            // The member's uid is passed as the boot parameter of the profile scene.
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, item.data.uid);
        }

        public void OnClose()
        {
            this.gameObject.SetActive(false);

            if(this.onFinished != null)
            {
                this.onFinished();
            }
        }
    }
}
