/*
 * Base for battle-start effects: Init registers assets, LoadAssets builds them, and Play stores
 * the callback that OnFinish runs when the effect ends.
 */
using UnityEngine;

public abstract class StartEffect : MonoBehaviour {

	public delegate void OnEventDelegate();

	public OnEventDelegate onFinish;

	public virtual bool isPlaying { get { return false; } }

	public abstract void Init(BattleData.BattleDirection direction, AssetBundleLoader loader);
	public abstract void LoadAssets(AssetBundleLoader loader);
	public abstract void Play(OnEventDelegate onFinish);
	public abstract void Stop ();

	protected virtual void OnFinish()
	{
		// A null callback is skipped, so finishing without a listener does nothing.
		if(onFinish != null) {
			onFinish();
		}
	}
}
