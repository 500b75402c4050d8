/*
 * Runs the character title screen: it fetches the player's equipped front and back titles and
 * owned title counts, and pairs every master title with its owned count. It keeps two pairs of
 * ids. The prev pair is the confirmed combination and the next pair is the pending one being
 * edited. UpdateTitle redraws the labels and slot masks from both pairs. Selection, confirmation
 * and closing reach this class as popup callbacks, and closing tells other scenes whether the
 * confirmed titles changed.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterTitle : MonoBehaviour
{
    /// <summary>
    /// Wraps the labels for one displayed title so callers can set its text, rank, color and
    /// outline as plain properties.
    /// </summary>
    [System.Serializable]
    public class TitleInfo
    {
        public UILabel titleLabel;
        public UILabel rankLabel;
        /// <summary>
        /// Cached separately, so reading rank works even when no rank label is wired up.
        /// </summary>
        int _rank = 0;
        public bool prefix = true;

        public string title
        {
            get { return titleLabel.text; }
            set { titleLabel.text = value; }
        }

        public int rank
        {
            get { return _rank; }
            set
            {
                _rank = value;
                if (rankLabel != null)
                {
                    // With prefix on, the rank goes through the localized format and values of
                    // zero or below show as "1" (rank 0 displays as "1"). With prefix off, the raw
                    // number is shown, including zero or negatives.
                    rankLabel.text = prefix ? Localization.Format("CHR_RANK_FORMAT", value <= 0 ? "1" : value.ToString()) : value.ToString();
                }
            }
        }

        public Color color
        {
            get { return titleLabel.color; }
            set { titleLabel.color = value; }
        }

        public UILabel.Effect effect
        {
            get { return titleLabel.effectStyle; }
            set { titleLabel.effectStyle = value; }
        }
    }

    /// <summary>
    /// Pairs a master title with how many of it the player owns. A count of 0 means not owned,
    /// because every master entry gets one of these.
    /// </summary>
    public class UserTitle
    {
        public MasterData.Title title;
        public int count;

        public UserTitle(MasterData.Title _title, int _count)
        {
            title = _title;
            count = _count;
        }

        /// <summary>
        /// FIX and any type value not listed here fall through to "All".
        /// </summary>
        public string GetTypeString()
        {
            TitleData.TYPE type = (TitleData.TYPE)title.type;

            switch (type)
            {
                case TitleData.TYPE.FRONT: return "1st";
                case TitleData.TYPE.BACK: return "2nd";
                case TitleData.TYPE.FIX:
                default: return "All";
            }
        }

        /// <summary>
        /// Gives an empty string unless both cnd1 and ref1 are positive and ref1 is found in the
        /// title master. Otherwise cnd1 is formatted together with the referenced title's number
        /// and name.
        /// </summary>
        public string GetCnd1String()
        {
            if (title.cnd1 > 0 && title.ref1 > 0)
            {
                Dictionary<long, MasterData.Title> titleMasterList = TitleData.GetTitleMaster();

                MasterData.Title refTitle;
                if (titleMasterList.TryGetValue(title.ref1, out refTitle) == true)
                {
                    return Localization.Format("CHR_TITLE_GET_FORMAT", title.cnd1, refTitle.no, refTitle.name);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Same rule as GetCnd1String, applied to the second condition and reference pair.
        /// </summary>
        public string GetCnd2String()
        {
            if (title.cnd2 > 0 && title.ref2 > 0)
            {
                Dictionary<long, MasterData.Title> titleMasterList = TitleData.GetTitleMaster();

                MasterData.Title refTitle;
                if (titleMasterList.TryGetValue(title.ref2, out refTitle) == true)
                {
                    return Localization.Format("CHR_TITLE_GET_FORMAT", title.cnd2, refTitle.no, refTitle.name);
                }
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Popups in this list get OnTitleDataUpdate after each server refresh, but only while active.
    /// </summary>
    [SerializeField]
    PopupTitleMain mainPanel;
    [SerializeField]
    List<TitlePopup> popups = new List<TitlePopup>();

    [SerializeField]
    UILabel pTitle = null;

    [SerializeField]
    UILabel pClass = null;

    [SerializeField]
    UISprite frontMask = null;

    [SerializeField]
    UISprite backMask = null;

    [SerializeField]
    Commons.LongTap frontButton = null;

    [SerializeField]
    Commons.LongTap backButton = null;

    [SerializeField]
    PopupTitleList titleList;

    [SerializeField]
    PopupTitleSelect titleSelect;

    [SerializeField]
    PopupTitleShop titleShop;

    [SerializeField]
    PopupTitleConfirm titleConfirm;

    [SerializeField]
    TitleInfo currentTitle;

    [SerializeField]
    TitleInfo nextTitle;

    [SerializeField]
    TitleInfo frontTitle;

    [SerializeField]
    TitleInfo backtTitle;

    /// <summary>
    /// Rebuilt from the full title master on each server response and sorted in place by
    /// GetUserTitle.
    /// </summary>
    List<UserTitle> userTitles = new List<UserTitle>();

    /// <summary>
    /// Label color for a slot with no title set.
    /// </summary>
    static Color32 disableColor = new Color32(124, 90, 53, 255);

    //	リフレッシュが必要か
    bool update = false;

    /// <summary>
    /// -1 means not loaded yet. The prev ids are the confirmed titles shown as current, and the
    /// next ids are the pending choice shown in the edit slots. An id of 0 means an empty slot.
    /// </summary>
    int prevFrontTid = -1, prevBackTid = -1;
    int nextFrontTid = -1, nextBackTid = -1;

    // Use this for initialization
    void Awake()
    {
        // Starts hidden so the first server response, which checks activeSelf, opens the panel
        // through Show.
        mainPanel.gameObject.SetActive(false);
    }
    /// <summary>
    /// The request turns off the protocol's own loading flag, and the connect indicator is shown
    /// here instead. OnReceiveProfile hides it again.
    /// </summary>
    public void ResetTitleData()
    {
        ProtocolService.DefaultService prot = new ProtocolService.DefaultService();
        prot.url = "home/title/";
        prot.onRecieveResponse += OnReceiveProfile;
        prot.isLoading = false;
        ProtocolManager.Request(prot);

        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
    }

    public void OnStartScene(object param)
    {
        update = false;

        ResetTitleData();
    }

    public void OnReceiveProfile(ProtocolService.ProtocolServiceBase service)
    {
        MonoSingleton<SceneManager>.instance.HideLoading();

        object value;
        int frontTid = 0, backTid = 0;

        // A missing title1 or title2 key leaves that slot at 0, which is empty.
        if (service.responseObject.param.TryGetValue("title1", out value) == true)
        {
            frontTid = int.Parse(value.ToString());
        }

        if (service.responseObject.param.TryGetValue("title2", out value) == true)
        {
            backTid = int.Parse(value.ToString());
        }

        // Seeded only on the first response. Later refreshes keep the confirmed and pending ids
        // held locally, even if the server reports something different.
        if (prevFrontTid < 0)
        {
            prevFrontTid = frontTid;
            prevBackTid = backTid;
        }

        if (nextFrontTid < 0)
        {
            nextFrontTid = frontTid;
            nextBackTid = backTid;
        }

        Dictionary<int, int> titleInfo = new Dictionary<int, int>();
        // Entries with a tid or num of 0 are dropped. If a tid appears twice, the later entry
        // overwrites the earlier one.
        if (service.responseObject.param.TryGetValue("titles", out value) == true)
        {
            foreach (var t in (value as object[]))
            {
                Dictionary<string, object> title = t as Dictionary<string, object>;

                int tid = 0;
                int num = 0;
                if (title.TryGetValue("tid", out value) == true)
                {
                    tid = int.Parse(value.ToString());
                }

                if (title.TryGetValue("num", out value) == true)
                {
                    num = int.Parse(value.ToString());
                }

                if (tid != 0 && num != 0)
                {
                    titleInfo[tid] = num;
                }
            }
        }

        // Every master title is added, owned or not. An owned title gets its server count; for
        // example, a master tid missing from the response gets count 0.
        userTitles.Clear();

        Dictionary<long, MasterData.Title> titleMasterList = TitleData.GetTitleMaster();
        foreach (MasterData.Title titleMaster in titleMasterList.Values)
        {
            int num;
            if (titleInfo.TryGetValue(titleMaster.tid, out num) == true)
            {
                userTitles.Add(new UserTitle(titleMaster, num));
            }
            else
            {
                userTitles.Add(new UserTitle(titleMaster, 0));
            }
        }

        // Called after userTitles is rebuilt, so the labels and any open popup see the same data.
        UpdateTitle();

        if (!mainPanel.gameObject.activeSelf)
        {
            mainPanel.Show(this, OnHideFinish);
        }

        foreach (TitlePopup popup in popups)
        {
            if (popup != null && popup.gameObject.activeSelf)
            {
                popup.OnTitleDataUpdate();
            }
        }
    }

    /// <summary>
    /// The current label always reflects the confirmed prev pair. The slot labels and the next
    /// label reflect the pending pair after the FIX rule below has been applied.
    /// </summary>
    void UpdateTitle()
    {
        TitleData td = TitleData.GetTitle(prevFrontTid, prevBackTid);

        currentTitle.rank = td.rank;
        currentTitle.title = td.name;

        td = TitleData.GetTitle(nextFrontTid, nextBackTid);
        // A FIX title fills both slots. If the pending front is FIX, the back slot is masked and
        // locked. If only the back is FIX, the front slot is masked instead.
        bool showFrontMask = td.back != null && td.back.type == (int)TitleData.TYPE.FIX;
        bool showBackMask = td.front != null && td.front.type == (int)TitleData.TYPE.FIX;
        frontMask.gameObject.SetActive(false);
        backMask.gameObject.SetActive(false);
        frontButton.isEnabled = true;
        backButton.isEnabled = true;

        // The front check wins when both are FIX. The cleared slot's id is written back to the
        // next ids, so the clearing persists into later confirms. The title is then looked up
        // again without the cleared slot.
        if (showBackMask)
        {
            backMask.gameObject.SetActive(true);
            backButton.isEnabled = false;
            nextBackTid = 0;
            td = TitleData.GetTitle(nextFrontTid, nextBackTid);
        }
        else if (showFrontMask)
        {
            frontMask.gameObject.SetActive(true);
            frontButton.isEnabled = false;
            nextFrontTid = 0;
            td = TitleData.GetTitle(nextFrontTid, nextBackTid);
        }


        if (td.front != null)
        {
            frontTitle.rank = td.front.rank;
            frontTitle.title = td.front.name;
            frontTitle.color = td.front.color;
            frontTitle.effect = UILabel.Effect.Outline8;
        }
        else
        {
            // An empty slot shows rank 1, the localized "no setting" text, the disabled color and
            // no outline.
            frontTitle.rank = 1;
            frontTitle.title = Localization.Get("FREE_BTL_NO_SETTING");
            frontTitle.color = disableColor;
            frontTitle.effect = UILabel.Effect.None;
        }

        if (td.back != null)
        {
            backtTitle.rank = td.back.rank;
            backtTitle.title = td.back.name;
            backtTitle.color = td.back.color;
            backtTitle.effect = UILabel.Effect.Outline8;
        }
        else
        {
            backtTitle.rank = 1;
            backtTitle.title = Localization.Get("FREE_BTL_NO_SETTING");
            backtTitle.color = disableColor;
            backtTitle.effect = UILabel.Effect.None;
        }

        nextTitle.rank = td.rank;
        nextTitle.title = td.name;
    }

    /// <summary>
    /// The pressed object's name picks the slot, and the select popup filters to FIX titles plus
    /// titles for that slot.
    /// </summary>
    public void OnPressTitleSelect(GameObject obj)
    {
        if (obj.name == "front")
        {
            titleSelect.Show(this,
                     OnSelectCallback,
                     TitleData.TYPE.FIX | TitleData.TYPE.FRONT,
                     obj);
        }
        else if (obj.name == "back")
        {
            titleSelect.Show(this,
                     OnSelectCallback,
                     TitleData.TYPE.FIX | TitleData.TYPE.BACK,
                     obj);
        }
    }

    /// <summary>
    /// Only records the pending id and redraws. Nothing is sent or confirmed until the submit flow
    /// runs.
    /// </summary>
    public void OnSelectCallback(object obj)
    {
        if (obj.ToString() == "front")
        {

            nextFrontTid = titleSelect.selectedTitle.title.tid;
            UpdateTitle();
        }
        else if (obj.ToString() == "back")
        {
            nextBackTid = titleSelect.selectedTitle.title.tid;
            UpdateTitle();
        }
    }

    public void OnPressTitleList()
    {
        titleList.Show(this, null, TitleData.TYPE.ALL, string.Empty);
    }

    public void OnPressTitleSubmit()
    {
        // Passes the pending ids, which may already have been zeroed by the FIX rule in
        // UpdateTitle.
        titleConfirm.Show(this, OnSubmitCallback, nextFrontTid, nextBackTid);
    }

    public void OnSubmitCallback(object obj)
    {
        if (obj.ToString() == "yes")
        {
            // The flag is true when either slot id differs from the previously confirmed one.
            // OnHideFinish later broadcasts it.
            update = prevFrontTid != nextFrontTid || !(prevBackTid == nextBackTid);

            // After this the prev and next pairs match, so the current label shows the newly
            // confirmed title.
            prevFrontTid = nextFrontTid;
            prevBackTid = nextBackTid;

            UpdateTitle();
        }
    }

    public void OnPressTitleShop()
    {
        titleShop.Show(this, null, TitleData.TYPE.ALL, string.Empty);
    }

    public void OnPressClose()
    {
        mainPanel.Hide(null);
    }

    /// <summary>
    /// Removes this scene first, then sends OnTitleChange to all scenes with "update" if the last
    /// confirm changed something, or an empty string otherwise.
    /// </summary>
    public void OnHideFinish(object obj)
    {
        MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.CharacterTitle);
        MonoSingleton<SceneManager>.instance.SendMessageAll("OnTitleChange", update == true ? "update" : string.Empty);
    }

    /// <summary>
    /// Sorts the shared userTitles list in place and returns that same list, so every caller's
    /// earlier reference sees the new order. An unlisted sort value returns the list in its current
    /// order.
    /// </summary>
    public List<UserTitle> GetUserTitle(TitleData.SORT sort, TitleData.SORTDIR dir)
    {
        switch (sort)
        {
            case TitleData.SORT.NO:
                if (dir == TitleData.SORTDIR.DSC)
                {
                    userTitles.Sort((a, b) => { return b.title.no - a.title.no; });
                }
                else
                {
                    userTitles.Sort((a, b) => { return a.title.no - b.title.no; });
                }
                break;

            case TitleData.SORT.NAME:
                if (dir == TitleData.SORTDIR.DSC)
                {
                    userTitles.Sort((a, b) =>
                    {
                        // Names are compared as strings, and equal names fall back to title number
                        // in the same direction. For example, two titles with the same word and
                        // numbers 5 and 3 come out as 5 then 3 in DSC.
                        if (b.title.word != a.title.word)
                            return string.Compare(b.title.word, a.title.word);

                        return b.title.no - a.title.no;
                    });
                }
                else
                {
                    userTitles.Sort((a, b) =>
                    {
                        if (b.title.word != a.title.word)
                            return string.Compare(a.title.word, b.title.word);

                        return a.title.no - b.title.no;
                    });
                }
                break;

            case TitleData.SORT.RANK:
                if (dir == TitleData.SORTDIR.DSC)
                {
                    userTitles.Sort((a, b) =>
                    {
                        // Ties on rank are broken by title number, in descending number order for
                        // DSC.
                        if (b.title.rank != a.title.rank)
                            return a.title.rank - b.title.rank;

                        return b.title.no - a.title.no;
                    });
                }
                else
                {
                    userTitles.Sort((a, b) =>
                    {
                        if (b.title.rank != a.title.rank)
                            return b.title.rank - a.title.rank;

                        return a.title.no - b.title.no;
                    });
                }
                break;

            case TitleData.SORT.COUNT:
                if (dir == TitleData.SORTDIR.DSC)
                {
                    userTitles.Sort((a, b) =>
                    {
                        // Ties on owned count are broken by title number, in descending number
                        // order for DSC. Unowned titles all share count 0, so among them the
                        // number order decides.
                        if (b.count != a.count)
                            return a.count - b.count;

                        return b.title.no - a.title.no;
                    });
                }
                else
                {
                    userTitles.Sort((a, b) =>
                    {
                        if (b.count != a.count)
                            return b.count - a.count;

                        return a.title.no - b.title.no;
                    });
                }
                break;
        }

        return userTitles;
    }
}
