/*
 * Abstract base for a battle opening sequence: subclasses prepare it with Init and LoadAssets,
 * play it with StartAnimation, and call OnFinish to invoke the stored onFinish callback, which is
 * skipped when null.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BattleOpening : MonoBehaviour
{
	public delegate void OnEventDelegate();

	protected string groundId;

	public OnEventDelegate onFinish;

	public abstract void Init(Battle.BATTLETYPE type, BattleData.BattleDirection direct, AssetBundleLoader loader, Dictionary<long, Sprite> sprites, bool isNoName = false);

	public abstract void LoadAssets(AssetBundleLoader loader);

	public abstract void StartAnimation(Dictionary<long, Sprite> sprites, OnEventDelegate onFinish);

	public abstract void Stop();

	public abstract void Skip();

	protected void OnFinish()
	{
		if (onFinish != null)
		{
			onFinish();
		}
	}

	public void SetGround(string id)
	{
		groundId = id;
	}
}
