/*
 * A popup for using items during a guild battle. Show requests the item list; OnReceiveMember
 * groups the items into rows of two, queues their icons and the party's character icons on the
 * loader and starts the load; OnLoadAsset then fills the character icons and the scroll list.
 * Pressing an item with stock sends a use request, and a successful reply replaces the parent's
 * party data and closes the popup. Update shows each party member's cooldown as a slider, or the
 * ready indicator once it reaches 1, and onFinished receives "exit" on a failed request and an
 * empty string otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GuildBattle
{
public class GuildBattleItem : MonoBehaviour
{
    public delegate void OnFinished(object param);
    public OnFinished       onFinished;

    [SerializeField]
    private AssetBundleLoader   loader;
    [SerializeField]
    private UIScrollView        scrollView;
    [SerializeField]
    private UIScrollBar         slider;
    [SerializeField]
    private GameObject          itemPrefab;
    [SerializeField]
    private List<GuildBattle.CharaIconInfo> charIcons = new List<GuildBattle.CharaIconInfo>();

    private ItemIconAsset               itemAsset;
    private GuildBattle                 parent;
    private CharacterIconAsset          iconAsset;
    /// <summary>
    /// Rows for the scroll list, each holding up to two items in the server's order.
    /// </summary>
    private List<List<ItemInfo>>       contents = new List<List<ItemInfo>>();
    /// <summary>
    /// Last item sent in a use request.
    /// </summary>
    private UseItem                     useItem;
    /// <summary>
    /// Last half-second tick handled by Update.
    /// </summary>
    private long                        lastUpdateCTime;

    public void Show(GuildBattle parent, OnFinished callback)
    {
        onFinished      = callback;
        this.parent     = parent;

        ProtocolService.DefaultService _method  = new ProtocolService.DefaultService();
        _method.url                             = "guildbattle/item/";
        _method.onRecieveResponse               += OnReceiveMember;
        _method.isLoading                       = false;

        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        ProtocolManager.Request(_method);
    }

    private void OnReceiveMember(ProtocolService.ProtocolServiceBase service)
    {
        BattleItem _bdata = new BattleItem(service.responseObject.param);
        // On failure the overlay is hidden here because no asset load follows.
        if (_bdata.rcode != 0)
        {
            MonoSingleton<SceneManager>.instance.HideLoading();
            if (onFinished != null)
                onFinished("exit");
            return;
        }

        // The icon asset helpers are created once and reused; loader.Clear drops the previous
        // queue before new ids are added.
        if (itemAsset == null)
            itemAsset = new ItemIconAsset(loader);
        loader.Clear();
        contents.Clear();
        List<ItemInfo> _item = null;
        foreach (ItemInfo _i in _bdata.items)
        {
            itemAsset.AddLoadMasterId(_i.category, _i.type, _i.mid);
            if (_item == null)
                _item = new List<ItemInfo>();
            _item.Add(_i);
            // E.g. 5 items become rows [2, 2, 1]: every second item closes a row and the leftover
            // row is added after the loop.
            if (_item.Count >= 2)
            {
                contents.Add(_item);
                _item = null;
            }
        }
        if (_item != null)
            contents.Add(_item);

        if (iconAsset == null)
            iconAsset = new CharacterIconAsset(loader);
        foreach (var _c in parent.entryData.chara)
        {
            // Characters with master id 0 are skipped; Update likewise hides both cooldown
            // indicators for such slots.
            if (_c.mid != 0)
                iconAsset.AddLoadMasterId(_c.mid);
        }
        loader.Load(true);
    }

    public void OnLoadAsset()
    {
        MonoSingleton<SceneManager>.instance.HideLoading();
        gameObject.SetActive(true);
        int _idx;
        for (_idx = 0; _idx < charIcons.Count; _idx++)
        {
            // Icon slots beyond the party size are initialised with null data.
            if (_idx < parent.entryData.chara.Count)
                charIcons[_idx].icon.Init(parent.entryData.chara[_idx], iconAsset);
            else
                charIcons[_idx].icon.Init(null, iconAsset);
        }

        UIScrollContent _content = scrollView.GetComponent<UIScrollContent>();
        _content.ResetAll();
        scrollView.restrictWithinPanel = true;
        _content.onInitializeItem = OnInitializeItem;
        _content.minIndex = 0;
        // With no rows maxIndex becomes -1 and the loop below adds no children.
        _content.maxIndex = contents.Count - 1;
        // At most 16 row objects are created, e.g. 40 rows still create 16, each filled here with
        // rows 0 to 15; other rows reach them only through OnInitializeItem, registered above as
        // onInitializeItem.
        int _itemmax = Math.Min(contents.Count, 16);
        for (int _i = 0; _i < _itemmax; _i++)
        {
            GameObject _item = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
            var _ci = _item.GetComponent<UseItemContainer>();
            _ci.asset = itemAsset;
            _ci.onPressButton = OnPressButton;
            OnInitializeItem(_item, 0, _i);
        }
        _content.SortBasedOnScrollMovement();
        scrollView.ResetPosition();
        slider.value = 0;
    }

    /// <summary>
    /// realIdx is the row index into contents and must lie between minIndex and maxIndex; wrapIdx
    /// is not used.
    /// </summary>
    public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
    {
        var _ui = obj.GetComponent<UseItemContainer>();
        _ui.data = contents[realIdx];
    }

    private void OnPressButton(UseItem item)
    {
        // Items with no stock do nothing and send no request.
        if (item.data.num > 0)
        {
            useItem = item;

            ProtocolService.DefaultService _method = new ProtocolService.DefaultService();
            _method.url = "guildbattle/item/use/";
            _method.onRecieveResponse += OnReceiveItemUse;
            // The category enum is sent as its integer value.
            _method.request.param.Add("category", ((int)item.data.category).ToString());
            _method.request.param.Add("type", item.data.type.ToString());
            _method.request.param.Add("mid", item.data.mid.ToString());
            _method.isLoading = false;

            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
            ProtocolManager.Request(_method);
        }
    }

    private void OnReceiveItemUse(ProtocolService.ProtocolServiceBase service)
    {
        MonoSingleton<SceneManager>.instance.HideLoading();
        BattleItemUse _data = new BattleItemUse(service.responseObject.param);
        if (_data.rcode == 0)
        {
            // The reply's party replaces the parent's, so Update reads the new cooldowns on its
            // next tick.
            parent.guildStatus.party = _data.party;
            OnClose();
        }
        else
        {
            // A failed use closes with "exit" rather than an empty string.
            gameObject.SetActive(false);
            if (onFinished != null)
                onFinished("exit");
        }
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
        if (onFinished != null)
            onFinished(string.Empty);
    }

    private void Update()
    {
        // Nothing is drawn until Show has set the parent and the parent has a status.
        if (parent == null || parent.guildStatus == null)
            return;
        GuildBattle.CharaIconInfo _info;
        GuildStatus _status = parent.guildStatus;
        // Time.time doubled and truncated changes every 0.5 s, so icons refresh at most twice per
        // second.
        long _frame = (long)(Time.time * 2);
        if (lastUpdateCTime == _frame)
            return;
        lastUpdateCTime = _frame;

        for (int _idx = 0; _idx < charIcons.Count; _idx++)
        {
            // Icon slots with no matching party entry are left as they were.
            if (_idx >= _status.party.Count)
                continue;
            PartyInfo _party = _status.party[_idx];
            _info = charIcons[_idx];
            if (_info.icon.data.mid != 0)
            {
                float _cool = _party.cooltime;
                // E.g. cooltime 0.4 shows the slider at 0.4; 1.0 or more swaps the slider for the
                // ready indicator, calling SetActive only when the state changes.
                if (_cool >= 1.0f)
                {
                    // 必殺技発動可能
                    if (!_info.battle.gameObject.activeSelf)
                    {
                        _info.battle.gameObject.SetActive(true);
                        _info.slider.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (!_info.slider.gameObject.activeSelf)
                    {
                        _info.battle.gameObject.SetActive(false);
                        _info.slider.gameObject.SetActive(true);
                    }
                    _info.slider.value = _cool;
                }
            }
            else
            {
                // Slots with master id 0 show neither indicator.
                if (_info.battle.gameObject.activeSelf)
                    _info.battle.gameObject.SetActive(false);
                if (_info.slider.gameObject.activeSelf)
                    _info.slider.gameObject.SetActive(false);
            }
        }
    }
}
}
