/*
 * A MonoBehaviour base holding a StoryBook; each virtual hook does nothing by default, with
 * CreateRequest returning null and OnReceive and OnClose returning false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ストーリー用周りのサンプルクラス。
public class StoryBookView : MonoBehaviour {
	public StoryBook storyBook;

	/// <summary>
	/// Still serialized, but hidden from the Inspector.
	/// </summary>
	[HideInInspector]public string viewTitle;
	public virtual ProtocolService.DefaultService CreateRequest() { return null; }
	public virtual bool OnReceive(AssetBundleLoader loader, IDictionary<string, System.Object> data) { return false; }
	public virtual void OnLoadAsset(AssetBundleLoader loader) {}
	public virtual void OnActive() {}
	public virtual bool OnClose() { return false; }
}
