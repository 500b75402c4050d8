/*
 * Second step of guild creation, where four policies are picked from drop-down lists. Awake fills
 * each list from the matching GuildPolicyData text list and selects its first entry. The parent
 * reads each choice either as display text or as its index in the list. Confirm hides the popup
 * and passes control back to the parent, as Cancel does.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Guild
{
  public class GuildPopupCreatePolicy : GuildPopup
  {
    [SerializeField]
    private UIScrollablePopupList popupListPolicyParam;
    [SerializeField]
    private UIScrollablePopupList popupListPolicyBattle;
    [SerializeField]
    private UIScrollablePopupList popupListPolicyTens;
    [SerializeField]
    private UIScrollablePopupList popupListPolicyChat;
    private GuildEntry parent;

    public TweenPosition TweenPosition
    {
      get
      {
        return this.gameObject.GetComponent<TweenPosition>();
      }
    }

    /// <summary>
    /// Each source list must be non-empty, because `list[0]` throws otherwise.
    /// </summary>
    private void Awake()
    {
      List<string> list1 = new List<string>();
      using (List<LocalizeText>.Enumerator enumerator = GuildData.GuildPolicyData.policyParamText.GetEnumerator())
      {
        while (enumerator.MoveNext())
          list1.Add(enumerator.Current.ToString());
      }
      this.popupListPolicyParam.items = list1;
      this.popupListPolicyParam.value = list1[0];
      List<string> list2 = new List<string>();
      using (List<LocalizeText>.Enumerator enumerator = GuildData.GuildPolicyData.policyBattleText.GetEnumerator())
      {
        while (enumerator.MoveNext())
          list2.Add(enumerator.Current.ToString());
      }
      this.popupListPolicyBattle.items = list2;
      this.popupListPolicyBattle.value = list2[0];
      List<string> list3 = new List<string>();
      using (List<LocalizeText>.Enumerator enumerator = GuildData.GuildPolicyData.policyTensText.GetEnumerator())
      {
        while (enumerator.MoveNext())
          list3.Add(enumerator.Current.ToString());
      }
      this.popupListPolicyTens.items = list3;
      this.popupListPolicyTens.value = list3[0];
      List<string> list4 = new List<string>();
      using (List<LocalizeText>.Enumerator enumerator = GuildData.GuildPolicyData.policyChatText.GetEnumerator())
      {
        while (enumerator.MoveNext())
          list4.Add(enumerator.Current.ToString());
      }
      this.popupListPolicyChat.items = list4;
      this.popupListPolicyChat.value = list4[0];
    }

    public void Show(GuildEntry parent)
    {
      this.parent = parent;
      this.gameObject.SetActive(true);
    }

    public void OnClickPopupCreateConfirm()
    {
      this.gameObject.SetActive(false);
      this.parent.OnReceivePopupCreateConfirm();
    }

    /// <summary>
    /// Returns the index of the first item equal to the selected text. For example, items
    /// ["A","B","C"] with "B" selected give 1. An empty selection gives 0, and a value not in the
    /// list gives the item count.
    /// </summary>
    public int GetPolicyParamValue()
    {
      int num = 0;
      string str = this.popupListPolicyParam.value;
      if (!string.IsNullOrEmpty(str))
      {
        using (List<string>.Enumerator enumerator = this.popupListPolicyParam.items.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            if (str == enumerator.Current)
              break;
            ++num;
          }
        }
      }
      return num;
    }

    public string GetPolicyParamStr()
    {
      return this.popupListPolicyParam.value;
    }

    /// <summary>
    /// Uses the same index lookup as GetPolicyParamValue, applied to the battle list.
    /// </summary>
    public int GetPolicyBattleValue()
    {
      int num = 0;
      string str = this.popupListPolicyBattle.value;
      if (!string.IsNullOrEmpty(str))
      {
        using (List<string>.Enumerator enumerator = this.popupListPolicyBattle.items.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            if (str == enumerator.Current)
              break;
            ++num;
          }
        }
      }
      return num;
    }

    public string GetPolicyBattleStr()
    {
      return this.popupListPolicyBattle.value;
    }

    /// <summary>
    /// Uses the same index lookup, applied to the list stored in `popupListPolicyTens`.
    /// </summary>
    public int GetPolicyTensionValue()
    {
      int num = 0;
      string str = this.popupListPolicyTens.value;
      if (!string.IsNullOrEmpty(str))
      {
        using (List<string>.Enumerator enumerator = this.popupListPolicyTens.items.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            if (str == enumerator.Current)
              break;
            ++num;
          }
        }
      }
      return num;
    }

    public string GetPolicyTensionStr()
    {
      return this.popupListPolicyTens.value;
    }

    /// <summary>
    /// Uses the same index lookup, applied to the chat list.
    /// </summary>
    public int GetPolicyChatValue()
    {
      int num = 0;
      string str = this.popupListPolicyChat.value;
      if (!string.IsNullOrEmpty(str))
      {
        using (List<string>.Enumerator enumerator = this.popupListPolicyChat.items.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            if (str == enumerator.Current)
              break;
            ++num;
          }
        }
      }
      return num;
    }

    public string GetPolicyChatStr()
    {
      return this.popupListPolicyChat.value;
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
