/*
 * Lets the player view and edit which link field entries hold the boss and member positions. Show
 * fetches the current list from the server, stores whether editing is allowed, then waits for the
 * asset loader before initialising both groups and opening in view mode. Edit mode works on a copy
 * held by EditModeGroup, and the tap callbacks wired in Init keep one boss and a capped member
 * count. The decision button sends only the assigned entries, reloads the members list from the
 * response, and returns to view mode only on success.
 */
using System.Collections.Generic;
using System.Linq;
using Commons;
using ProtocolService;
using UnityEngine;

namespace LinkField
{
    public class LinkFieldMemberSettingPopup : MonoBehaviour
    {
        [SerializeField]
        private ShowModeGroup showModeGroup;
        [SerializeField]
        private EditModeGroup editModeGroup;
        /// <summary>
        /// Set once Init has run; nothing in this class resets it.
        /// </summary>
        internal bool isInited { get; private set; }

        private AssetBundleLoader loader = null;
        private CharacterIconAsset iconAsset = null;
        /// <summary>
        /// The server's list: Show and the decision response clear and refill this same instance,
        /// and ShowModeGroup.Show keeps a reference to it.
        /// </summary>
        private List<SettingMember> members = new List<SettingMember>();
        /// <summary>
        /// True only when the last member fetch returned rcode 0; if rcode is absent, the previous
        /// value stays.
        /// </summary>
        private bool isEnableToEdit = false;
        /// <summary>
        /// Written by each decision response and read later inside that response's loader callback.
        /// </summary>
        private bool isSuccess = false;

        /// <summary>
        /// Must run first, because the response lambdas use loader and iconAsset; it wires the edit
        /// rules and then calls Show, which starts the first request.
        /// </summary>
        internal void Init(AssetBundleLoader loader)
        {
            this.loader       = loader;
            this.iconAsset    = new CharacterIconAsset (loader);
            this.isInited     = true;

            // イベントをセットする
            this.editModeGroup.onTapSetBossButton = (item, editableMemberListData) =>
            {
                // Boss toggle: a NONE or MEMBER row becomes BOSS only when no row in the edit list
                // is BOSS yet, and tapping the boss again clears it to NONE; a member promoted
                // this way stops counting toward the member cap.
                switch(item.data.posType)
                {
                    case SettingMember.PositionType.NONE:
                    case SettingMember.PositionType.MEMBER:
                        // BOSSがいないことを確認
                        if (editableMemberListData.Count(m => m.posType == SettingMember.PositionType.BOSS) == 0)
                        {
                            item.SetPositionType(SettingMember.PositionType.BOSS);
                        }
                        break;
                    case SettingMember.PositionType.BOSS:
                        item.SetPositionType(SettingMember.PositionType.NONE);
                        break;
                }
            };

            this.editModeGroup.onTapSetMemberButton = (item, editableMemberListData) =>
            {
                switch (item.data.posType)
                {
                    case SettingMember.PositionType.NONE:
                    case SettingMember.PositionType.BOSS:
                        // 追加メンバーの人数を超えないように制限する
                        if(editableMemberListData.Count(m => m.posType== SettingMember.PositionType.MEMBER) < Mathf.Min(10, editableMemberListData.Count) - 1 )
                        {
                            item.SetPositionType(SettingMember.PositionType.MEMBER);
                        }
                        break;
                    case SettingMember.PositionType.MEMBER:
                        item.SetPositionType(SettingMember.PositionType.NONE);
                        break;
                }
            };

            // The popup becomes visible only after the server responds and the loader finishes.
            this.Show ();
        }

        internal void Show()
        {
            // Cleared before the request, so members stays empty until the response arrives.
            this.members.Clear ();
            ProtocolService.DefaultService request = new ProtocolService.DefaultService();
            request.url = "linkfield/member/";
            request.onRecieveResponse += (response) =>
            {
                object tempObject;
                Dictionary<string, object> param = response.responseObject.param;
                if(param.TryGetValue("rcode", out tempObject))
                {
                    // int.Parse throws if rcode is not numeric text; any non-zero code turns
                    // editing off.
                    this.isEnableToEdit = int.Parse(tempObject.ToString()) == 0;
                }
                if( param.TryGetValue("member",out tempObject))
                {
                    // Each array element is read as a dictionary and built into a SettingMember
                    // with the popup's icon asset.
                    this.members.AddRange((tempObject as object[]).Select(p => new SettingMember(p as IDictionary<string,object>, iconAsset)));
                }

                // The callback clears onLoad itself so it runs once. The groups are initialised
                // here, so editableMemberDatalist exists only after the first response, and each
                // later Show runs both Init calls again.
                this.loader.onLoad.Add(new EventDelegate(() =>
                {
                    this.loader.onLoad.Clear();
                    this.showModeGroup.Init(loader);
                    this.editModeGroup.Init(loader);

                    this.Open();
                }));
                // Starts the load that fires the callback registered above.
                this.loader.Load(true);
            };
            ProtocolManager.Request(request);
        }

        /// <summary>
        /// Opens in view mode; the member setting button shows only when isEnableToEdit is true.
        /// </summary>
        private void Open()
        {
            this.gameObject.SetActive (true);

            this.showModeGroup.Show (this.members, this.isEnableToEdit);
            this.editModeGroup.Hide ();
        }

        private void Close()
        {
            this.gameObject.SetActive (false);
        }

        /// <summary>
        /// Edit mode receives the list and works on copies, so taps leave members unchanged until a
        /// decision response refills it.
        /// </summary>
        public void OnTapMemberSettingButton()
        {
            this.showModeGroup.Hide ();
            this.editModeGroup.Show (this.members);
        }

        public void OnTapDecisionButton()
        {
            // 選択した情報をもとにリクエストを送る
            ProtocolService.DefaultService request = new ProtocolService.DefaultService ();
            request.url = "linkfield/member/setting/";
            // NONE rows are dropped; each BOSS or MEMBER row is sent as its uid plus the integer
            // value of its position type.
            request.requestObject.param.Add ("member", this.editModeGroup.editableMemberDatalist.Where (m => m.posType != SettingMember.PositionType.NONE)
                .Select(m =>
                {
                    Dictionary<string, object> details = new Dictionary<string, object> ();
                    details.Add("uid", m.uid);
                    details.Add("type", (int)m.posType);
                    return details;
                }).ToArray ());
            request.onRecieveResponse += (response) =>
            {
                object tempObject;
                Dictionary<string, object> param = response.responseObject.param;
                string desc = string.Empty;
                if(param.TryGetValue("rcode",out tempObject))
                {
                    // Reset only when rcode is present; without rcode, isSuccess keeps its old
                    // value and the alert text is left as it was.
                    this.isSuccess = false;
                    switch(int.Parse(tempObject.ToString()))
                    {
                        // Code 0 is success; 3 and 2 get their own messages, and every other code
                        // shows the generic one.
                        case 0:
                            desc = Localization.Get("LF_SUCCESSED_REGISTER");
                            this.isSuccess = true;
                            break;
                        case 3:
                            desc = Localization.Get("LF_INVALID_SETTING");
                            break;
                        case 2:
                            desc = Localization.Get("LF_CANT_SETTING_AUTH");
                            break;
                        default:
                            desc = Localization.Get("LF_CANT_SETTING");
                            break;
                    }
                    Alert.cautionDesc = desc;
                }
                if( param.TryGetValue("member",out tempObject))
                {
                    // Replaced whenever the response carries a list, even on failure; the view is
                    // refreshed only on success, so after a failure the edit list keeps the
                    // pending choices.
                    this.members.Clear ();
                    this.members.AddRange((tempObject as object[]).Select(p => new SettingMember(p as IDictionary<string,object>, this.iconAsset)));
                }

                this.loader.onLoad.Add(new EventDelegate(() =>
                {
                    this.loader.onLoad.Clear();
                    // The alert scene is added after loading whatever the outcome.
                    MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);

                    if(this.isSuccess)
                    {
                        this.showModeGroup.Show (this.members, this.isEnableToEdit);
                        this.editModeGroup.Hide ();
                    }
                }));
                this.loader.Load(true);
            };
            ProtocolManager.Request(request);
        }

        /// <summary>
        /// From edit mode, Return discards edits by calling Show, which fetches again and reopens
        /// in view mode; otherwise both groups are hidden and the popup is deactivated.
        /// </summary>
        public void OnTapReturnButton()
        {
            if (this.editModeGroup.ActiveSelf)
            {
                this.Show ();
            }
            else
            {
                this.showModeGroup.Hide ();
                this.editModeGroup.Hide ();
                this.Close ();
            }
        }

        /// <summary>
        /// Read-only view that fills a fixed set of serialized slots: one boss slot and a list of
        /// member slots.
        /// </summary>
        [System.Serializable]
        private class ShowModeGroup
        {
            [SerializeField]
            private GameObject baseObject;

            [SerializeField]
            private UIScrollView scrollView;

            [SerializeField]
            private UITable memberPrefabTable;

            [SerializeField]
            private LinkFieldMemberSettingPrefab bossPrefab;

            [SerializeField]
            private GameObject memberMark;

            [SerializeField]
            private List<LinkFieldMemberSettingPrefab> memberPrefabs;

            [SerializeField]
            private GameObject memberSettingButton;

            private List<SettingMember> members;
            private CharacterIconAsset iconAsset;

            internal bool ActiveSelf
            {
                get { return this.baseObject.activeSelf; }
            }

            internal void Init(AssetBundleLoader loader)
            {
                this.iconAsset = new CharacterIconAsset (loader);
            }

            internal void Show(List<SettingMember> members, bool isEnableToSetMember)
            {
                this.members = members;
                this.baseObject.SetActive (true);

                this.memberSettingButton.SetActive (isEnableToSetMember);

                // Only the first BOSS is shown; when there is none, bossPrefab is neither hidden
                // nor cleared.
                var boss = members.FirstOrDefault(m => m.posType == SettingMember.PositionType.BOSS);
                if(boss != null)
                {
                    this.bossPrefab.Init (boss, this.iconAsset, false);
                }

                var member = members.Where (m => m.posType == SettingMember.PositionType.MEMBER).ToArray();
                int i = 0;
                this.memberMark.SetActive (member.Length > 0);
                // Members fill the slots in order and unused slots are hidden; with 3 members and
                // 9 slots, the first 3 are active, and members beyond the slot count are not
                // shown.
                foreach(LinkFieldMemberSettingPrefab prefab in this.memberPrefabs)
                {
                    if (i < member.Length)
                    {
                        prefab.gameObject.SetActive (true);
                        prefab.Init (member[i], this.iconAsset, false);
                    }
                    else
                    {
                        prefab.gameObject.SetActive (false);
                    }
                    i++;
                }
                // The table is laid out again after slots are toggled, then the scroll position is
                // reset.
                this.memberPrefabTable.Reposition ();
                this.scrollView.ResetPosition ();
            }

            internal void Hide()
            {
                this.baseObject.SetActive (false);
            }
        }

        /// <summary>
        /// Scrollable list of every row with per-row boss and member buttons; it edits copies and
        /// applies the rules the popup supplies.
        /// </summary>
        [System.Serializable]
        private class EditModeGroup
        {
            [SerializeField]
            private GameObject baseObject;

            [SerializeField]
            private UIScrollView scrollView;

            [SerializeField]
            private GameObject prefab;

            [SerializeField]
            private UILabel bossStatusLabel;

            [SerializeField]
            private UILabel memberStatusLabel;

            /// <summary>
            /// Set by the popup's Init; each receives the tapped row and the whole edit list so the
            /// rule can count positions.
            /// </summary>
            internal System.Action<LinkFieldMemberSettingPrefab, List<SettingMember>> onTapSetBossButton;
            internal System.Action<LinkFieldMemberSettingPrefab, List<SettingMember>> onTapSetMemberButton;
            private CharacterIconAsset iconAsset;

            internal List<SettingMember> editableMemberDatalist { get; private set; }

            internal bool ActiveSelf
            {
                get { return this.baseObject.activeSelf; }
            }

            internal void Init(AssetBundleLoader loader)
            {
                this.iconAsset = new CharacterIconAsset (loader);
                this.editableMemberDatalist = new List<SettingMember> ();
            }

            internal void Show(List<SettingMember> members)
            {
                // メンバーの情報をディープコピーして編集用のデータを作る
                this.editableMemberDatalist.Clear ();
                // Clearing and refilling keeps the same list instance that the scroll view and tap
                // callbacks read.
                this.editableMemberDatalist.AddRange (members.Select (m => m.Copy ()));

                this.baseObject.SetActive (true);
                // OnInitializeItem fills each row, using realIdx as the index into
                // editableMemberDatalist.
                this.scrollView.SetScrollView (this.prefab, this.editableMemberDatalist, this.OnInitializeItem, 8);

                this.UpdateStatusLabel ();
            }

            internal void Hide()
            {
                this.baseObject.SetActive (false);
            }

            /// <summary>
            /// Rows are reused, so each call re-inits the row for its new realIdx and replaces both
            /// tap delegates with ones bound to this group.
            /// </summary>
            private void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
            {
                var prefab = obj.GetComponent<LinkFieldMemberSettingPrefab> ();
                prefab.Init (this.editableMemberDatalist [realIdx], this.iconAsset, true);

                prefab.onTapSetBossButton = (instancePrefab) =>
                {
                    if(this.onTapSetBossButton != null)
                    {
                        this.onTapSetBossButton (instancePrefab, this.editableMemberDatalist);
                    }
                    // The labels refresh after every tap, even when the rule left the row
                    // unchanged.
                    this.UpdateStatusLabel ();
                };

                prefab.onTapSetMemberButton = (instancePrefab) =>
                {
                    if(this.onTapSetMemberButton != null)
                    {
                        this.onTapSetMemberButton (instancePrefab, this.editableMemberDatalist);
                    }
                    this.UpdateStatusLabel ();
                };
            }

            private void UpdateStatusLabel ()
            {
                // The boss label shows count/1 and turns red when there is no boss; the member
                // label uses the same cap as the member rule, so 6 rows with 2 members reads "2/5"
                // and turns red at zero members.
                int bossCount = this.editableMemberDatalist.Count (m => m.posType == SettingMember.PositionType.BOSS);
                this.bossStatusLabel.text = string.Format("{0}/1", bossCount);
                this.bossStatusLabel.color = bossCount > 0 ? Color.white : Color.red;
                int memberCount = this.editableMemberDatalist.Count (m => m.posType == SettingMember.PositionType.MEMBER);
                this.memberStatusLabel.text = string.Format("{0}/{1}", memberCount, Mathf.Min (10, this.editableMemberDatalist.Count) - 1);
                this.memberStatusLabel.color = memberCount > 0 ? Color.white : Color.red;
            }
        }
    }
}
