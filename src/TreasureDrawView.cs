/*
 * Base class for the treasure draw views. OnReceiveResponse queues assets from the response, and
 * OnLoadAsset fills the UI once loading ends; both do nothing here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TreasureDrawView : MonoBehaviour
{
	public virtual void OnReceiveResponse(AssetBundleLoader loader, IDictionary<string, object> data)
	{

	}

	public virtual void OnLoadAsset(AssetBundleLoader loader)
	{

	}
}
