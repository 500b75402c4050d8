using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle scene (added over the scene that starts it through its BattleLoader): loads the
/// fighters, plays the opening, the battle's actions (BattleAnimation) and the ending, then removes
/// itself and tells the loader (or, for a battle that may be continued, opens the continue scene).
/// </summary>
public class Battle : MonoBehaviour
{
	public enum BATTLETYPE
	{
		ENEMY,
		BOSS,
	}

	/// <summary>What a BattleLoader hands the battle scene.</summary>
	public class Param
	{
		public GameObject parent;
		public List<StartEffect> effects = new List<StartEffect>();
		public BattleOpening opening;
		public BattleEnding ending;
		public BattleData.BattleDirection direction;
		public BattleLoader loader;
		public float fadeIn;
		public float fadeOut;
		public BgmId bgmid;
		public BATTLETYPE type;
		public string groundId;
		public bool isContinue;
		public bool isRec;
		public bool isRecNoName;
		public bool isReplay;
		public BattleAnimation.HookCallback actionFinishedHook;
		public AbilityAnimation.HookCallback abilityHook;
		public BattleSlot.HookCallback slotHook;
		public bool hideControl;
		public bool autoSkip;
	}

	[SerializeField] BattleAnimation battleAnimation;
	[SerializeField] AssetBundleLoader loader;

	Param param;
	Dictionary<long, Sprite> sprites = new Dictionary<long, Sprite>();

	void OnStartScene(object bootParam)
	{
		param = bootParam as Param;
		if (param == null)
		{
			MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Battle);
			return;
		}
		loader.Clear();
		battleAnimation.AddAssets(param, loader);
		if (param.opening != null)
		{
			if (!string.IsNullOrEmpty(param.groundId)) param.opening.SetGround(param.groundId);
			param.opening.Init(param.type, param.direction, loader, sprites, param.isRecNoName);
		}
		if (param.ending != null && param.direction != null) param.ending.AddAssets(param.direction, loader);
		loader.onLoad.Clear();
		EventDelegate.Add(loader.onLoad, OnLoadAssets);
		loader.Load(true);
	}

	public void OnLoadAssets()
	{
		battleAnimation.OnLoadAssets();
		if (param.opening != null)
		{
			param.opening.LoadAssets(loader);
			param.opening.StartAnimation(sprites, StartBattle);
		}
		else
		{
			StartBattle();
		}
	}

	void StartBattle()
	{
		if (param.bgmid > BgmId.None) MonoSingleton<SoundManager>.instance.PlayBGM(param.bgmid);
		battleAnimation.StartBattle(OnBattleEnd);
	}

	void OnBattleEnd()
	{
		if (param.ending != null)
		{
			param.ending.LoadAssets(loader);
			param.ending.StartAnimation(Finish, param.isRec, param.autoSkip);
		}
		else
		{
			Finish();
		}
	}

	/// <summary>A battle that may be continued (lost, with a retry) opens the continue scene; any other ends here.</summary>
	void Finish()
	{
		if (param.isContinue && param.direction != null && param.direction.result == 0)
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.QuestContinue, param);
			return;
		}
		// The opening (its loop) goes with the battle.
		if (param.opening != null) param.opening.Stop();
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Battle);
		if (param.loader != null) param.loader.OnBattleFinish();
	}

	/// <summary>The skip button: jumps to the battle's end.</summary>
	public void OnClickSkip()
	{
		battleAnimation.Skip();
	}
}
