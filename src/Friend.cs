/*
 * Controls the friend scene: it holds the friend count, the limit and the pending-approval badge,
 * forwards tab changes to the chosen view, toggles the expand button and opens the limit-expansion
 * shop scene. A BootParam given at scene start can supply the callback kept in
 * callbackAcceptFriendApproval.
 */
using UnityEngine;

public class Friend : MonoBehaviour {
  public delegate void CallBackAcceptFriendApproval(int num);
  public CallBackAcceptFriendApproval callbackAcceptFriendApproval;

  public UILabel friendNum;
  public UILabel friendMax;
  [SerializeField] NoticeNumPrefab approvalNumPrefab;
  public GameObject extentionBtn;

  public int ExpandPrice;
  public int ExpandNum;

  public void OnStartScene(object param) {
    BootParam bootParam = param as BootParam;
    if( bootParam != null ){
      callbackAcceptFriendApproval = bootParam.del;
    }
  }

  public void OnClose() {
    MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Friend);
  }

  public class BootParam {
    public CallBackAcceptFriendApproval del;
  }

  /// <summary>
  /// The count lives only in the label text, so the getter parses it back and throws if the label
  /// holds anything but an integer. FriendMax works the same way.
  /// </summary>
  public int FriendNum
  {
    get
    {
      return int.Parse(friendNum.text);
    }
    set
    {
      friendNum.text = value.ToString();
    }
  }

  public int FriendMax
  {
    get
    {
      return int.Parse(friendMax.text);
    }
    set
    {
      friendMax.text = value.ToString();
    }
  }

  public int ApprovalNum{
    get{
      return approvalNumPrefab.Num;
    }
    set{
      approvalNumPrefab.Init(value);
    }
  }

  public void OnTabChange(UIToggle dispatcher, FriendView targetView)
  {
    targetView.OnValueChange(dispatcher);
  }

  public void SetActiveExtention(bool enable) {
    extentionBtn.SetActive(enable);
  }

  public void OnTapExpandFriendMaxPopup()
  {
    MonoSingleton<SceneManager>.instance.AddScene(SceneId.ShopExpandLimit, new ShopExpandLimit.BootParam() {
      targetOnly = ShopExpandLimit.ExpandTarget.FRIEND,
      onFinishExpand = (ShopData.ShopExpandLimitData data) =>
      {
        // After an expansion, the friend limit from the shop result replaces the shown maximum.
        this.FriendMax = data.friend_limit;
      }
    });
  }
}
