/*
 * Plays the "shinou" Spine animation as a battle-start effect, with a label showing the battle
 * count. Init queues the bundle on the loader and formats the label. LoadAssets builds the
 * skeleton from the same bundle path. Play shows the object and starts the animation; when it
 * completes, Stop hides the object before the finish callback runs.
 */
using UnityEngine;
using Spine;

/// <summary>
/// 戦闘開始エフェクトしぬー用のスクリプトです。
/// </summary>
public class StartEffectShinou : StartEffect {

	#region SerializeField
	[SerializeField]
	SpineUtility spine;
	[SerializeField]
	UILabel label;
	#endregion

	#region private member
	// ローディング画面のスパインアセット
	private SpineUtility.SpineAsset loadingSpineAsset;
	private bool _isPlaying = false;
	#endregion

	public override bool isPlaying { get { return _isPlaying; } }

	/// <summary>
	/// 初期化処理を行います。
	/// </summary>
	/// <param name="direction">バトル情報</param>
	/// <param name="loader">ローダー</param>
	public override void Init(BattleData.BattleDirection direction, AssetBundleLoader loader)
	{
		// ロード対象に登録しておく
		loader.Add("battle_start/shinou");

		label.text = Localization.Format("CMN_BATTLE_COUNT_FORMAT", direction.battle_index);
	}

	/// <summary>
	/// ローディング画面で使用するスパインを読み込みます。
	/// </summary>
	/// <param name="loader">AssetBundleLoaderクラス</param>
	public override void LoadAssets (AssetBundleLoader loader)
	{
		spine.sortingOrder = 1;

		// ローディング用のスパインを作成します
		spine.Create(
			SpineUtility.Load(
				new SpineUtility.SpineAssetDirect("battle_start/shinou", "skeleton"),
				loader
			)
		);
	}

	/// <summary>
	/// 再生します。
	/// </summary>
	/// <param name="onFinish">再生が終了した時のアクション</param>
	public override void Play(OnEventDelegate onFinish)
	{
		this.onFinish = onFinish;

		// プレハブを表示します。
		gameObject.SetActive(true);
		spine.gameObject.SetActive(true);

		// If there is no skeleton or no track comes back, control falls through to OnFinish at
		// once and _isPlaying stays false, so callers still get their callback.
		if (spine.skeletonAnimation.skeleton != null) {
			var track = spine.SetAnimation("shinou");

			if (track != null) {
				track.Complete += OnSpineComplete;

				_isPlaying = true;
				return;
			}
		}

		// 外部からスキップできるので、スパインのロードに失敗したら先に進める
		OnFinish();
	}

	private void OnSpineComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
		// Stop runs first, so the object is already hidden and isPlaying is false when the
		// callback fires.
		Stop();
		OnFinish();
	}

	/// <summary>
	/// 停止します。
	/// </summary>
	public override void Stop()
	{
		_isPlaying = false;
		gameObject.SetActive(false);
	}
}
