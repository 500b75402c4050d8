/*
 * Lists every skill or ability in the encyclopedia, as chosen by the boot parameter, and marks
 * which ones the player has on record. OnStartScene lays out the panels and requests
 * "book/skill/". OnReceiveResponse then fills the checker, the latent id set and the filtered
 * master list before starting the asset load. OnLoadAsset shows the UI and draws the list through
 * OnSelectedSort. That method is the one redraw path: tab presses, attribute toggles and the sort
 * menu callback all go through it, and it saves the sort choice to PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using MasterData;
using ProtocolService;
using System.Linq;

public class SkillBook : PopupParentInterface
{
  public enum TYPE
  {
    SKILL = 1,
    ABILITY,
  }
  public class BootParam
  {
    public SkillBook.TYPE type;
    public PopupParentInterface parent;
  }

  public enum ABILITYTYPE
  {
    NORMAL = 1,//通常特技
    LATENT,//潜在特技
  }

  [SerializeField] private AssetBundleLoader loader;
  [SerializeField] private GameObject main;
  [SerializeField] private UIScrollSkillPlate scrollPlate;
  [SerializeField] private GameObject tabPanel;
  [SerializeField] private GameObject listPanel;
  [SerializeField] private UIPanel scroll;
  [SerializeField] private UISprite slider;
  [SerializeField] public GameObject normalMask;
  [SerializeField] public GameObject latentMask;
  [SerializeField] private List<UIToggle> toggles = new List<UIToggle>();
  [SerializeField] private UILabel sortButtonLabel;
  [SerializeField] private UILabel titleLabel;
  [SerializeField] private UILabel numCount;
  [SerializeField] private TutorialGuide tutorialGuide;

  private SkillBookData.SkillList listData;
  private SortMenu.Result sortStatus;
  private SkillBook.BootParam bootParam;
  private int numCacheItem = 16;
  private SortMenu.TYPE beforeSortType = SortMenu.TYPE.RARE;
  private SortMenu.ORDER_TYPE beforeOrderType = SortMenu.ORDER_TYPE.DESC;

  private ABILITYTYPE abilityType = ABILITYTYPE.NORMAL;

  public HashSet<int> uskills = new HashSet<int>();

  private SkillChecker skillChecker = new SkillChecker();

  /// <summary>
  /// Tells the scroll plate which entries to draw as disabled. A skill is enabled when its id is in
  /// historyMap, and an ability when its group is, so in ability mode the received ids are matched
  /// against group numbers.
  /// </summary>
  private class SkillChecker : SkillInfoContainer.SkillChecker
  {
    public SkillBook.TYPE type;
    public Dictionary<int, int> historyMap = new Dictionary<int, int>();

    public override bool isDisable(MasterData.Skill2 data)
    {
      bool ret = false;
      if (type == SkillBook.TYPE.SKILL)
      {
        ret = !historyMap.ContainsKey(data.id);
      }
      else
      {
        ret = !historyMap.ContainsKey(data.group);
      }
      return ret;
    }
  }

  /// <summary>
  /// Keys are prefixed with the scene id, so each scene id keeps its own sort choice;
  /// GetComponentInParent also checks this object itself.
  /// </summary>
  private string sortKey { get { return GetComponentInParent<SceneRoot>().sceneId+":"+"SkillBookSort"; } }
  private string orderKey { get { return GetComponentInParent<SceneRoot>().sceneId+":"+"SkillBookOrder"; } }

  // Use this for initialization
  void Awake()
  {
    this.main.gameObject.SetActive(false);
  }

  // シーン開始
  public void OnStartScene(object param)
  {
    // A missing or wrongly typed parameter falls back to the ability book with no parent.
    this.bootParam = param as BootParam;
    if(this.bootParam == null)
    {
      this.bootParam = new BootParam();
      this.bootParam.type = TYPE.ABILITY;
    }

    abilityType = ABILITYTYPE.NORMAL;

    //スキル・アビリティで、TABパネル表示、スクロールパネルの表示を切り替え
    if (bootParam.type == TYPE.SKILL)
    {
      //タブパネルを非表示
      this.tabPanel.SetActive(false);
      //リストパネルをタブパネル分上に移動
      this.listPanel.transform.localPosition = new Vector3(0, -80, 0);
      //クリップ範囲を縦80上げる
      this.scroll.baseClipRegion = new Vector4(0, 0, 550, 800);
      // The list offset and clip height keep the bottom edge fixed. Skill mode spans -80 ± 400,
      // that is -480 to 320, while ability mode spans -120 ± 360, that is -480 to 240, freeing 80
      // units at the top for the tabs; the slider stays 40 shorter than the clip in both modes.
      slider.height = 760;
    }
    else
    {
      //タブパネルを表示
      this.tabPanel.SetActive(true);
      //リストパネルをタブパネル分下に移動
      this.listPanel.transform.localPosition = new Vector3(0, -120, 0);
      //クリップ範囲を縦80下げる
      this.scroll.baseClipRegion = new Vector4(0, 0, 550, 720);
      slider.height = 680;
    }

    // Sort settings are loaded before the request because OnLoadAsset redraws with sortStatus.
    this.LoadSortParam();

    ProtocolService.DefaultService service = new DefaultService();
    service.url = "book/skill/";
    service.request.param.Add("type", (int)this.bootParam.type);
    service.onRecieveResponse += OnReceiveResponse;
    service.isLoading = false;
    // Request loading is off; the overlay below is shown by hand and hidden in OnLoadAsset.
    ProtocolManager.Request(service);

    //ロード表示用
    SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
  }

  private void OnReceiveResponse(ProtocolServiceBase service)
  {
    var param = service.responseObject.param;

    // スキルアビリティID
    skillChecker.historyMap.Clear();
    skillChecker.type = bootParam.type;
    object tmp;
    // Each id is parsed from its string form, so a non-numeric entry makes int.Parse throw, and a
    // repeated id makes Dictionary.Add throw.
    if (param.TryGetValue("ids", out tmp))
    {
      foreach (object skid in ((object[])tmp))
      {
        skillChecker.historyMap.Add(int.Parse(skid.ToString()), 1);
      }
    }
    // 隠しスキルID
    List<int> hide_ids = new List<int>();
    if (param.TryGetValue("hide_ids", out tmp))
    {
      foreach (object skid in ((object[])tmp))
      {
        hide_ids.Add(int.Parse(skid.ToString()));
      }
    }
    // 魔法使い特技スキルID
    uskills.Clear();
    if (param.TryGetValue("uskill_ids", out tmp))
    {
      foreach (object skid in ((object[])tmp))
      {
        uskills.Add(int.Parse(skid.ToString()));
      }
    }

    loader.Clear();

    SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);

    this.listData = new SkillBookData.SkillList();

    if (bootParam.type == TYPE.SKILL)
    {
      foreach (var ms in MonoSingleton<DataManager>.instance.AllSkill2List((int)bootParam.type))
      {
        if (hide_ids.Where(m => m == ms.id).Count() != 0) continue;
        this.listData.Add(ms);
      }
    }
    else
    {
      foreach (var ms in MonoSingleton<DataManager>.instance.AllSkill2List((int)bootParam.type))
      {
        if (hide_ids.Where(m => m == ms.id).Count() != 0) continue;
        if (ms.level != 1) continue;

        // Lvが１以外の特技は対象外
        this.listData.Add(ms);
      }
    }

    // Reads as recorded over listed, e.g. 12 received ids against 40 entries gives "12/40"; the
    // numerator counts received ids, not listed entries.
    numCount.text = string.Format("{0}/{1}", skillChecker.historyMap.Count, listData.NumAllSkills);

    this.tutorialGuide.ParseFirstGuide(this.loader, param);

    // EventDelegate.Set replaces any earlier onLoad handler, so handlers do not pile up across
    // responses.
    EventDelegate.Set(this.loader.onLoad, this.OnLoadAsset);
    this.loader.Load();
  }

  public void OnLoadAsset()
  {
    this.tutorialGuide.OnLoadFirstGuide(this.loader);

    this.main.gameObject.SetActive(true);

    titleLabel.text = bootParam.type == TYPE.SKILL ? Localization.Get("CMN_SKILL") : Localization.Get("CMN_ABILITY");

    foreach(var toggle in toggles)
    {
      toggle.value = false;
    }
    // OnSelectedSort also calls RemoveScene for SortMenu on every call, not only when the menu is
    // open.
    this.OnSelectedSort(this.sortStatus);

    SceneManager.instance.HideLoading();
    if(this.bootParam.parent != null)
    {
      this.bootParam.parent.OnOpenPopup();
    }

    if (this.tutorialGuide.isFirstGuide)
    {
      this.tutorialGuide.StartFirstGuide(0);
    }
  }

  public void LoadSortParam()
  {
    // The Result, with its attribute filter list, is made once per component; only sort type and
    // order are reread from PlayerPrefs, defaulting to RARE and DESC.
    if(this.sortStatus == null)
    {
      var mode = bootParam.type == TYPE.SKILL ? SortMenu.MODE.SKILL : SortMenu.MODE.ABILITY;
      this.sortStatus = new SortMenu.Result(mode);
    }
    this.sortStatus.sortType  = (SortMenu.TYPE)PlayerPrefs.GetInt(this.sortKey, (int)SortMenu.TYPE.RARE);
    this.sortStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(this.orderKey, (int)SortMenu.ORDER_TYPE.DESC);
  }

  public void SaveSortParam()
  {
    if(this.sortStatus != null)
    {
      PlayerPrefs.SetInt(this.sortKey, (int)this.sortStatus.sortType);
      PlayerPrefs.SetInt(this.orderKey, (int)this.sortStatus.orderType);
    }
  }

  public void OnSelect(SkillInfo skill)
  {
    var param = new SkillDetail.BootParam();
    param.parent = this;
    param.skillId = skill.data.id;
    SceneManager.instance.AddScene(SceneId.SkillDetail, param);
  }

  override public void OnOpenPopup()
  {
  }
  override public void OnClosePopup()
  {
  }

  /// <summary>
  /// Cancel reports OnCancelPopup to the parent, while Return reports OnClosePopup; both then
  /// remove this scene by its own id.
  /// </summary>
  public void OnClickCancel()
  {
    if(this.bootParam.parent != null)
    {
      this.bootParam.parent.OnCancelPopup();
    }

    var sceneId = this.GetComponent<SceneRoot>().sceneId;
    SceneManager.instance.RemoveScene(sceneId);
  }
  public void OnClickReturn()
  {
    if(this.bootParam.parent != null)
    {
      this.bootParam.parent.OnClosePopup();
    }

    var sceneId = this.GetComponent<SceneRoot>().sceneId;
    SceneManager.instance.RemoveScene(sceneId);
  }

  public void OnClickSortMenu()
  {
    var param = new SortMenu.BootParam();
    param.onSelected = OnSelectedSort;
    param.initStatus = this.sortStatus;
    SceneManager.instance.AddScene(SceneId.SortMenu, param);
  }

  /// <summary>
  /// Brings attrFilterList in line with the toggles: a checked toggle adds its attribute and an
  /// unchecked one removes it. The list is redrawn only if something changed.
  /// </summary>
  public void OnValueChange()
  {
    var isChange = false;
    foreach (var toggle in this.toggles)
    {
      var attr = toggle.GetComponent<SortMenuAttrButtonType>().attr;
      if (toggle.value)
      {
        if(!this.sortStatus.attrFilterList.Contains(attr))
        {
          this.sortStatus.attrFilterList.Add(attr);
          isChange = true;
        }
      }
      else if (this.sortStatus.attrFilterList.Contains(attr))
      {
       this.sortStatus.attrFilterList.Remove(attr);
        isChange = true;
      }
    }
    if(isChange)
    {
      this.OnSelectedSort(this.sortStatus);
    }
  }

  // 通常特技/潜在特技切り替え
  public void OnPressTab(GameObject go)
  {
    // Any tab object not named "latent" selects the normal tab; pressing the tab already shown
    // does nothing.
    ABILITYTYPE at = go.name != "latent" ? ABILITYTYPE.NORMAL : ABILITYTYPE.LATENT;
    if (at != abilityType)
    {
      abilityType = at;
      this.OnSelectedSort(this.sortStatus);
    }
  }

  /// <summary>
  /// In ability mode the sorted list is split by uskills. With uskills {7} and sorted ids [5, 7],
  /// the latent tab gets [7] and the normal tab gets [5]. Skills come back unsplit.
  /// </summary>
  private List<MasterData.Skill2> GetSkills(SortMenu.Result result)
  {
    var skills = listData.Sort(result);
    if (bootParam.type == TYPE.ABILITY)
    {
      if (abilityType == ABILITYTYPE.LATENT)
      {
        skills = skills.Where(s => uskills.Contains(s.id)).ToList();
      }
      else
      {
        skills = skills.Where(s => !uskills.Contains(s.id)).ToList();
      }
    }
    return skills;
  }

  public void OnSelectedSort(SortMenu.Result result)
  {
    // A null result skips the redraw and only closes the sort menu.
    if(result != null)
    {
      if (bootParam.type == TYPE.ABILITY)
      {
        if (abilityType == ABILITYTYPE.LATENT)
        {
          normalMask.SetActive(false);
          latentMask.SetActive(true);
        }
        else
        {
          normalMask.SetActive(true);
          latentMask.SetActive(false);
        }
      }

      // A NONE sort type reuses the previous sort and order, which start as RARE and DESC.
      if(result.sortType == SortMenu.TYPE.NONE)
      {
        result.sortType  = beforeSortType;
        result.orderType = beforeOrderType;
      }

      // The plate is cleared, refilled, set up with numCacheItem and the checker, then scrolled
      // back to the start. After that, the result replaces sortStatus and is saved.
      this.scrollPlate.ClearAll();
      var skills = GetSkills(result);
      foreach (var list in skills)
      {
        this.scrollPlate.Add(list);
      }
      this.scrollPlate.scrollContent.ResetAll();
      this.scrollPlate.Setup(this.numCacheItem, this.skillChecker);
      this.scrollPlate.onSelect = OnSelect;
      this.scrollPlate.ResetPosition();
      this.sortStatus = result;
      beforeSortType = result.sortType;
      beforeOrderType = result.orderType;

      this.sortButtonLabel.text = SortMenu.Utility.getSortString(result);

      this.SaveSortParam();
    }

    SceneManager.instance.RemoveScene(SceneId.SortMenu);
  }
}
