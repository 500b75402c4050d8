/*
 * Plays the end-of-battle result effect, then hands off to the ranking ending, and finally calls
 * onFinished. Callers use AddAssets to pick and queue the asset, LoadAssets once the loader holds
 * it, and then StartAnimation. Completion can come from a spine event, the in-animation's
 * Complete, a touch or a fallback. The shared isFinished flag lets only the first of these
 * proceed.
 */
using UnityEngine;

public class BattleFinish : MonoBehaviour
{
	public delegate void OnFinished();

	public OnFinished onFinished;

	[SerializeField]
	private SpineUtility spineEffect;

	private bool enableTouch;

	private Battle.BATTLETYPE battleType;

	private BattleData.BattleDirection battleDirection;

	private BattleEnding battleEnding;

	private bool isRec;

	private bool autoSkip;

	private bool isFinished;

	private string assetName = string.Empty;

	private string effectAnimIn = string.Empty;

	private string effectAnimLoop = string.Empty;

	public void AddAssets(Battle.BATTLETYPE type, BattleData.BattleDirection direct, AssetBundleLoader loader)
	{
		battleType = type;
		battleDirection = direct;
		assetName = string.Empty;
		effectAnimIn = string.Empty;
		effectAnimLoop = string.Empty;
		// A zero result with resultType 5 picks the time-up asset before the battle type is looked
		// at.
		if (battleDirection.result == 0 && battleDirection.resultType == 5)
		{
			assetName = "battle/result/timeup";
		}
		else
		{
			switch (battleType)
			{
			case Battle.BATTLETYPE.BOSS:
				assetName = ((battleDirection.result != 0) ? "battle/result/bosswin_1" : "battle/result/lose_2");
				break;
			case Battle.BATTLETYPE.ENEMY:
				assetName = ((battleDirection.result != 0) ? "battle/result/enemywin_1" : "battle/result/lose_2");
				break;
			default:
				assetName = ((battleDirection.result != 0) ? "battle/result/win_2" : "battle/result/lose_2");
				break;
			}
		}
		loader.Add(assetName);
	}

	public void LoadAssets(AssetBundleLoader loader)
	{
		SpineUtility.SpineAssetDirect assetDirect = new SpineUtility.SpineAssetDirect(assetName, "skeleton");
		spineEffect.Create(SpineUtility.Load(assetDirect, loader));
	}

	public void StartAnimation(BattleEnding ending, bool isRec, bool autoSkip, OnFinished callback)
	{
		onFinished = callback;
		battleEnding = ending;
		this.isRec = isRec;
		this.autoSkip = autoSkip;
		isFinished = false;
		enableTouch = true;
		if (battleDirection.result != 0)
		{
			switch (battleType)
			{
			case Battle.BATTLETYPE.BOSS:
				effectAnimIn = "win01_in";
				effectAnimLoop = "win01_loop";
				break;
			case Battle.BATTLETYPE.ENEMY:
				effectAnimIn = "win01_in";
				// ENEMY wins have no loop, so OnCompleteEffect only finishes.
				effectAnimLoop = string.Empty;
				break;
			default:
				if (battleDirection.resultType != 0)
				{
					// The type is zero-padded to two digits, e.g. resultType 3 gives "win03_in"
					// and "win03_loop".
					effectAnimIn = $"win{battleDirection.resultType:00}_in";
					effectAnimLoop = $"win{battleDirection.resultType:00}_loop";
				}
				else
				{
					effectAnimIn = "win01_in";
					effectAnimLoop = "win01_loop";
				}
				break;
			}
		}
		else
		{
			effectAnimIn = "lose01_in";
			effectAnimLoop = "lose01_loop";
		}
		base.gameObject.SetActive(value: true);
		MonoSingleton<SoundManager>.instance.StopBGM();
		MonoSingleton<SoundManager>.instance.PlayJingle((battleDirection.result == 0) ? "18" : "17");
		if (spineEffect.isValid)
		{
			Spine.TrackEntry trackEntry = spineEffect.SetAnimation(effectAnimIn, loop: false);
			if (trackEntry != null)
			{
				trackEntry.Event += OnEffectEvent;
				trackEntry.Complete += OnCompleteEffect;
				spineEffect.sortingOrder = 1;
			}
			else
			{
				// Finishes at once when no track starts, so the callback still fires without an
				// effect.
				OnResultAnimFinished();
			}
		}
		else
		{
			OnResultAnimFinished();
		}
	}

	private void OnEffectEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		// Wins can move on at the "UI_in" event before the in-animation ends; losses wait for
		// Complete.
		if (battleDirection.result != 0 && e.ToString() == "UI_in")
		{
			OnResultAnimFinished();
		}
	}

	private void OnCompleteEffect(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		if (!string.IsNullOrEmpty(effectAnimLoop))
		{
			spineEffect.SetAnimation(effectAnimLoop, loop: true);
		}
		// Starts the loop first; if "UI_in" already finished the result step, the isFinished guard
		// makes this call a no-op.
		OnResultAnimFinished();
	}

	private void OnResultAnimFinished()
	{
		if (!isFinished)
		{
			isFinished = true;
			// The ending plays only with at least one damage ranking or a non-empty act ranking;
			// otherwise onFinished runs straight away.
			if (battleDirection.maxDamages.Count > 0 || (battleDirection.actRank != null && battleDirection.actRank.Count > 0))
			{
				if (battleEnding != null)
				{
					battleEnding.StartAnimation(OnEndingFinished, isRec, autoSkip);
				}
				else
				{
					OnEndingFinished();
				}
			}
			else
			{
				OnEndingFinished();
			}
		}
	}

	private void OnEndingFinished()
	{
		if (onFinished != null)
		{
			onFinished();
		}
	}

	private void OnPress(bool isDown)
	{
		// The first press skips: it disables further touches, cancels the jingle and finishes the
		// result step even mid-animation.
		if (enableTouch && isDown)
		{
			enableTouch = false;
			MonoSingleton<SoundManager>.instance.CancelJingle();
			OnResultAnimFinished();
		}
	}
}
