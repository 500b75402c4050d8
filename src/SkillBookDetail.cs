/*
 * Shows one skill's detail scene. OnStartScene takes a Param, asks the server for the skill's
 * detail and parses it into SkillDetailData. It then queues the character icon, and when the asset
 * loader finishes it fills the icon, sprites, name, attribute text, tag buttons and description.
 * The lock button flips the skill's lock through a second request, redraws the lock sprites and
 * tells the parent. Other buttons open the collection view, show the reward popup for the tid, or
 * close the scene. detailData stays null until the first response arrives, so these buttons need
 * that data first.
 */
using Alchemy;
using Commons;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkillBookDetail : MonoBehaviour
{
    [SerializeField]
    private AssetBundleLoader loader;

    [SerializeField]
    private GameObject main;

    [SerializeField]
    private CharacterIconBase icon;

    [SerializeField]
    private UISprite bgSprite;

    [SerializeField]
    private UISprite typeSprite;

    [SerializeField]
    private UISprite rareSprite;

    [SerializeField]
    private UISprite attrSprite;

    [SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    private UILabel attrLabel;

    [SerializeField]
    private UIScrollView scrollView;

    [SerializeField]
    private UILabel descLabel;

    [SerializeField]
    private UIScrollView tagScrollView;

    [SerializeField]
    private UITable tagTable;

    [SerializeField]
    private GameObject tagButtonPrefab;

    [SerializeField]
    private UISprite lockBase;

    [SerializeField]
    private UISprite lockMark;

    [SerializeField]
    private GameObject buttonPanel;

    [SerializeField]
    private GameObject alchemyInfoButton;

    [SerializeField]
    private AlchemyRewardPopup rewardPopup;

    private CharacterIconAsset charaAsset;

    private SkillDetailData detailData;

    private Param param;

    /// <summary>
    /// The main panel stays hidden until the loader finishes; the icon asset helper is created
    /// once, on the scene's loader.
    /// </summary>
    private void Awake()
    {
        main.gameObject.SetActive(false);
        if (charaAsset == null)
        {
            charaAsset = new CharacterIconAsset(loader);
        }
    }

    private void OnStartScene(object obj)
    {
        // Anything that is not a Param closes the scene at once.
        param = (obj as Param);
        if (param != null)
        {
            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "card/skilldetail/";
            service.request.param.Add("skillid", param.skillid);
            service.onRecieveResponse += delegate (ProtocolService.ProtocolServiceBase response)
            {
                detailData = new SkillDetailData(response.responseObject.param);
                // A mid of 0 means there is no character icon to load.
                if (detailData.mid != 0L)
                {
                    charaAsset.AddLoadMasterId(detailData.mid);
                }
                SetLockState();
                // Handlers left from earlier loads are cleared, so only this one runs when loading
                // ends.
                loader.onLoad.Clear();
                loader.onLoad.Add(new EventDelegate(delegate
                {
                    MonoSingleton<SceneManager>.instance.HideLoading();
                    main.gameObject.SetActive(true);
                    // Without master data (skill id 0 or not found), only the lock and button
                    // visibility below are set, but the panel is still shown.
                    if (detailData.master != null)
                    {
                        CharacterIconBase.Data data = new CharacterIconBase.Data
                        {
                            mid = detailData.mid,
                            attr = (int)detailData.master.attr,
                            rare = (int)detailData.master.rare
                        };
                        if (data.mid != 0L)
                        {
                            icon.gameObject.SetActive(true);
                            icon.Init(data, charaAsset);
                        }
                        else
                        {
                            icon.gameObject.SetActive(false);
                        }
                        CommonAtlasSprite.AttrInfo attrInfo = CommonAtlasSprite.GetAttrInfo(detailData.master.attr);
                        bgSprite.color = attrInfo.col;
                        rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(detailData.master.rare);
                        attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName(detailData.master.attr);
                        nameLabel.text = detailData.master.name;
                        // Each color channel is formatted as two hex digits, and the joined code
                        // is passed with the attribute name to the localized format.
                        attrLabel.text = Localization.Format("CMPS_ATTR_COLOR_TAG_FORMAT", $"{attrInfo.col.r:x2}{attrInfo.col.g:x2}{attrInfo.col.b:x2}", attrInfo.name);
                        tagTable.transform.DestroyChildren();
                        string text = detailData.master.GetInfoStringForDetail();
                        // Keeps the skill tags whose id appears in the skill's tag id list.
                        IEnumerable<MasterData.SkillTag> enumerable = from tag in MonoSingleton<DataManager>.instance.GetSkillTags()
                                                           where Array.IndexOf(detailData.master.tagIdList, tag.id) != -1
                                                           select tag;
                        foreach (MasterData.SkillTag item in enumerable)
                        {
                            tagTable.gameObject.AddChild(tagButtonPrefab).GetComponent<SkillInfoTagButton>().Init(item);
                        }
                        // Names are colored longest first; for example, with tags "Fire Wall" and
                        // "Fire", doing "Fire" first would split "Fire Wall" so it no longer
                        // matches.
                        foreach (MasterData.SkillTag item2 in from tag in enumerable
                                                   orderby tag.name.Length descending
                                                   select tag)
                        {
                            // Each occurrence is wrapped in NGUI color markup, and "[-]" ends the
                            // color.
                            text = text.Replace(item2.name, $"[FF8E00]{item2.name}[-]");
                        }
                        descLabel.text = text;
                        scrollView.ResetPosition();
                        tagTable.Reposition();
                        tagScrollView.ResetPosition();
                        // Type 2 uses the ability header sprite and any other type uses the skill
                        // one; the sprite is then resized to its pixel size.
                        typeSprite.spriteName = ((detailData.master.type != 2) ? "common_skill_info_name" : "common_ability_info_name");
                        typeSprite.MakePixelPerfect();
                    }
                    // The lock control is shown only with a parent, outside master view, and when
                    // a character icon is visible.
                    lockBase.gameObject.SetActive(param.parent != null && !param.isMaster && icon.gameObject.activeSelf);
                    buttonPanel.SetActive(param.useButton);
                }));
                // The callback above runs when this load ends, which hides the loading display.
                loader.Load();
            };
            service.isLoading = false;
            // Loading is shown here and hidden only in the loader callback, not when the response
            // arrives.
            MonoSingleton<SceneManager>.instance.ShowLoading();
            ProtocolManager.Request(service);
        }
        else
        {
            OnPressClose();
        }
    }

    /// <summary>
    /// Sends the wanted lock state as "1" or "0"; the response replaces all of detailData, so the
    /// sprites and the parent follow what the server returns.
    /// </summary>
    private void SetLock(bool flock)
    {
        ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        service.url = "card/skilllock/";
        service.request.param.Add("skillid", detailData.skillid);
        service.request.param.Add("flock", flock ? "1" : "0");
        service.onRecieveResponse += delegate (ProtocolService.ProtocolServiceBase response)
        {
            MonoSingleton<SceneManager>.instance.HideLoading();
            detailData = new SkillDetailData(service.responseObject.param);
            SetLockState();
            if (param.parent != null)
            {
                // The parent gets the skill id and the lock state from the server.
                param.parent.OnChangeBookLockState(detailData.skillid, detailData.flock);
            }
        };
        service.isLoading = false;
        MonoSingleton<SceneManager>.instance.ShowLoading();
        ProtocolManager.Request(service);
    }

    private void SetLockState()
    {
        lockBase.spriteName = (detailData.flock ? "help_btn_bg" : "help_btn_bg_off");
        lockMark.spriteName = (detailData.flock ? "mark_lock" : "mark_lock_off");
    }

    public void OnPressLockButton()
    {
        // Asks for the opposite of the current lock state.
        SetLock(!detailData.flock);
    }

    public void OnPressCollection()
    {
        SkillDetail.BootParam obj = new SkillDetail.BootParam
        {
            skillId = detailData.skillid
        };
        // On reenter, this scene and any open skill detail are removed before a fresh skill detail
        // is added; otherwise the skill detail is added and this scene closes.
        if (param.reenter)
        {
            MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SkillBookDetail);
            MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SkillDetail);
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillDetail, obj);
        }
        else
        {
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillDetail, obj);
            OnPressClose();
        }
    }

    public void OnPressAlchemyInfo()
    {
        rewardPopup.Show(detailData.tid);
    }

    public void OnPressClose()
    {
        MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SkillBookDetail);
    }

    /// <summary>
    /// Start settings: the parent receives lock changes, isMaster hides the lock, reenter changes
    /// how the collection view opens, and useButton, which defaults to true, shows the button
    /// panel.
    /// </summary>
    internal class Param
    {
        internal int skillid;

        internal PopupParentInterface parent;

        internal bool isMaster;

        internal bool reenter;

        internal bool useButton = true;

        internal Param(int skillid, PopupParentInterface parent = null, bool isMaster = false, bool reenter = false)
        {
            this.skillid = skillid;
            this.parent = parent;
            this.isMaster = isMaster;
            this.reenter = reenter;
        }
    }

    /// <summary>
    /// Fields are parsed from the server dictionary through ToString, so numbers and strings both
    /// work. Missing keys leave zero or false, and a value that is not numeric makes the parse
    /// throw. Master data is looked up only for a skill id other than 0.
    /// </summary>
    private class SkillDetailData
    {
        internal long mid;

        internal int skillid;

        internal int num;

        internal bool flock;

        internal MasterData.Skill2 master;

        internal long tid;

        internal SkillDetailData(IDictionary<string, object> data)
        {
            object value;
            if (data.TryGetValue("mid", out value))
            {
                mid = long.Parse(value.ToString());
            }
            if (data.TryGetValue("skillid", out value))
            {
                skillid = int.Parse(value.ToString());
            }
            if (data.TryGetValue("num", out value))
            {
                num = int.Parse(value.ToString());
            }
            if (data.TryGetValue("flock", out value))
            {
                // Any nonzero value counts as locked.
                flock = (int.Parse(value.ToString()) != 0);
            }
            if (data.TryGetValue("tid", out value))
            {
                tid = long.Parse(value.ToString());
            }
            if (skillid != 0)
            {
                master = MonoSingleton<DataManager>.instance.GetSkill2(skillid);
            }
        }
    }
}
