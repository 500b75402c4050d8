/*
 * Base for battle-ending screens: a subclass queues its assets, loads them and plays its
 * animation, then calls OnFinish, which runs the stored onFinish callback if one is set.
 */
using UnityEngine;
using UniRx;

public abstract class BattleEnding : MonoBehaviour
{
	public delegate void OnFinishDelegate();
	public OnFinishDelegate onFinish;

	public abstract void AddAssets(BattleData.BattleDirection direct, AssetBundleLoader loader);
	public abstract void LoadAssets(AssetBundleLoader loader);
	public abstract void StartAnimation(OnFinishDelegate onFinish, bool isRec, bool autoSkip);

	protected void OnFinish()
	{
		if (onFinish != null)
			onFinish();
	}
}
