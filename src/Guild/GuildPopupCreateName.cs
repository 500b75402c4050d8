/*
 * First step of guild creation, where the guild name is entered. The name is checked in order:
 * empty shows a fading inline warning, an NG word shows an alert, and more than 8 characters shows
 * an alert. Only a name that passes all three hides the popup and lets the parent continue.
 * `isWarn` blocks further submits until the warning has faded back.
 */
using UnityEngine;

namespace Guild
{
  public class GuildPopupCreateName : GuildPopup
  {
    [SerializeField]
    private UIInputEx guildName;
    [SerializeField]
    private TweenAlpha warning;
    [SerializeField]
    private UILabel warnLabel;
    private GuildEntry parent;
    private bool isWarn;

    public TweenPosition TweenPosition
    {
      get
      {
        return this.gameObject.GetComponent<TweenPosition>();
      }
    }

    public void Show(GuildEntry parent)
    {
      this.parent = parent;
      this.gameObject.SetActive(true);
    }

    public string GetGuildName()
    {
      return this.guildName.value;
    }

    public void OnClickPopupCreatePolicy()
    {
      // Ignores taps while the empty-name warning is still on screen.
      if (this.isWarn)
        return;
      if (!string.IsNullOrEmpty(this.guildName.value))
      {
        if (MonoSingleton<DataManager>.instance.FindNGWord(this.guildName.value))
        {
          Alert.cautionDesc = Localization.Get("CMN_CANT_SET_NG_WORD");
          MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
        }
        else if (8 < this.guildName.value.Length)
        {
          Alert.cautionDesc = Localization.Get("GLD_NAME_WITHIN");
          MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
        }
        else
        {
          this.gameObject.SetActive(false);
          this.parent.OnReceivePopupCreatePolicy();
        }
      }
      else
      {
        this.isWarn = true;
        this.warnLabel.text = Localization.Get("GLD_NAME_NOTHING2");
        this.warning.gameObject.SetActive(true);
        this.warning.ResetToBeginning();
        this.warning.PlayForward();
      }
    }

    /// <summary>
    /// Runs at the end of both tween directions. After the forward play (`isWarn` true) it waits
    /// 0.5 s and reverses. After the reverse (`isWarn` false) it hides the warning.
    /// </summary>
    public void OnFinishTween()
    {
      if (this.isWarn)
        this.Invoke("OnHideWarn", 0.5f);
      else
        this.warning.gameObject.SetActive(false);
    }

    public void OnHideWarn()
    {
      this.warning.PlayReverse();
      this.isWarn = false;
    }

    /// <summary>
    /// Hides the base OnClickCancel rather than overriding it.
    /// </summary>
    public void OnClickCancel()
    {
      this.gameObject.SetActive(false);
      this.parent.ClosePopup();
    }
  }
}
