using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BookPopup : MonoBehaviour
{
	/// <summary>
	/// Looked up on every access, so this is null if the object has no TweenPosition.
	/// </summary>
	public TweenPosition Tween {
    get { return gameObject.GetComponent<TweenPosition>(); }
  }

  /// <summary>
  /// 通信レスポンスを受け取ったとき
  /// </summary>
  /// <returns><c>true</c> to 残す, <c>false</c> otherwise.</returns>
  public virtual bool OnReceive(AssetBundleLoader loader, IDictionary<string, object> data) {
    return false;
  }
  // Asset読込完了.
  public virtual void OnLoadAsset(AssetBundleLoader loader) {}

  /// <summary>
  /// ポップしてきたとき
  /// </summary>
  public virtual void OnActive() {}
}
