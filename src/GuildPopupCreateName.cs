/*
 * First guild creation step: reads the guild name and checks it before the parent moves to the
 * policy step. An empty name plays a warning tween that blocks further clicks until it has faded
 * back; banned words and names over 8 characters open an alert scene instead.
 */
using UnityEngine;

public class GuildPopupCreateName : GuildPopup
{
    [SerializeField]
    private UIInputEx guildName;

    [SerializeField]
    private TweenAlpha warning;

    [SerializeField]
    private UILabel warnLabel;

    private GuildEntry parent;

    /// <summary>
    /// True from the moment the warning starts until OnHideWarn; while set, the next button does
    /// nothing.
    /// </summary>
    private bool isWarn;

    public TweenPosition TweenPosition => base.gameObject.GetComponent<TweenPosition>();

    public void Show(GuildEntry parent)
    {
        this.parent = parent;
        base.gameObject.SetActive(value: true);
    }

    public string GetGuildName()
    {
        return guildName.value;
    }

    public void OnClickPopupCreatePolicy()
    {
        if (isWarn)
        {
            return;
        }
        // Checks run in order: empty, banned word, then length. A 9-character name passes the word
        // check and gets the 8-character alert; Length counts UTF-16 units.
        if (!string.IsNullOrEmpty(guildName.value))
        {
            if (MonoSingleton<DataManager>.instance.FindNGWord(guildName.value))
            {
                Alert.cautionDesc = "　不適切な文言があるため、" + System.Environment.NewLine + "設定できません";
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
            }
            else if (guildName.value.Length > 8)
            {
                Alert.cautionDesc = "8文字以内に修正してください。";
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
            }
            else
            {
                base.gameObject.SetActive(value: false);
                parent.OnReceivePopupCreatePolicy();
            }
        }
        else
        {
            isWarn = true;
            warnLabel.text = "名前が入力されていません！";
            warning.gameObject.SetActive(value: true);
            warning.ResetToBeginning();
            warning.PlayForward();
        }
    }

    /// <summary>
    /// After the forward tween, isWarn is true, so the warning is reversed after 0.5 s. After the
    /// reverse, OnHideWarn has cleared isWarn, so the warning object is hidden.
    /// </summary>
    public void OnFinishTween()
    {
        if (isWarn)
        {
            // Invoke finds the method by its name string.
            Invoke("OnHideWarn", 0.5f);
        }
        else
        {
            warning.gameObject.SetActive(value: false);
        }
    }

    public void OnHideWarn()
    {
        warning.PlayReverse();
        isWarn = false;
    }

    public void OnClickCancel()
    {
        base.gameObject.SetActive(value: false);
        parent.ClosePopup();
    }
}
