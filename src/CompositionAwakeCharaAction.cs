/*
 * Runs the character awakening effect with the same flow as the accessory version. AddAsset queues
 * the base character bundle, the material icon art and the sound effects, and must run before
 * Show. Show creates the effect prefab, selects the character variant, and passes in the awake
 * counts, the ability evolution count and hidden icons. When the effect finishes, the touch sprite
 * is shown, and a tap calls OnFinishAction to restore the BGM, clear the container and report
 * completion.
 */
using System.Collections.Generic;
using UnityEngine;

public class CompositionAwakeCharaAction : CompositionContents
{
	public GameObject container;
	public GameObject directPrefab;
	public GameObject iconPrefab;
	public GameObject touchSprite;

	private CharacterIconAsset iconAsset;
	private GameObject directObject;

	private static List<int> seids = new List<int>(new int[] { 524, 525, 526, 527, 528, 529 });

	public override void Init (Composition comp)
	{
		base.Init(comp);
	}

	public override void AddAsset (AssetBundleLoader loader)
	{
		loader.Add(new List<string>{"char/" + exeData.baseChara.mid});
		if(iconAsset == null)
		{
			iconAsset = new CharacterIconAsset(loader);
		}
		// Materials with mid 0 get no icon art queued.
		foreach (var mat in confirmData.materials)
		{
			if(mat.mid != 0)
			{
				iconAsset.AddLoadMasterId(mat.mid);
			}
		}
		AddSE(loader, seids);
	}

	public override void Show (AssetBundleLoader loader, OnFinishCallback callback)
	{
		// Hidden until OnAnimationFinished, so the effect cannot be skipped by a tap.
		touchSprite.SetActive(false);
		base.Show(loader, callback);

		SoundManager.instance.FadeOutBGM(0.0f, 1.0f);

		// ここのロードはその時のみ
		LoadSE(loader);

		directObject = NGUITools.AddChild(container, directPrefab);
		var mixed = directObject.GetComponent<WakeUpMixedEffect>();
		mixed.onFinish = OnAnimationFinished;
		mixed.onPlaySE = OnPlaySE;
		mixed.onPlayBGM = OnPlayBGM;

		// Character variant of the shared awakening effect.
		mixed._materialType = WakeUpMixedEffect.MaterialType.Character;
		mixed._fromWakeUpCount = exeData.before_awake;
		mixed._toWakeUpCount = exeData.after_awake;
		mixed._abilityEvolutionCount = exeData.ability_evo_cnt;
		// The base icon is created inactive and passed as _basecharacter; the same variable is
		// reused for the materials.
		var icon = NGUITools.AddChild(gameObject, iconPrefab).GetComponent<PlainCharacterIcon>();
		icon.Init(exeData.baseChara, iconAsset);
		icon.enableCollider = false;
		icon.gameObject.SetActive(false);
		mixed._basecharacter = icon.gameObject;

		// The list is cleared first, then one hidden icon is added for each material.
		mixed._materials.Clear();
		foreach (var mat in confirmData.materials)
		{
			icon = NGUITools.AddChild(gameObject.gameObject, iconPrefab).GetComponent<PlainCharacterIcon>();
			icon.Init(mat, iconAsset);
			icon.enableCollider = false;
			icon.gameObject.SetActive(false);
			mixed._materials.Add(icon.gameObject);
		}
	}

	private void OnAnimationFinished()
	{
		// 虹演出が終わったので、タップ判定をつける
		touchSprite.SetActive(true);
	}

	private void OnClick()
	{
		CancelInvoke("OnFinishAction");
		OnFinishAction();
	}

	private void OnPlaySE(int soundID)
	{
		PlaySE(soundID);
	}

	private void OnPlayBGM(int soundID)
	{
	}

	private void OnFinishAction()
	{
		// Restores the BGM, destroys the effect, then reports completion.
		SoundManager.instance.FadeInBGM(0.0f, 1.0f);
		NGUITools.DestroyChildren(container.transform);
		OnFinish(null);
	}
}
