/*
 * Runs the strengthening composition effect. AddAsset queues the base character bundle, the
 * material and book icon art and the sound effects, so it must run before Show. Show then creates
 * the effect prefab under container and hooks its callbacks. It fills the effect with ability and
 * skill counts, level and exp values, hidden material icons and a Spine character. When the effect
 * ends, the touch sprite is switched on. A tap, or a half-second timer in the tutorial, calls
 * OnFinishAction, which tears the effect down.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CompositionAction : CompositionContents
{
	public GameObject container;
	public GameObject directPrefab;
	public GameObject iconPrefab;
	public GameObject itemPrefab;
	public GameObject touchSprite;

	private CharacterIconAsset iconAsset;
	private GameObject directObject;
	private SpineUtility spine;

	/// <summary>
	/// Shared by every instance: AddAsset passes these ids to AddSE, and Show loads them with
	/// LoadSE.
	/// </summary>
	private static List<int> seids = new List<int>(new int[] { 501, 502, 503, 504, 505, 506, 507, 508, 509 });

	public override void Init (Composition comp)
	{
		base.Init(comp);
	}

	public override void AddAsset (AssetBundleLoader loader)
	{
		// The same "char" bundle and mid are used later by the Spine asset in Show.
		loader.Add(new List<string>{"char/" + exeData.baseChara.mid});
		// The asset is created only once, so master ids from repeated AddAsset calls add up in it.
		if(iconAsset == null)
		{
			iconAsset = new CharacterIconAsset(loader);
		}
		foreach (var mat in confirmData.materials)
		{
			// Entries with mid 0 get no icon art queued.
			if(mat.mid != 0)
			{
				iconAsset.AddLoadMasterId(mat.mid);
			}
		}
		foreach (var book in confirmData.books)
		{
			if(book.mid != 0)
			{
				iconAsset.AddLoadMasterId(book.mid);
			}
		}
		AddSE(loader, seids);
	}

	public override void Show (AssetBundleLoader loader, OnFinishCallback callback)
	{
		// Kept hidden until OnAnimationFinished, so a tap cannot end the effect early.
		touchSprite.SetActive(false);
		base.Show(loader, callback);

		// Faded back in by OnFinishAction.
		SoundManager.instance.FadeOutBGM(0.0f, 1.0f);

		LoadSE(loader);

		directObject = NGUITools.AddChild(container, directPrefab);
		var mixed = directObject.GetComponent<StrengthMixed>();
		mixed.onStart  = OnAnimationStart;
		mixed.onFinish = OnAnimationFinished;
		mixed.onPlaySE = OnPlaySE;
		mixed.onPlayBGM = OnPlayBGM;

		// The counters are reset before counting. For example, abilities of NEW_TO_OLD, NEW_TO_OLD
		// and OLD_TO_NEW give an evolution count of 2 and an inheritance count of 1.
		mixed._dummycharacter.gameObject.SetActive (false);
		mixed._abilityInheritanceCount = 0;
		mixed._abilityEvolutionCount = 0;
		mixed._skillInheritanceCount = 0;
		mixed._skillEvolutionCount = 0;
		mixed._ultimateSkillFlag = false;
		// For abilities, only the two inheritance types are counted; any other type is ignored.
		foreach (CompositionData.CompositionExecute.Skill_and_New skill in exeData.abilities)
		{
			switch (skill.type) {
			case CompositionData.CompositionExecute.Skill_and_New.INHERITANCE_TYPE.NEW_TO_OLD:
				mixed._abilityEvolutionCount++;
				break;
			case CompositionData.CompositionExecute.Skill_and_New.INHERITANCE_TYPE.OLD_TO_NEW:
				mixed._abilityInheritanceCount++;
				break;
			}
		}
		foreach (CompositionData.CompositionExecute.Skill_and_New skill in exeData.skills)
		{
			switch (skill.type) {
			case CompositionData.CompositionExecute.Skill_and_New.INHERITANCE_TYPE.NEW_TO_OLD:
				mixed._skillEvolutionCount++;
				break;
			case CompositionData.CompositionExecute.Skill_and_New.INHERITANCE_TYPE.OLD_TO_NEW:
				mixed._skillInheritanceCount++;
				break;
			// One or more ULTIMATE skills set the flag to true.
			case CompositionData.CompositionExecute.Skill_and_New.INHERITANCE_TYPE.ULTIMATE:
				mixed._ultimateSkillFlag = true;
				break;
			default:
				break;
			}
		}
		mixed._shingiFlag = exeData.god_flg;
		mixed._fromLevel = exeData.up_info.before_lv;
		mixed._toLevel = exeData.up_info.after_lv;
		mixed._fromExpPercent = exeData.up_info.before_exp_rate;
		mixed._toExpPercent = exeData.up_info.after_exp_rate;
		mixed._material_cards.Clear ();
		// Item mode makes one icon per unit. An item with num 3 gives three icons with the same
		// mid. _materialCount is not set in this branch.
		if (matType == Composition.MATTYPE.ITEM)
		{
			foreach (CompositionData.Item item in confirmData.items)
			{
				for (int i = 0; i < item.num; ++i)
				{
					var obj = NGUITools.AddChild (gameObject, itemPrefab);
					var icon = obj.GetComponent<ItemIcon> ();
					icon.Init (itemAsset, BonusData.ITEMCATEGORY.ITEM, 0, item.mid);
					obj.SetActive (false);
					mixed._material_cards.Add (icon.gameObject);
				}
			}
		}
		else
		{
			// Books or materials go through the same CharacterIcon.Data path, and _materialCount
			// is the full length of the chosen list.
			var mats = matType == Composition.MATTYPE.BOOK
				? confirmData.books.Cast<CharacterIcon.Data>().ToList()
				: confirmData.materials.Cast<CharacterIcon.Data>().ToList();
			mixed._materialCount = (matType == Composition.MATTYPE.BOOK) ? confirmData.books.Count : confirmData.materials.Count;
			foreach (var mat in mats)
			{
				var obj = NGUITools.AddChild(gameObject, iconPrefab);
				var icon = obj.GetComponent<PlainCharacterIcon>();
				icon.Init(mat, iconAsset);
				obj.SetActive(false);
				icon.enableCollider = false;
				mixed._material_cards.Add(icon.gameObject);
			}
		}

		// キャラクター
		spine = mixed._spinecharacter.AddComponent<SpineUtility>();
		// Kept inactive until OnAnimationStart, so the character appears only when the effect
		// starts.
		spine.gameObject.SetActive(false);
		spine.SetAsset(new SpineUtility.SpineAsset("char", exeData.baseChara.mid, "motion"));
		// Order matters: the asset is set, then loaded through the loader, then created.
		spine.LoadAsset(loader);
		spine.Create(null);
		spine.sortingOrder = 1;  // デフォルト数値が0のため、キャラクターが被らないように大きくする
	}

	private void OnAnimationStart()
	{
		// Reveals the character hidden in Show and starts its idle motion.
		spine.gameObject.SetActive(true);

		spine.SetAnimation(CHRANIM.IDLE, true);
	}

	private void OnAnimationFinished()
	{
		// 虹演出が終わったので、タップ判定をつける
		touchSprite.SetActive(true);

		// チュートリアル時のみ一定時間で勝手に消えます
		if(ProtocolManager.instance.isTutorial)
		{
			// 終わったら壊す
			Invoke("OnFinishAction", 0.5f);
		}
	}

	private void OnClick()
	{
		// Cancels the pending tutorial timer so that OnFinishAction runs only once.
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
		// Restores the BGM faded out in Show, then removes the effect, then reports completion.
		SoundManager.instance.FadeInBGM(0.0f, 1.0f);
		NGUITools.DestroyChildren(container.transform);
		OnFinish(null);
	}
}
