/*
 * Shows the extra bonus items granted with a gacha result. Init fills a fixed set of icon slots
 * from the bonus item list, hides unused slots and sets the two messages. OnActivate re-lays out
 * the table once the view has been made active. IconTapHandler has two uses. With exec false it
 * only reports whether the item's category has a detail screen, and that result is passed to the
 * icon at init. With exec true it opens that screen.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Gacha
{
	/// <summary>
	/// ガチャ追加ボーナスリザルトクラス
	/// </summary>
	public class GachaResultBonus : MonoBehaviour
	{
		/// <summary>
		/// ボーナスアイテムアイコンUIクラス
		/// </summary>
		[System.Serializable]
		public class BonusIconUI
		{
			/// <summary>
			/// アイコン
			/// </summary>
			public MultiTypeIcon icon;
			/// <summary>
			/// 個数表示用Label
			/// </summary>
			public UILabel numLabel;
		}

		[SerializeField] private UITable table;
		[SerializeField] private UILabel msgMain;
		[SerializeField] private UILabel msgSub;
		[SerializeField] private List<BonusIconUI> icons = new List<BonusIconUI>();

		/// <summary>
		/// 初期化処理
		/// </summary>
		internal void Init(GachaData.AddBonus addBonus, BonusData.Loaders loaders)
		{
			for (int i = 0; i < this.icons.Count; ++i)
			{
				var icon = this.icons[i].icon;
				// Items beyond the slot count are not shown. For example, with 5 slots and 2
				// items, slots 2 to 4 are hidden.
				if (i < addBonus.items.Count)
				{
					icon.gameObject.SetActive(true);
					// A dry run with exec false: no scene opens, and only whether the category has
					// a detail screen is returned.
					var init = this.IconTapHandler(addBonus.items[i], false);
					icon.Init(loaders, addBonus.items[i], init);
					icon.onTapIcon = OnTapIcon;
					// The item's comment text fills the count label.
					this.icons[i].numLabel.text = addBonus.items[i].comment;
				}
				else
				{
					icon.gameObject.SetActive(false);
				}
			}
			this.msgMain.text = addBonus.msgMain;
			this.msgSub.text = addBonus.msgSub;
		}

		/// <summary>
		/// アクティベート
		/// </summary>
		internal void OnActivate()
		{
			// The table is repositioned here rather than in Init because GachaResult makes this
			// view active just before calling OnActivate.
			this.table.Reposition();
		}

		/// <summary>
		/// アイコン押下
		/// </summary>
		private void OnTapIcon(BonusData.Item data)
		{
			this.IconTapHandler(data, true);
		}

		/// <summary>
		/// アイコンタップハンドラ
		/// </summary>
		private bool IconTapHandler(BonusData.Item item, bool exec)
		{
			// Stays true for every category listed below; only the default case reports that no
			// detail screen exists.
			bool connected = true;
			switch (item.category)
			{
				case BonusData.ITEMCATEGORY.ITEM:
					if (exec)
					{
						MonoSingleton<SceneManager>.instance.AddScene(SceneId.ItemDetail, new ItemDetail.BootParam((int)item.mid));
					}
					break;
				case BonusData.ITEMCATEGORY.CARD:
					// Skill-type cards open the skill book detail; every other card opens the
					// character detail as master data.
					if (item.type == BonusData.CardType.SKILL)
					{
						if (exec)
						{
							var param = new SkillBookDetail.Param(item.skillid, null);
							MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, param);
						}
					}
					else
					{
						if (exec)
						{
							var param = new CharacterDetailData.BootParam();
							param.mid = item.mid;
							param.isMaster = true;
							MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
						}
					}
					break;
				case BonusData.ITEMCATEGORY.EQUIPMENT:
					if (exec)
					{
						var param = new AcceDetail.BootParam();
						param.mid = item.mid;
						param.isMaster = true;
						MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
					}
					break;
				case BonusData.ITEMCATEGORY.SKILL:
					if (exec)
					{
						var param = new SkillBookDetail.Param(item.skillid, null);
						MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, param);
					}
					break;
				case BonusData.ITEMCATEGORY.CHATSTAMP:
					if (exec)
					{
						MonoSingleton<SceneManager>.instance.AddScene(SceneId.ChatStampDetail, new ChatStampDetail.BootParam(item.mid));
					}
					break;
				default:
					connected = false;
					break;
			}
			return connected;
		}
	}
}
