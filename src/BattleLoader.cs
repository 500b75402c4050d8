/*
 * Turns inspector settings and hook callbacks into a Battle.Param and opens the Battle scene, or
 * the QuestContinue scene for continues and retries, passing itself as loader. OnBattleFinish
 * shows the hidden parent again and runs the onFinish delegates.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleLoader : MonoBehaviour
{
	[SerializeField]
	public GameObject parent;

	[SerializeField]
	public BattleOpening opening;

	[SerializeField]
	public BattleEnding ending;

	[SerializeField]
	public BgmId bgmId;

	[SerializeField]
	public Battle.BATTLETYPE battleType;

	[SerializeField]
	public List<StartEffect> effects = new List<StartEffect>();

	[SerializeField]
	public bool hideInstant = true;

	[HideInInspector]
	public string groundId;

	[HideInInspector]
	public BattleAnimation.HookCallback actionFinishedHook;

	[HideInInspector]
	public AbilityAnimation.HookCallback abilityHook;

	[HideInInspector]
	public BattleSlot.HookCallback slotHook;

	[HideInInspector]
	public bool hideControl;

	[HideInInspector]
	public bool autoSkip;

	[HideInInspector]
	public List<EventDelegate> onFinish = new List<EventDelegate>();

	public void BattleStart(BattleData.BattleDirection direction, float fadeIn = 0f, float fadeOut = 0f, bool isContinue = false, bool isRec = false, bool isRecNoName = false)
	{
		Battle.Param param = new Battle.Param();
		param.parent = parent;
		param.effects = effects;
		param.opening = opening;
		param.ending = ending;
		param.direction = direction;
		param.loader = this;
		param.fadeIn = fadeIn;
		param.fadeOut = fadeOut;
		param.bgmid = bgmId;
		param.type = battleType;
		param.groundId = groundId;
		param.isContinue = isContinue;
		param.isRec = isRec;
		param.isRecNoName = isRecNoName;
		param.actionFinishedHook = actionFinishedHook;
		param.abilityHook = abilityHook;
		param.slotHook = slotHook;
		param.hideControl = hideControl;
		param.autoSkip = autoSkip;
		// The parent is hidden here only when hideInstant is set.
		if (parent != null && hideInstant)
		{
			parent.SetActive(value: false);
		}
		MonoSingleton<CommonDebugWindow>.instance.StartSW("btl:scene");
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Battle, param);
	}

	/// <summary>
	/// Copies fewer settings than BattleStart: effects, the recording flags, the three hooks and
	/// hideControl are not set on this Param.
	/// </summary>
	public void BattleContinue(BattleData.BattleDirection direction, float fadeIn = 0f, float fadeOut = 0f, bool isContinue = false, bool isRetry = false)
	{
		Battle.Param param = new Battle.Param();
		param.parent = parent;
		param.opening = opening;
		param.ending = ending;
		param.direction = direction;
		param.loader = this;
		param.fadeIn = fadeIn;
		param.fadeOut = fadeOut;
		param.bgmid = bgmId;
		param.type = battleType;
		param.groundId = groundId;
		param.isContinue = isContinue;
		param.autoSkip = autoSkip;
		// Unlike BattleStart, the parent is hidden regardless of hideInstant.
		if (parent != null)
		{
			parent.SetActive(value: false);
		}
		// A retry wraps the same Param in a RetryParam; otherwise the Param itself is the boot
		// value for QuestContinue.
		if (isRetry)
		{
			QuestContinue.RetryParam retryParam = new QuestContinue.RetryParam();
			retryParam.battleParam = param;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.QuestContinue, retryParam);
		}
		else
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.QuestContinue, param);
		}
	}

	public void OnBattleFinish()
	{
		// Undoes the hiding done when the battle or continue scene was added, before the finish
		// delegates run.
		if (parent != null)
		{
			parent.SetActive(value: true);
		}
		EventDelegate.Execute(onFinish);
	}
}
