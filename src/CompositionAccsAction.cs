using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 合成画面 アクセサリ強化演出画面制御
/// </summary>
public class CompositionAccsAction : CompositionContents 
{
	/// <summary> アクセサリパーツのプレハブ </summary>
	public GameObject iconPrefab;
	/// <summary> アイテムパーツのプレハブ </summary>
	public GameObject itemPrefab;
	/// <summary> 強化演出プレハブ </summary>
	public GameObject directPrefab;
	/// <summary> 強化演出生成されるオブジェクトの親オブジェクト </summary>
	public GameObject container;
	/// <summary> タップ成功時に表示状態のスプライト </summary>
	public GameObject touchSprite;

	/// <summary> 使用するSE </summary>
	private static List<int> seids = new List<int>{ 501, 502, 503, 504, 505, 506, 507, 508, 509 };

	/// <summary> アクセサリー画像の非同期読込に使用するクラス </summary>
	private AccessoryIconAsset iconAsset;
	/// <summary> 強化演出格納オブジェクト </summary>
	private GameObject directObject;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="comp">Comp.</param>
	public override void Init(Composition comp)
	{
		base.Init(comp);
	}
	
	/// <summary>
	/// AssetBundle追加
	/// </summary>
	/// <param name="loader">Loader.</param>
	public override void AddAsset(AssetBundleLoader loader)
	{
		// ベース画像を追加
		loader.Add(new List<string>{ "accs_illust/" + accExeData.baseAccs.mid });
		// The icon loader is created once and reused, so calling AddAsset again adds ids to the
		// same loader.
		if(iconAsset == null)
		{
			iconAsset = new AccessoryIconAsset(loader);
		}
		// アイコン追加
		foreach(CompositionData.Accessory accs in accsConfirmData.accessories)
		{
			// An accessory with mid 0 has no icon to load and is skipped.
			if(accs.mid != 0)
			{
				iconAsset.AddLoadMasterId(accs.mid);
			}
		}
		// SEを追加
		AddSE(loader, seids);
	}

	/// <summary>
	/// 画面表示
	/// </summary>
	/// <param name="loader">Loader.</param>
	/// <param name="callback">Callback.</param>
	public override void Show(AssetBundleLoader loader, OnFinishCallback callback)
	{
		// タップ画像を非表示に
		touchSprite.SetActive(false);
		// The base class runs first so that the loader and callback are in place before the
		// animation object is built and fed from the loaded bundles.
		base.Show(loader, callback);
		// BGM停止
		SoundManager.instance.FadeOutBGM(0.0f, 1.0f);
		// SE読込
		LoadSE(loader);
		// 強化演出を生成
		directObject = NGUITools.AddChild(container, directPrefab);
		StrengthAccesory sa = directObject.GetComponent<StrengthAccesory>();
		sa.onFinish = OnAnimationFinished;
		sa.onPlaySE = OnPlaySE;
		sa.onPlayBGM = OnPlayBGM;
		sa._fromLevel = accExeData.up_info.before_lv;
		sa._toLevel = accExeData.up_info.after_lv;
		sa._fromExpPercent = accExeData.up_info.before_exp_rate;
		sa._toExpPercent = accExeData.up_info.after_exp_rate;
		// The asset name uses the same "accs_illust/" + mid path that AddAsset queued, so the
		// plate image comes from a bundle loaded earlier.
		sa._baseCardTexture.mainTexture = loader.LoadObject("accs_illust/"+accExeData.baseAccs.mid.ToString(), "Plate.png") as Texture2D;
		sa._materials.Clear();
		// ベースアクセス画像を格納
		if(matType == Composition.MATTYPE.ITEM)
		{
			foreach(CompositionData.Item item in accsConfirmData.items)
			{
				// Each unit of item.num gets its own hidden icon, so a stack of 3 adds three
				// entries to the animation's materials.
				for(int i = 0; i < item.num; i++)
				{
					var itemIcon = NGUITools.AddChild(gameObject, itemPrefab).GetComponent<ItemIcon>();
					itemIcon.Init(itemAsset, BonusData.ITEMCATEGORY.ITEM, 0, item.mid);
					// Material icons are built hidden, and the animation decides when to show
					// them.
					itemIcon.gameObject.SetActive(false);
					sa._materials.Add(itemIcon.gameObject);
				}
			}
		}
		else
		{
			foreach(CompositionData.Accessory accs in accsConfirmData.accessories)
			{
				AccessoryIconBase accsObj = NGUITools.AddChild(gameObject, iconPrefab).GetComponent<AccessoryIconBase>();
				accsObj.Init(accs, iconAsset);
				accsObj.enableCollider = false;
				accsObj.gameObject.SetActive(false);
				sa._materials.Add(accsObj.gameObject);
			}
		}
	}

	/// <summary>
	/// 演出終了通知
	/// </summary>
	private void OnAnimationFinished()
	{
		// The touch sprite is shown only after the animation ends, as a sign that a tap will now
		// move on.
		touchSprite.SetActive(true);
	}

	/// <summary>
	/// 画面タップ
	/// </summary>
	private void OnClick()
	{
		// A queued OnFinishAction is cancelled first so that a tap and a pending invoke cannot
		// both finish the screen.
		CancelInvoke("OnFinishAction");
		OnFinishAction();
	}

	/// <summary>
	/// SE再生
	/// </summary>
	/// <param name="soundID">Sound I.</param>
	private void OnPlaySE(int soundID)
	{
		PlaySE(soundID);
	}

	/// <summary>
	/// BGM再生
	/// </summary>
	/// <param name="soundID">Sound I.</param>
	private void OnPlayBGM(int soundID)
	{
	}

	/// <summary>
	/// 終了通知
	/// </summary>
	private void OnFinishAction()
	{
		SoundManager.instance.FadeInBGM(0.0f, 1.0f);
		// The animation object is removed before OnFinish, so the next Show starts with an empty
		// container.
		NGUITools.DestroyChildren(container.transform);
		OnFinish();
	}
}
