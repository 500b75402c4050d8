/*
 * Friend search row that sends a friend request for its user to "friend/appreq/", with friendtype
 * 2 when isBest is set and 1 otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendApplyItem : FriendItem
{
  public OnFriendOperation onApply;
  public OnFriendOperationError onApplyError;
  public bool isBest;

  public void OnApply()
  {
    RequestApply();
  }

  public void RequestApply()
  {
    ProtocolService.DefaultService request = new ProtocolService.DefaultService();
    request.url = "friend/appreq/";
    request.onRecieveResponse += OnReceiveSearch;
    request.request.param.Add("friendid", user.uid);
    request.request.param.Add("friendtype", isBest ? 2 : 1);
    ProtocolManager.Request(request);
  }

  public void OnReceiveSearch(ProtocolService.ProtocolServiceBase service)
  {
    IDictionary<string, object> dic = service.responseObject.param;

    object obj;
    int status = 0;

    // A response without "status" counts as 0, which calls onApply; any other status goes to
    // onApplyError together with the code.
    if (dic.TryGetValue("status", out obj))
      status = int.Parse(obj.ToString());

    if (status == 0)
    {
      if (onApply != null)
        onApply(user);
    }
    else
    {
      if (onApplyError != null)
        onApplyError(user, status);
    }
  }


}
