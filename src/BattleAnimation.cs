using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>What kind of battle plays (the tutorial's skips some effects).</summary>
public static class BattleConstant
{
	public enum BattleType
	{
		NORMAL,
		TUTORIAL,
	}
}

/// <summary>
/// Plays a battle from the server's battle data: the fighters of both sides (copies of the
/// character template), their opening abilities, then each action in turn through the stage
/// (BattleStage), which reports back with ActionFinish; a hook may hold the next action (tutorial,
/// slot guidance). onFinished runs after the last action.
/// </summary>
public class BattleAnimation : MonoBehaviour
{
	public enum SEID
	{
		BATTLE_START = 501,
		ABILITY_START = 502,
		ABILITY_ACTION = 503,
		SLOT_START = 504,
		SLOT_FIX = 505,
		SKILL = 506,
		SKILLSUCCESS = 507,
		SKILLCANCEL = 508,
		ARIA = 509,
		ENEMY_DEFEAT = 510,
	}

	public delegate void HookCallback(BattleAnimation anim);

	public BattleCharacter characterTemplate;
	public Transform playerRoot;
	public Transform enemyRoot;
	public BattleStage stage;
	public BattleSlot slot;
	public BattleCutin cutin;
	public StageEffect stageEffect;
	public BattleTitleEffect titleEffect;
	public EffectAnimation areaEffectAnim;
	public BattleSkillInfo player_skill;
	public BattleSkillInfo enemy_skill;
	public AbilityAnimation abilityAnim;
	public UIPanel popupPanel;
	public GameObject control;
	public UISprite background;

	[NonSerialized] public Dictionary<int, BattleCharacter> players = new Dictionary<int, BattleCharacter>();
	[NonSerialized] public Dictionary<int, BattleCharacter> enemies = new Dictionary<int, BattleCharacter>();
	[NonSerialized] public List<BattleData.BattleAction> actions = new List<BattleData.BattleAction>();
	[NonSerialized] public BattleData.BattleAction curret_action;
	[NonSerialized] public BattleConstant.BattleType battleType;
	[NonSerialized] public bool sortOrder;
	[NonSerialized] public bool enableSlot = true;
	[NonSerialized] public float timeScale = 1f;
	[NonSerialized] public float globalScale = 1f;

	HookCallback actionFinishedHook;
	int actionIndex = -1;
	Action onFinished;
	BattleData.BattleDirection direction;
	AssetBundleLoader loader;
	Dictionary<long, Sprite> sprites = new Dictionary<long, Sprite>();

	void Awake()
	{
		if (characterTemplate != null) characterTemplate.gameObject.SetActive(false);
	}

	/// <summary>Takes the battle's data and adds what it needs to load: the fighters, their effects and cut-ins.</summary>
	public void AddAssets(Battle.Param param, AssetBundleLoader loader)
	{
		this.loader = loader;
		direction = param.direction ?? new BattleData.BattleDirection(null);
		battleType = MonoSingleton<ProtocolManager>.instance.isTutorial ? BattleConstant.BattleType.TUTORIAL : BattleConstant.BattleType.NORMAL;
		actionFinishedHook = param.actionFinishedHook;
		if (slot != null) slot.hookCallback = param.slotHook;
		if (abilityAnim != null) abilityAnim.hookCallback = param.abilityHook;
		if (control != null) control.SetActive(!param.hideControl);
		actions = direction.actions;
		foreach (var p in direction.players.Values.Concat(direction.enemies.Values))
			if (p.mid != 0) loader.Add("char/" + p.mid);
		EffectAnimation.AddAssets(direction, loader);
		if (cutin != null) cutin.AddAssets(direction, loader, sprites);
	}

	/// <summary>Builds the fighters once the assets are in.</summary>
	public void OnLoadAssets()
	{
		EffectAnimation.LoadAssetAll(loader);
		if (cutin != null) cutin.LoadAssetAll(loader);
		players = CreateSide(direction.players, playerRoot);
		enemies = CreateSide(direction.enemies, enemyRoot);
		UpdateOrders();
		if (direction.bgid != 0) SetBackground(direction.bgid.ToString());
	}

	Dictionary<int, BattleCharacter> CreateSide(Dictionary<int, BattleData.BattleParty> side, Transform root)
	{
		var result = new Dictionary<int, BattleCharacter>();
		foreach (var kv in side)
		{
			var ch = Instantiate(characterTemplate, root != null ? root : transform);
			ch.gameObject.name = (kv.Value.is_player ? "player" : "enemy") + kv.Key;
			ch.gameObject.SetActive(true);
			ch.battle = this;
			// The character prefab lists its animation layers in ANIMTYPE order: the character, the
			// effect under it, the effect over it.
			if (ch.animations.Count == 0)
			{
				foreach (SpineUtility layer in new SpineUtility[] { ch.character, ch.groundEffect, ch.upperEffect })
					ch.animations.Add(new BattleCharacter.AnimInfo { anim = layer });
			}
			ch.Data = kv.Value;
			ch.character.LoadAsset(loader);
			ch.character.Create(string.Empty);
			ch.character.FlipX = !kv.Value.is_player;
			ch.SetScale(globalScale);
			ch.Ready();
			result[kv.Key] = ch;
		}
		return result;
	}

	/// <summary>The fighters walk in, the opening abilities play, then the first action; onFinished after the last.</summary>
	public void StartBattle(Action onFinished)
	{
		this.onFinished = onFinished;
		foreach (var ch in players.Values.Concat(enemies.Values)) ch.Enter();
		StartCoroutine(CoStart());
	}

	IEnumerator CoStart()
	{
		// The walk-in takes a second.
		yield return new WaitForSeconds(1f);
		foreach (var ch in players.Values.Concat(enemies.Values)) ch.SetMotion(CHRANIM.WAIT, true);
		if (abilityAnim != null && direction.abilities.Count > 0)
		{
			bool done = false;
			abilityAnim.Initialize(this, direction.abilities, loader, players, enemies, false);
			EventDelegate.Set(abilityAnim.onFinished, () => done = true);
			abilityAnim.StartAnimation();
			while (!done) yield return null;
		}
		actionIndex = -1;
		OnActionFinish();
	}

	/// <summary>The action after the current one, or null at the last.</summary>
	public BattleData.BattleAction NextAction()
	{
		return actionIndex + 1 < actions.Count ? actions[actionIndex + 1] : null;
	}

	/// <summary>The stage is done with the current action: the hook (if any) decides when to go on.</summary>
	public void ActionFinish()
	{
		if (actionFinishedHook != null) actionFinishedHook(this);
		else OnActionFinish();
	}

	/// <summary>Plays the next action, or ends the battle after the last.</summary>
	public void OnActionFinish()
	{
		actionIndex++;
		if (actionIndex < actions.Count)
		{
			curret_action = actions[actionIndex];
			stage.OnStateEnter(this);
			return;
		}
		curret_action = null;
		if (onFinished != null) onFinished();
	}

	public void CancelActionFinishedHook()
	{
		actionFinishedHook = null;
	}

	public void ShowControl()
	{
		if (control != null) control.SetActive(true);
	}

	/// <summary>Skips to the battle's end state at once.</summary>
	public void Skip()
	{
		stage.SkipTurn(this, direction.endparam, false);
		StopAllCoroutines();
		actionIndex = actions.Count - 1;
		OnActionFinish();
	}

	/// <summary>Fighters lower on the screen are drawn over those above.</summary>
	public void UpdateOrders()
	{
		int order = 1;
		foreach (var ch in players.Values.Concat(enemies.Values).OrderByDescending(c => c.transform.localPosition.y))
			ch.sortingOrder = order++;
	}

	public void PlaySE(SEID id)
	{
		PlaySE((int)id);
	}

	/// <summary>Sound effect number seId (0 or less: none).</summary>
	public void PlaySE(int seId)
	{
		if (seId > 0) MonoSingleton<SoundManager>.instance.PlaySE(seId.ToString());
	}

	/// <summary>The fighter's voice number voice (0: none), from bundle "voice/MID_VOICE".</summary>
	public void PlayVoice(long mid, int voice)
	{
		if (voice <= 0) return;
		string name = mid + "_" + voice;
		MonoSingleton<SoundManager>.instance.PlayVoice("voice/" + name, name);
	}

	public void PlayBgm(int bgm)
	{
		if (bgm > 0) MonoSingleton<SoundManager>.instance.PlayBGM(bgm.ToString());
	}

	public void SetBackground(string id)
	{
		if (background != null) background.spriteName = "bg_" + id;
	}

	/// <summary>Scales every fighter (0 or less keeps the scale).</summary>
	public void SetStageScale(float scale)
	{
		if (scale <= 0f) return;
		globalScale = scale;
		foreach (var ch in players.Values.Concat(enemies.Values)) ch.SetScale(scale);
	}

	public void StartCutin(BattleCutin.CutinDelegate cb, BattleCharacter bc, int cutinId)
	{
		if (cutin != null && cutinId > 0) cutin.StartCutin(sprites, cb, bc, cutinId);
		else if (cb != null) cb();
	}
}
