/*
 * Edits the pattern strings kept in PlayerPrefs, one for each button in btns, keyed by
 * UserPatternText_ and the button's list position. Show re-reads every slot and hides the edit and
 * result popups. Choosing a slot stores its index in setIndex and opens the editor.
 * OnRecordPattern checks the text, saves it, resets setIndex, reloads the slots and shows the
 * result popup.
 */
using UnityEngine;
using System.Collections.Generic;
using Commons;
using System;

public class GuildHomePatternStrSetting : MonoBehaviour
{
    [SerializeField] GameObject popupBase;
    [SerializeField] GameObject editPopup;
    [SerializeField] UIInputEx input;
    [SerializeField] TweenAlpha warnAlpha;
    [SerializeField] UILabel warnLabel;
    [SerializeField] GameObject resultPopup;
    [SerializeField] UILabel resultDesc;

    [SerializeField] List<GuildHomePatternStrBtn> btns = new List<GuildHomePatternStrBtn>();

    private bool isWarn;
    /// <summary>
    /// A value of -1 means no slot is chosen; OnRecordPattern then returns without saving.
    /// </summary>
    private int setIndex = -1;

    //------------------------------------
    //             外部から操作
    //------------------------------------
    public void Show()
    {
        // パターンを再読み込み
        ReloadPattern();

        popupBase.SetActive(false);
        editPopup.SetActive(false);
        resultPopup.SetActive(false);
        gameObject.SetActive(true);
    }

    public void ReloadPattern()
    {
        // Each button's index is its position in btns. OnRecordPattern saves under that index, so
        // reordering the list moves texts between buttons.
        int idx = 0;
        foreach (var btn in btns)
        {
            btn.Init(idx);
            ++idx;
        }
    }

    // 変更ボタン
    public void OnClickChangePatternStr(GuildHomePatternStrBtn btn)
    {
        setIndex = btn.index;
        popupBase.SetActive(true);
        editPopup.SetActive(true);
        input.value = btn.pattern;
    }

    // 登録を確定する
    public void OnRecordPattern()
    {
        if (setIndex < 0)
        {
            return;
        }

        // The limit is 12 UTF-16 characters; a 13-character text gets the alert and is not saved.
        if (input.value.Length > 12)
        {
            Alert.cautionDesc = "12文字以内に修正してください。";
            SceneManager.instance.AddScene(SceneId.Alert);
            return;
        }

        if (DataManager.instance.FindNGWord(input.value))
        {
            Alert.cautionDesc = "　不適切な文言があるため、" + Environment.NewLine + "発言できません";
            SceneManager.instance.AddScene(SceneId.Alert);
            return;
        }

        if (input.value == null)
        {
            input.value = string.Empty;
        }

        // テキスト記録
        PlayerPrefs.SetString(string.Format("UserPatternText_{0}", setIndex), input.value);
        // Resetting to -1 means a second confirm without choosing a slot again saves nothing.
        setIndex = -1;

        resultDesc.text = "登録しました。";
        // Reloading also updates each button's mask, so a slot saved with empty text becomes
        // masked.
        ReloadPattern();
        resultPopup.SetActive(true);
        editPopup.SetActive(false);
    }

    public void OnFinishTween()
    {
        if (isWarn)
        {
            Invoke("OnHideWarn", 0.5f);
        }
        else
        {
            warnAlpha.gameObject.SetActive(false);
        }
    }

    public void OnHideWarn()
    {
        warnAlpha.PlayReverse();
        isWarn = false;
    }

    public void OnCloseResultPopup()
    {
        resultPopup.SetActive(false);
        popupBase.SetActive(false);
    }

    public void OnCloseEditPopup()
    {
        editPopup.SetActive(false);
        popupBase.SetActive(false);
    }

    public void OnClickCancel()
    {
        gameObject.SetActive(false);
    }
}
