/*
 * Shows a player's colosseum record in a popup. CreateRequest builds the record request without
 * parameters. AddAssets takes the response dictionary, fills the labels and info rows whose keys
 * are present, and queues the leader's icon on the loader. Show is called after loading, builds
 * the leader icon and resets the scroll view. Keys missing from the response leave the matching
 * labels unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// コロシアム戦績.
/// </summary>
public class ColosseumPopupRecord : ColosseumPopup
{
    private Colosseum parent;
    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private CharacterIconBase charIcon;
    [SerializeField]
    private Commons.UserTitlePrefab titlePrefab;
    [SerializeField]
    private UILabel userRank;
    [SerializeField]
    private UILabel userName;
    [SerializeField]
    private UILabel guildName;
    [SerializeField]
    private UILabel winCount;
    [SerializeField]
    private UILabel loseCount;
    [SerializeField]
    private GameObject winStreak;
    [SerializeField]
    private UILabel streakCount;
    [SerializeField]
    private UISprite classPlate;
    [SerializeField]
    private UISprite towerNamePlate;
    [SerializeField]
    private ColosseumPopupRecordInfo colosseumPoint;
    [SerializeField]
    private ColosseumPopupRecordInfo currentClass;
    [SerializeField]
    private ColosseumPopupRecordInfo winRate;
    [SerializeField]
    private ColosseumPopupRecordInfo maxWinStreak;
    [SerializeField]
    private ColosseumPopupRecordInfo maxDamage;
    [SerializeField]
    private List<ColosseumPopupRecordInfo> attrPoint = new List<ColosseumPopupRecordInfo>();

    /// <summary>
    /// Created on the first AddAssets and then reused, so later calls add to the same icon asset.
    /// </summary>
    private CharacterIconAsset iconAsset;

    /// <summary>
    /// Replaced whenever the response has a leader; an empty Data is used if no leader was ever
    /// given.
    /// </summary>
    private CharacterIconBase.Data charaData;

    /// <summary>
    /// CreateRequest.
    /// </summary>
    public ProtocolService.DefaultService CreateRequest()
    {
        var service = new ProtocolService.DefaultService();
        service.url = "colosseum/record/";

        return service;
    }

    /// <summary>
    /// Adds the assets.
    /// </summary>
    /// <param name="loader">Loader.</param>
    public void AddAssets(AssetBundleLoader loader, IDictionary<string, object> data)
    {
        if (iconAsset == null)
        {
            iconAsset = new CharacterIconAsset(loader);
        }

        if (charaData == null)
        {
            charaData = new CharacterIconBase.Data();
        }
        object value;
        if (data.TryGetValue("leader", out value))
        {
            charaData = new CharacterIconBase.Data(value as IDictionary<string, object>);
            // Queues the leader's master id so its icon is loaded before Show uses it.
            iconAsset.AddLoadMasterId(charaData.mid);
        }
        if(data.TryGetValue("user_name",out value))
        {
            userName.text = value.ToString();
        }
        {
            // Titles default to 0 when absent, and titlePrefab.Init is called even when neither
            // key is present.
            int title1 = 0, title2 = 0;

            if (data.TryGetValue("title1", out value))
            {
                title1 = int.Parse(value.ToString());
            }

            if (data.TryGetValue("title2", out value))
            {
                title2 = int.Parse(value.ToString());
            }

            titlePrefab.Init(title1, title2);
        }
        if(data.TryGetValue("rank", out value))
        {
            userRank.text = value.ToString();
        }
        if (data.TryGetValue("win", out value))
        {
            winCount.text = value.ToString();
        }

        if (data.TryGetValue("class_pt", out value))
        {
            // Suffixes are appended to the raw server values, e.g. class_pt 1200 is shown as
            // "1200pt".
            colosseumPoint.Init(value.ToString() + "pt");
        }

        if (data.TryGetValue("class_name", out value))
        {
            currentClass.Init(value.ToString());
        }

        if (data.TryGetValue("win_rate", out value))
        {
            winRate.Init(value.ToString() + "%");
        }

        if (data.TryGetValue("swins_max", out value))
        {
            maxWinStreak.Init(value.ToString() + Localization.Get("BTL_STRAIGH_UNIT"));
        }

        if (data.TryGetValue("dmg_max", out value))
        {
            maxDamage.Init(value.ToString());
        }

        if (data.TryGetValue("attrpt_list", out value))
        {
            int count = 0;

            // Values fill attrPoint in order and extra values are dropped: with 5 values and 4
            // rows, the fifth is skipped. Rows that get no value keep their text.
            foreach (object elm in value as object[])
            {
                if (count < attrPoint.Count)
                {
                    attrPoint[count].Init(elm.ToString() + "pt");
                }
                count++;
            }
        }

        {
            string className = string.Empty;
            if (data.TryGetValue("group_name", out value))
            {
                className = value.ToString();
            }

            // The same group name picks both the rank plate sprite, "rank_" plus the name, and the
            // tower plate sprite.
            classPlate.spriteName = string.Format("rank_{0}", className);

            towerNamePlate.spriteName = ColosseumData.TowerNamePlate.SpriteName(className);
        }
    }

    /// <summary>
    /// Show.
    /// </summary>
    /// <param name="parent">Parent.</param>
    public void Show(Colosseum parent)
    {
        this.parent = parent;
        this.gameObject.SetActive(true);
        // Needs AddAssets and the loader to have run first, because both the icon data and the
        // icon asset come from there.
        charIcon.Init(charaData, iconAsset);

        scrollView.ResetPosition();
    }

    /// <summary>
    /// This hides ColosseumPopup.OnClickCancel rather than overriding it, so a call through a
    /// ColosseumPopup reference runs the base version and its callback instead. It needs Show to
    /// have run first, since parent is set there.
    /// </summary>
    public void OnClickCancel()
    {
        this.gameObject.SetActive(false);
        parent.ClosePopup();
    }
}
