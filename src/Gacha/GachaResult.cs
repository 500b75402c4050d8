/*
 * Shows the result screen for a gacha draw. AddAssets must run first. It reads the response's
 * "param" dictionary into card data, queues each card's asset on the loaders and keeps any
 * add-bonus. Once loading finishes, OnLoadAssets sets the background and fills the single or multi
 * view according to the stored type. OnClickDone switches to the bonus view while a bonus is
 * pending, and only a later tap with no bonus left calls onFinished.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Gacha
{
	/// <summary>
	/// ガチャ結果クラス
	/// </summary>
	public class GachaResult : MonoBehaviour
	{
		/// <summary>
		/// 終了時コールバック
		/// </summary>
		public delegate void OnFinishedCallback();
		/// <summary>
		/// Called from OnClickDone once no bonus remains; it may be left null, and then the tap
		/// does nothing.
		/// </summary>
		public OnFinishedCallback onFinished;

		[SerializeField] private UITexture bgTexture;
		[SerializeField] private GachaResultSingle singleView;
		[SerializeField] private GachaResultMulti multiView;
		[SerializeField] private GachaResultBonus bonusView;
		/// <summary>
		/// Stored in AddAssets so that OnLoadAssets, called after loading, knows which view to
		/// fill.
		/// </summary>
		private GachaData.GACHATYPE currentType;

		[HideInInspector]
		public List<GachaCharIcon.Data> dataList = new List<GachaCharIcon.Data>();
		private GachaData.AddBonus addBonus;

		/// <summary>
		/// データをアセットにAddする
		/// </summary>
		public void AddAssets(GachaData.GACHATYPE type, BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			this.singleView.gameObject.SetActive(false);
			this.multiView.gameObject.SetActive(false);
			this.bonusView.gameObject.SetActive(false);

			this.currentType = type;

			// Cleared so that a second draw does not append to the previous draw's cards.
			this.dataList.Clear();
			object obj;
			if (data.TryGetValue("param", out obj))
			{
				var dict = obj as IDictionary<string, object>;
				if (dict.TryGetValue("cards", out obj))
				{
					var cards = obj as object[];
					foreach (var card in cards)
					{
						var d = new GachaCharIcon.Data(card as IDictionary<string, object>);
						this.dataList.Add(d);
						// Equipment cards queue their asset on the accessory loader; every other
						// category uses the icon loader.
						if (d.category == BonusData.ITEMCATEGORY.EQUIPMENT)
						{
							loaders.accsAsset.AddLoadMasterId(d.mid);
						}
						else
						{
							loaders.iconAsset.AddLoadMasterId(d.mid);
						}
					}
				}

				if (dict.TryGetValue("addbonus", out obj))
				{
					this.addBonus = new GachaData.AddBonus(loaders, obj as IDictionary<string, object>);
				}
			}
		}

		/// <summary>
		/// アセットのロードが完了したのでUIを更新する
		/// </summary>
		internal void OnLoadAssets(GachaData.GachaTopData gachaData, BonusData.Loaders loaders)
		{
			this.bgTexture.mainTexture = loaders.loader.LoadObject(Commons.AssetBundleNameUtility.GetBackGroundTexture(gachaData.bgTextureId, gachaData.collaboId), "bg.png") as Texture2D;

			// Types other than SINGLE and MULTI leave both card views hidden.
			switch (this.currentType)
			{
				case GachaData.GACHATYPE.SINGLE:
					{
						this.singleView.Init(this.dataList, loaders);
						this.singleView.gameObject.SetActive(true);
					}
					break;

				case GachaData.GACHATYPE.MULTI:
					{
						this.multiView.Init(this.dataList, loaders);
						this.multiView.gameObject.SetActive(true);
					}
					break;
			}

			if (this.addBonus != null)
			{
				// The bonus view is filled here but stays inactive until OnClickDone shows it.
				this.bonusView.Init(this.addBonus, loaders);
			}
		}

		/// <summary>
		/// 表示する
		/// </summary>
		public void Show()
		{
			this.gameObject.SetActive(true);
			MonoSingleton<SceneManager>.instance.ShowFooter(false);
			MonoSingleton<SceneManager>.instance.HideHeader(false);
		}

		/// <summary>
		/// 非表示にする
		/// </summary>
		public void Hide()
		{
			this.gameObject.SetActive(false);
			MonoSingleton<SceneManager>.instance.ShowHeader(false);
		}

		/// <summary>
		/// 完了ボタンタップ
		/// </summary>
		public void OnClickDone()
		{
			if (this.addBonus != null)
			{
				this.multiView.gameObject.SetActive(false);
				this.singleView.gameObject.SetActive(false);
				this.bonusView.gameObject.SetActive(true);
				this.bonusView.OnActivate();
				// Clearing the bonus means the next Done tap goes to onFinished instead of showing
				// the bonus again.
				this.addBonus = null;
			}
			else if (onFinished != null)
			{
				this.onFinished();
			}
		}
	}
}
