/*
 * Shows one skill or ability entry from the encyclopedia. OnStartScene requests
 * "book/skill/detail/" for the boot id. OnReceiveResponse builds SkillDetailData.Detail with icon
 * assets that wrap this scene's loader, and OnLoadAsset then picks the skill or ability view by
 * the master type. Selecting another skill replaces this scene in place, a character tap opens
 * CharacterDetail, and a book tap opens SkillBookDetail. The parent is handed on to each
 * replacement SkillDetail, so closing any of them reports to the same opener.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillDetail : PopupParentInterface
{

  public class BootParam
  {
    public int skillId;
    public PopupParentInterface parent;
  }

  [SerializeField] private AssetBundleLoader loader;
  [SerializeField] private GameObject main;
  [SerializeField] private UILabel titleLabel;
  [SerializeField] private SkillInfo skillInfo;
  [SerializeField] private UILabel descLabel;
  [SerializeField] private SkillDetailSkillView skillView;
  [SerializeField] private SkillDetailAbilityView abilityView;

  private BootParam bootParam;

  private SkillDetailData.Detail detailData;

  private CharacterIconAsset iconAsset;
  private ItemIconAsset itemAsset;

  // Use this for initialization
  void Awake()
  {
    main.gameObject.SetActive(false);
    // Both icon assets wrap the same loader that OnReceiveResponse clears and then loads.
    iconAsset = new CharacterIconAsset(loader);
    itemAsset = new ItemIconAsset(loader);
  }

  // シーン開始
  public void OnStartScene(object param)
  {
    this.bootParam = param as BootParam;
    if(this.bootParam == null)
    {
      this.bootParam = new BootParam();
      this.bootParam.skillId = 4594;
    }

    ProtocolService.DefaultService service = new ProtocolService.DefaultService();
    service.url = "book/skill/detail/";
    service.request.param.Add("id", bootParam.skillId);
    service.onRecieveResponse += OnReceiveResponse;
    service.isLoading = false;
    ProtocolManager.Request(service);

    //ロード表示用
    SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
  }

  private void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
  {
    // The loader is cleared before the detail object is built around the loader-backed icon assets
    // and before Load runs, so the load covers only what this response adds.
    this.loader.Clear();

    var param = service.responseObject.param;
    detailData = new SkillDetailData.Detail(param, iconAsset, itemAsset);
    EventDelegate.Set(this.loader.onLoad, this.OnLoadAsset);
    this.loader.Load();
  }

  public void OnLoadAsset()
  {
    this.main.gameObject.SetActive(true);

    // Only type 1, the SKILL value, uses the skill view; every other type falls through to the
    // ability view.
    if (detailData.master.type == (int)SkillBook.TYPE.SKILL)
    {
      titleLabel.text = Localization.Get("ENCYCLOPEDIA_SKILL");

      this.abilityView.gameObject.SetActive(false);
      this.skillView.gameObject.SetActive(true);

      skillView.onSelect = OnSelect;
      skillView.Init(detailData, iconAsset, OnTapCharacter);
    }
    else
    {
      titleLabel.text = Localization.Get("ENCYCLOPEDIA_ABILITY");

      this.skillView.gameObject.SetActive(false);
      this.abilityView.gameObject.SetActive(true);

      this.abilityView.Init(detailData, iconAsset, itemAsset, OnTapCharacter, OnTapBook);
    }

    skillInfo.Init(detailData.master);
    skillInfo.onClick = OnClickSkillInfo;

    SceneManager.instance.HideLoading();
    if(this.bootParam.parent != null)
    {
      this.bootParam.parent.OnOpenPopup();
    }
  }

  public void OnSelect(SkillInfo skill)
  {
    var param = new SkillDetail.BootParam();
    param.skillId = skill.data.id;
    param.parent = bootParam.parent;
    // SwapCurrentScene replaces this scene instead of stacking a new one. The parent is copied
    // forward so Return still reports to the original opener.
    SceneManager.instance.SwapCurrentScene(SceneId.SkillDetail, param);
  }

  void OnTapCharacter(CharacterIconBase icon)
  {
    var param = new CharacterDetailData.BootParam();
    param.mid = icon.data.mid;
    param.isMaster = true;
    param.onTapSkillDetail = OnTapSkillDetail;
    SceneManager.instance.AddScene(SceneId.CharacterDetail, param);
  }

  void OnTapBook(CharacterIconBase icon)
  {
    SceneManager.instance.AddScene(SceneId.SkillBookDetail, new SkillBookDetail.Param(icon.data.skillid, 
                                                                                      this,
                                                                                      isMaster: true,
                                                                                      reenter: true));
  }

  void OnTapSkillDetail(int skid)
  {
    var param = new SkillDetail.BootParam();
    param.skillId = skid;
    param.parent = bootParam.parent;

    // The open CharacterDetail and this SkillDetail are both removed and one new SkillDetail takes
    // their place, so following a skill link from a character does not add scenes.
    var removeScenes = new List<SceneId>() 
    {
      SceneId.CharacterDetail,
      SceneId.SkillDetail,
    };  
    SceneManager.instance.SwapScene(removeScenes, SceneId.SkillDetail, param);
  }
  
  /// <summary>
  /// While a popup opened with this as parent is showing, the main panel is hidden; OnClosePopup
  /// shows it again.
  /// </summary>
  override public void OnOpenPopup()
  {
    this.main.gameObject.SetActive(false);
  }
  override public void OnClosePopup()
  {
    this.main.gameObject.SetActive(true);
  }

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


  /// <summary>
  /// スキルアイコンが押されたときの処理
  /// </summary>
  void OnClickSkillInfo(SkillInfo info)
  {
    // Unlike OnTapBook, this opens SkillBookDetail with no parent and with isMaster false.
    var param = new SkillBookDetail.Param(info.data.id, null, false, true);
    SceneManager.instance.AddScene(SceneId.SkillBookDetail, param);
  }

}
