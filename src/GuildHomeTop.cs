/*
 * Drives the guild home top screen. AddAsset stores the loader and home data, queues character
 * bundles for the guild master and for a random pick of members, and fills the labels. OnLoadAsset
 * then builds the character objects from the same loader. Update first has the shown members run
 * in one after another, then plays a random motion every 3 seconds. The daily gift chest uses
 * status codes 1 and 2, either opening the popup at once or going through a server request and an
 * asset load first. showMembers and homeData are set in AddAsset, so it must run before
 * OnLoadAsset, Update has anything to animate, and the click handlers.
 */
using System.Collections.Generic;
using System.Linq;
using ProtocolService;
using UnityEngine;

public class GuildHomeTop : MonoBehaviour
{
    [SerializeField]
    private GuildHomeDailyGiftPopup dailyGiftPopup;

    [SerializeField]
    private GuildHomeChatRoom chatRoom;

    [SerializeField]
    private UILabel guildName;

    [SerializeField]
    private UILabel guildRank;

    [SerializeField]
    private UISlider guildExpGaugeBar;

    [SerializeField]
    private UILabel guildNextLvExp;

    [SerializeField]
    private GameObject guildmasterNotice;

    [SerializeField]
    private UILabel guildMasterName;

    [SerializeField]
    private UILabel noticeText;

    [SerializeField]
    private UILabel noticeTime;

    [SerializeField]
    private GameObject openTreasure;

    [SerializeField]
    private GameObject closeTreasure;

    [SerializeField]
    private NoticeNumPrefab menuApplyNoticeNumPrefab;

    [SerializeField]
    private GuildCharacter guildMaster;

    [SerializeField]
    private List<GuildCharacter> members = new List<GuildCharacter>();

    [SerializeField]
    private UITable messageTable;

    [SerializeField]
    private GameObject messagePrefab;

    [SerializeField]
    private NoticeNumPrefab messageNoticeNumPrefab;

    /// <summary>
    /// Random subset of home members picked in AddAsset, at most one per slot in members; while it
    /// is empty Update does nothing.
    /// </summary>
    private List<GuildData.GuildMember> showMembers = new List<GuildData.GuildMember>();

    /// <summary>
    /// Seconds counted by Update: during run-in it times the 0.5 s stagger, afterwards it is reset
    /// to 0 after each random motion.
    /// </summary>
    private float fElapsed;

    /// <summary>
    /// Only used as the slot counter in OnLoadAsset.
    /// </summary>
    private int iMemberIndex;

    /// <summary>
    /// False during run-in; set once no shown member is still in the wait state, which switches
    /// Update to random motions.
    /// </summary>
    private bool bApper;

    private BonusData.Loaders loaders;

    private GuildData.GuildHomeData homeData;

    public void UpdateInfo()
    {
        // Before AddAsset has stored data there is nothing to show.
        if (homeData == null)
        {
            return;
        }
        guildName.text = homeData.guildName;
        guildRank.text = homeData.guildRank.ToString();
        // Avoids dividing by zero; for example 300 exp with 700 still needed gives a gauge of 300
        // / 1000 = 0.3.
        if (homeData.guildExp + homeData.guildExpToNeedNextLv > 0)
        {
            guildExpGaugeBar.value = (float)homeData.guildExp / (float)(homeData.guildExp + homeData.guildExpToNeedNextLv);
        }
        else
        {
            guildExpGaugeBar.value = 0f;
        }
        guildNextLvExp.text = $"次のギルドレベルまであと:{homeData.guildExpToNeedNextLv}";
        guildMasterName.text = homeData.GetGuildMasterName();
        noticeText.text = homeData.GetGuildMessage();
        noticeTime.text = homeData.GetGuildMessageTime();
        // The notice panel is hidden when the message is null or empty.
        if (string.IsNullOrEmpty(homeData.GetGuildMessage()))
        {
            guildmasterNotice.SetActive(value: false);
        }
        else
        {
            guildmasterNotice.SetActive(value: true);
        }
        // Status 1 shows the closed chest, 2 the open one, and any other value hides both;
        // OnClickDailyGift reads the same codes.
        switch (homeData.GetDailyGiftStatus())
        {
            case 1:
                openTreasure.SetActive(value: false);
                closeTreasure.SetActive(value: true);
                break;
            case 2:
                openTreasure.SetActive(value: true);
                closeTreasure.SetActive(value: false);
                break;
            default:
                openTreasure.SetActive(value: false);
                closeTreasure.SetActive(value: false);
                break;
        }
        menuApplyNoticeNumPrefab.Init(homeData.GetApplyCount());
        messageNoticeNumPrefab.Init(homeData.chatCount);
    }

    public void AddAsset(BonusData.Loaders loaders, GuildData.GuildHomeData homeData)
    {
        this.loaders = loaders;
        this.homeData = homeData;
        loaders.loader.Add("char/" + homeData.guildMasterFavMid);
        // Ordering by a new Guid per item shuffles the list, and Take caps it at the slot count:
        // 10 home members and 6 slots give 6 random members, while 3 members fill only 3 slots.
        showMembers = (from i in homeData.homeMembers
                       orderby System.Guid.NewGuid()
                       select i).Take(members.Count).ToList();
        // Bundles are queued only for slots that got a member; empty slots are hidden in
        // OnLoadAsset.
        for (int i = 0; i < members.Count; i++)
        {
            if (i < showMembers.Count)
            {
                loaders.loader.Add("char/" + showMembers[i].mid);
            }
        }
        UpdateInfo();
    }

    public void OnLoadAsset(BonusData.Loaders loaders, GuildData.GuildHomeData homeData)
    {
        // The master takes position and index 0, so members start at position 1.
        guildMaster.Init(loaders.loader, homeData.guildMasterFavMid, 0, 0, isLast: false, homeData.GetGuildMasterName(), homeData.guildMasterUID);
        guildMaster.SetMotion(CHRANIM.WAIT, isForce: true);
        bApper = false;
        iMemberIndex = 0;
        int count = showMembers.Count;
        foreach (GuildCharacter member in members)
        {
            bool isInit = false;
            if (iMemberIndex < count)
            {
                GuildData.GuildMember guildMember = showMembers[iMemberIndex];
                member.Init(loaders.loader, guildMember.mid, iMemberIndex + 1, iMemberIndex, count > members.Count, guildMember.name, guildMember.uid);
                member.SetMotion(CHRANIM.WAIT, isForce: true);
                member.SetState(GuildCharacter.GuildCharaState.NONE);
                member.SetCoordX();
                member.SetDispCoordX();
                // Flags the member data as currently shown on this screen.
                guildMember.isInHomeTop = true;
                isInit = true;
            }
            iMemberIndex++;
            // Slots beyond showMembers.Count are deactivated.
            member.gameObject.SetActive(isInit);
        }
        iMemberIndex = members.Count;
        messageTable.Reposition();
    }

    /// <summary>
    /// yobidashi sends a server request, popup opens the gift popup with data already held. Status
    /// 1 always requests; status 2 opens the popup when gifts are stored and requests otherwise;
    /// any other status does nothing.
    /// </summary>
    public void OnClickDailyGift()
    {
        bool yobidashi;
        bool popup;
        switch (homeData.GetDailyGiftStatus())
        {
            case 1:
                yobidashi = true;
                popup = false;
                break;
            case 2:
                if (homeData.dailyGifts != null && homeData.dailyGifts.Count() > 0)
                {
                    yobidashi = false;
                    popup = true;
                }
                else
                {
                    yobidashi = true;
                    popup = false;
                }
                break;
            default:
                yobidashi = false;
                popup = false;
                break;
        }
        if (yobidashi)
        {
            DefaultService service = new DefaultService();
            service.url = "guild/receivegift/";
            service.onRecieveResponse += OnReceiveDailyGift;
            // The service's own loading display is off and the scene's connect indicator is shown
            // instead; OnReceiveDailyGift hides it again.
            service.isLoading = false;
            ProtocolManager.Request(service);
            MonoSingleton<SceneManager>.instance.ShowLoading(enable: true, Loading.TYPE.CONNECT);
        }
        else if (popup)
        {
            dailyGiftPopup.Show(loaders, homeData, isCache: false);
        }
    }

    public void OnReceiveDailyGift(ProtocolServiceBase service)
    {
        MonoSingleton<SceneManager>.instance.HideLoading();
        IDictionary<string, object> parameters = service.responseObject.param;
        int status = 0;
        // A missing status counts as 0; any other value leaves for the guild entry scene.
        // int.Parse throws if the value is not a number.
        if (parameters.TryGetValue("status", out var value))
        {
            status = int.Parse(value.ToString());
        }
        if (status != 0)
        {
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry);
            return;
        }
        // Without recvstatus the value stays -1 and the default branch hides both chests.
        int recvstatus = -1;
        if (parameters.TryGetValue("recvstatus", out var recievestatus))
        {
            recvstatus = int.Parse(recievestatus.ToString());
        }
        switch (recvstatus)
        {
            // recvstatus 0 stores the gift and the gift list, adds the bonus bundle and loads.
            // EventDelegate.Set replaces the loader's previous onLoad handlers, so only
            // OnLoadGiftAsset runs, showing the popup with isCache true.
            case 0:
                closeTreasure.SetActive(value: false);
                openTreasure.SetActive(value: true);
                homeData.SetDailyGiftStatus(2);
                homeData.SetDailyGift(loaders, parameters);
                homeData.SetDailyGiftList(loaders, parameters);
                EventDelegate.Set(loaders.loader.onLoad, OnLoadGiftAsset);
                loaders.loader.Add("quest/result/first_bonus");
                loaders.loader.Load();
                break;
            // recvstatus 1 stores only the list and loads with OnLoadGiftListAsset, which shows
            // the popup with isCache false.
            case 1:
                closeTreasure.SetActive(value: false);
                openTreasure.SetActive(value: true);
                homeData.SetDailyGiftStatus(2);
                homeData.SetDailyGiftList(loaders, parameters);
                EventDelegate.Set(loaders.loader.onLoad, OnLoadGiftListAsset);
                loaders.loader.Load();
                break;
            // recvstatus 2 hides both chest icons and shows no popup.
            case 2:
                closeTreasure.SetActive(value: false);
                openTreasure.SetActive(value: false);
                break;
            default:
                closeTreasure.SetActive(value: false);
                openTreasure.SetActive(value: false);
                break;
        }
    }

    public void OnLoadGiftAsset()
    {
        dailyGiftPopup.Show(loaders, homeData, isCache: true);
    }

    public void OnLoadGiftListAsset()
    {
        dailyGiftPopup.Show(loaders, homeData, isCache: false);
    }

    public void OnClickGuildChat()
    {
        if (homeData != null)
        {
            // Opening the chat clears the unread count and its badge first.
            homeData.chatCount = 0;
            messageNoticeNumPrefab.Init(homeData.chatCount);
        }
        chatRoom.Show();
    }

    public void OnPressMember(GuildCharacter member)
    {
        // Characters without a user ID open no profile.
        if (!string.IsNullOrEmpty(member.userID))
        {
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, member.userID);
        }
    }

    private void Update()
    {
        // Only min(showMembers.Count, members.Count) slots are animated, matching the slots
        // OnLoadAsset filled.
        int activeMax = showMembers.Count();
        if (activeMax <= 0)
        {
            return;
        }
        float deltaTime = Time.deltaTime;
        int maxCount = members.Count();
        int loopCount = maxCount;
        if (activeMax < maxCount)
        {
            loopCount = activeMax;
        }
        fElapsed += deltaTime;
        if (!bApper)
        {
            int i = 0;
            // Member i starts running once fElapsed reaches 0.5 × i; the loop stops at the first
            // member still waiting. At 0.6 s, members 0 and 1 start and member 2 (threshold 1.0 s)
            // ends the pass.
            while (i < loopCount)
            {
                if (fElapsed >= 0.5f * (float)i && members[i].IsWait())
                {
                    members[i].SetMotion(CHRANIM.RUN, isForce: true);
                    members[i].SetState(GuildCharacter.GuildCharaState.APPER);
                }
                if (members[i].IsWait())
                {
                    break;
                }
                i++;
            }
            // Reaching loopCount means no shown member is still waiting, so the run-in is over.
            if (i == loopCount)
            {
                bApper = true;
            }
        }
        else
        {
            // fElapsed is not reset when the run-in ends, so the first random motion can come less
            // than 3 s later.
            if (!(fElapsed > 3f))
            {
                return;
            }
            int n = Random.Range(0, loopCount);
            members[n].SetRandomMotion();
            fElapsed = 0f;
        }
    }
}
