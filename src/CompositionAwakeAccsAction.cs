/*
 * Runs the accessory awakening effect. AddAsset queues icon art for the base accessory and the
 * materials, plus the sound effects, and must run before Show. Show creates the effect prefab
 * under container and hooks its callbacks. It passes in the awake counts, the ability evolution
 * count, a hidden base icon and hidden material icons. When the effect ends, the touch sprite
 * appears, and a tap calls OnFinishAction to restore the BGM, clear the container and report
 * completion.
 */
using System.Collections.Generic;
using UnityEngine;

public class CompositionAwakeAccsAction : CompositionContents
{
	public GameObject container;
	public GameObject directPrefab;
	public GameObject iconPrefab;
	public GameObject touchSprite;

	private AccessoryIconAsset iconAsset;
	private GameObject directObject;

	/// <summary>
	/// Shared by every instance and loaded through AddSE and LoadSE.
	/// </summary>
	private static List<int> seids = new List<int>(new int[] { 524, 525, 526, 527, 528, 529 });

	public override void Init (Composition comp)
	{
		base.Init(comp);
	}

	public override void AddAsset (AssetBundleLoader loader)
	{
		if(iconAsset == null)
		{
			iconAsset = new AccessoryIconAsset(loader);
		}
		// The base accessory is always queued; materials are queued only when their mid is not 0.
		iconAsset.AddLoadMasterId(accExeData.baseAccs.mid);
		foreach (var mat in accsConfirmData.accessories)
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
		// Hidden until the effect finishes, so a tap cannot end it early.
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

		// Selects the accessory variant of the shared awakening effect.
		mixed._materialType = WakeUpMixedEffect.MaterialType.Accessory;
		mixed._fromWakeUpCount = accExeData.before_awake;
		mixed._toWakeUpCount = accExeData.after_awake;
		mixed._abilityEvolutionCount = accExeData.ability_evo_cnt;
		// The base icon is created inactive and handed to the effect as _basecharacter.
		var accicon = NGUITools.AddChild(gameObject, iconPrefab).GetComponent<AccessoryIconBase>();
		accicon.Init(accExeData.baseAccs, iconAsset, null);
		accicon.enableCollider = false;
		accicon.gameObject.SetActive(false);
		mixed._basecharacter = accicon.gameObject;

		// The list is cleared before one icon is added for each accessory in the confirm data.
		mixed._materials.Clear();
		foreach (var mat in accsConfirmData.accessories)
		{
			accicon = NGUITools.AddChild(gameObject.gameObject, iconPrefab).GetComponent<AccessoryIconBase>();
			accicon.Init(mat, iconAsset, null);
			accicon.enableCollider = false;
			accicon.gameObject.SetActive(false);
			mixed._materials.Add(accicon.gameObject);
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
		// Undoes the BGM fade from Show, destroys the effect, then reports completion.
		SoundManager.instance.FadeInBGM(0.0f, 1.0f);
		NGUITools.DestroyChildren(container.transform);
		OnFinish(null);
	}
}
