/*
 * A popup that shows one guild's battle details. Show stores the close callback, icon and main
 * panel, then requests the guild by id; OnReceiveGuild parses the reply into guildData, fills the
 * name, icon, chain, head count, score and per-attribute MP sliders, and picks the active-effect
 * or no-effect panel. Update then counts the effect down and swaps back to the no-effect panel
 * when it runs out. The close callback receives "exit" on a failed request, an empty string on a
 * plain close, and the miracle popup's non-empty result otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GuildBattle
{
public class GuildBattleDetail : MonoBehaviour
{
    public delegate void OnClose(object obj);
    public OnClose onClose;

    [System.Serializable]
    public class MPInfo
    {
        public UISlider slider;
        public UILabel  label;
    }

    [SerializeField]
    public UILabel          guildName;
    [SerializeField]
    public SpineUtility     guildIcon;
	[SerializeField]
    public UILabel          chainLabel;
    [SerializeField]
    public UILabel          countLabel;
    [SerializeField]
    public UILabel          scoreLabel;

    [SerializeField]
    public GameObject       enablePanel;
    [SerializeField]
    public GameObject       disablePanel;
    [SerializeField]
    public Commons.LongTap  execButton;
    [SerializeField]
    public UILabel          efnameLabel;
    [SerializeField]
    public UILabel          efdescLabel;
    [SerializeField]
    public UILabel          remainLabel;

    [SerializeField]
    private GuildBattleMember memberPopup;
    [SerializeField]
    private GuildBattleMiracle miraclePopup;

    [SerializeField]
    private List<MPInfo> mpinfo = new List<MPInfo>();

    private GuildIcon               icon;
    private BattleGuild             guildData;
    private GuildBattle             mainPanel;
    /// <summary>
    /// Last fifth-of-a-second tick at which the remain label was refreshed.
    /// </summary>
    private long                    lastUpdateReamin;

    public void Show(OnClose callback, GuildIcon icon, GuildBattle main)
    {
        onClose			= callback;
        this.icon       = icon;
        mainPanel       = main;

        // The loading overlay shown below is hidden in OnReceiveGuild once the reply arrives.
        ProtocolService.DefaultService _method	= new ProtocolService.DefaultService();
        _method.url                             = "guildbattle/guild/";
        _method.onRecieveResponse               += OnReceiveGuild;
        _method.request.param.Add("gid",        icon.gid.ToString());
        _method.isLoading                       = false;

        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        ProtocolManager.Request(_method);
    }

    private void OnReceiveGuild(ProtocolService.ProtocolServiceBase service)
    {
        MonoSingleton<SceneManager>.instance.HideLoading();
        guildData = new BattleGuild(service.responseObject.param);
        // On a non-zero return code the popup is not activated here; the caller just gets "exit".
        if (guildData.rcode != 0)
        {
            if (onClose != null)
                onClose("exit");
            return;
        }
        gameObject.SetActive(true);
        guildName.text = icon.name;
        guildIcon.Create(icon.asset, string.Empty);
        guildIcon.SetAnimation(icon.animName, true);
        // E.g. chain 3 shows "3CHAIN!"; zero or less leaves the label empty.
        chainLabel.text = guildData.chain <= 0 ? string.Empty : (guildData.chain.ToString() + "CHAIN!");
        countLabel.text = guildData.entries.ToString() + Localization.Get("CMN_HEADCOUNT_UNIT");
        scoreLabel.text = guildData.point.ToString("#,0") + "pt";
        foreach (var _m in mpinfo)
        {
            int _attr = int.Parse(_m.slider.name);
            long _mp;
            if (guildData.mps.TryGetValue(_attr, out _mp))
            {
                // E.g. 2500 of a 10000 cap fills a quarter; Clamp01 keeps values above the cap at
                // a full slider.
                _m.slider.value = Mathf.Clamp01((float)_mp / guildData.maxmp);
                _m.label.text = _mp.ToString();
            }
            else
            {
                _m.slider.value = 0;
                _m.label.text = "0";
            }
        }

        // While an effect is active the exec button stays disabled; Update re-enables it when the
        // effect expires.
        if (guildData.efid != 0)
        {
            enablePanel.gameObject.SetActive(true);
            disablePanel.gameObject.SetActive(false);
            efnameLabel.text = guildData.efname;
            efdescLabel.text = guildData.efdesc;
            execButton.isEnabled = false;
        }
        else
        {
            enablePanel.gameObject.SetActive(false);
            disablePanel.gameObject.SetActive(true);
            execButton.isEnabled = true;
        }
    }

    private void Update()
    {
        if (guildData == null || guildData.efid == 0)
            return;
        // Time.time times 5, truncated, changes every 0.2 s, so the label is rebuilt at most five
        // times per second.
        long _frame = (long)(Time.time * 5);
        if (lastUpdateReamin == _frame)
            return;
        lastUpdateReamin = _frame;
        float _remain = guildData.GetEffectRemain();
        if (_remain > 0)
        {
            // Only the largest non-zero unit is shown: e.g. 5400 s is 1 h 30 min, so the hours
            // format gets 1; under an hour it shows minutes and seconds.
            TimeSpan _t = TimeSpan.FromSeconds(_remain);
            if (_t.Days > 0)
                remainLabel.text = Localization.Format("CMN_REMAIN2_DAYS_FORMAT", _t.Days);
            else if (_t.Hours > 0)
                remainLabel.text = Localization.Format("CMN_REMAIN2_HOURS_FORMAT", _t.Hours);
            else
                remainLabel.text = Localization.Format("CMN_REMAIN2_TIME_FORMAT", _t.Minutes, _t.Seconds);
        }
        else if (enablePanel.activeSelf)
        {
            // Runs once on expiry: after the swap enablePanel is inactive, so later frames skip
            // this branch.
            enablePanel.gameObject.SetActive(false);
            disablePanel.gameObject.SetActive(true);
            execButton.isEnabled = true;
        }
    }
    public void OnPressMember()
    {
        memberPopup.Show(null);
    }

    public void OnPressSelect()
    {
        miraclePopup.Show(OnCloseMiracle, mainPanel, guildData);
    }
    /// <summary>
    /// An empty result from the miracle popup leaves this popup open; any other result hides it and
    /// is forwarded to onClose.
    /// </summary>
    private void OnCloseMiracle(object obj)
    {
        string _result = obj.ToString();
        if (!string.IsNullOrEmpty(_result))
        {
            gameObject.SetActive(false);
            if (onClose != null)
                onClose(_result);
        }
    }

    /// <summary>
    /// Only a button named "close" is handled; it hides the popup and reports an empty string.
    /// </summary>
    public void OnPressButton(GameObject go)
    {
        switch (go.name)
        {
        case "close":
            gameObject.SetActive(false);
            if (onClose != null)
                onClose(string.Empty);
            break;
        }
    }
}
}
