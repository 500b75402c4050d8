/*
 * Shows one enemy character's stats and rebuilds a scrolling grid of skill rows each time its data
 * is set. The grid holds a heading row followed by one row per skill id found in master data, and
 * then the same for abilities. MultiBattleInfoSkillItem is that row. Its type picks which child in
 * types is visible and its data fills the plate. Presses travel back through onPressSkill to the
 * info item, which forwards the Skill2 via onClickSkill. chAsset and mnAsset must be assigned
 * before data.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MultiBattle {
	/// <summary>
	/// 編成情報アイテム参照クラス
	/// </summary>
	public class MultiBattleInfoItem : MonoBehaviour {

		public delegate void OnClickSkill(MasterData.Skill2 skill);
		public OnClickSkill onClickSkill;

		[SerializeField] private UIScrollView scrollView;
		[SerializeField] private UIGrid grid;
		[SerializeField] private GameObject itemPrefab;
		[SerializeField] private MultiCharaIcon icon;
		[SerializeField] private UILabel nameLabel;
		[SerializeField] private UILabel hpLabel;
		[SerializeField] private UILabel atkLabel;
		[SerializeField] private UILabel defLabel;
		[SerializeField] private UILabel agiLabel;

		[HideInInspector] public int index;
		[HideInInspector] public CharacterIconAsset chAsset;
		[HideInInspector] public MonsterIconAsset mnAsset;

		private EnemyCharaData _data;
		public EnemyCharaData data {
			get { return this._data; }
			set { this._data = value;
				// Old rows are destroyed first, so assigning data again does not stack rows, and
				// null data leaves the grid empty.
				NGUITools.DestroyChildren(this.grid.transform);

				if(this._data != null) {
					icon.Init(this._data.chara, chAsset, mnAsset);
					nameLabel.text = this._data.name;
					hpLabel.text = this._data.hp.ToString();
					atkLabel.text = this._data.offense.ToString();
					defLabel.text = this._data.defense.ToString();
					agiLabel.text = this._data.agility.ToString();

					MultiBattleInfoSkillItem item;
					// The heading is added whenever the list is non-empty, even if none of its ids
					// resolve to a master entry.
					if(this._data.skills.Count > 0) {
						// 表題（特殊能力）
						item = NGUITools.AddChild(this.grid.gameObject, itemPrefab).GetComponent<MultiBattleInfoSkillItem>();
						item.type = MultiBattleInfoSkillItem.TYPE.SKILL_LOGO;

						// 特殊能力
						foreach(int skillId in this._data.skills) {
							MasterData.Skill2 master = MonoSingleton<DataManager>.instance.GetSkill2(skillId);
							// Ids unknown to the master data produce no row.
							if(master == null) { continue; }

							item = NGUITools.AddChild(this.grid.gameObject, itemPrefab).GetComponent<MultiBattleInfoSkillItem>();
							// Type is set before data because the data setter picks the plate
							// sprite from the current type.
							item.type = MultiBattleInfoSkillItem.TYPE.SKILL;
							item.data = master;
							item.onPressSkill = OnPressSkill;
						}
					}

					if(this._data.abilities.Count > 0) {
						// 表題（アビリティ）
						item = NGUITools.AddChild(this.grid.gameObject, itemPrefab).GetComponent<MultiBattleInfoSkillItem>();
						item.type = MultiBattleInfoSkillItem.TYPE.ABILITY_LOGO;

						// アビリティ
						foreach(int skillId in this._data.abilities) {
							MasterData.Skill2 master = MonoSingleton<DataManager>.instance.GetSkill2(skillId);
							if(master == null) { continue; }

							// Ability rows are built the same way as skill rows, with type set
							// first so the ability plate is chosen.
							item = NGUITools.AddChild(this.grid.gameObject, itemPrefab).GetComponent<MultiBattleInfoSkillItem>();
							item.type = MultiBattleInfoSkillItem.TYPE.ABILITY;
							item.data = master;
							item.onPressSkill = OnPressSkill;
						}
					}
				}
				else {
					icon.Init(null, chAsset, mnAsset);
				}

				// The grid is laid out after all children exist, and the scroll view then returns
				// to its start for the new content.
				this.grid.Reposition();
				this.scrollView.ResetPosition();
			}
		}

		// 特殊能力を押した
		private void OnPressSkill(MultiBattleInfoSkillItem item) {
			// Only the row's Skill2 goes to the listener, not the row itself.
			if(this.onClickSkill != null) { this.onClickSkill(item.data); }
		}
	}

	/// <summary>
	/// 編成情報内の特殊能力アイテムクラス
	/// </summary>
	public class MultiBattleInfoSkillItem : MonoBehaviour {

		/// <summary>
		/// Each value is used as an index into types, from SKILL at 0 to ABILITY_LOGO at 3, so the
		/// list order must match.
		/// </summary>
		public enum TYPE : int {
			SKILL = 0,			// 特殊能力
			ABILITY,			// アビリティ
			SKILL_LOGO,			// 表題 - 特殊能力
			ABILITY_LOGO,		// 表題 - アビリティ
		}

		public delegate void OnPressSkill(MultiBattleInfoSkillItem item);
		public OnPressSkill onPressSkill;

		[SerializeField] private UISprite skillSprite;
		[SerializeField] private UILabel label;
		[SerializeField] private UISprite attrSprite;
		[SerializeField] private UISprite rareSprite;
		[SerializeField] List<GameObject> types = new List<GameObject>();

		private TYPE _type;
		public TYPE type {
			get { return this._type; }
			set { this._type = value;
				// Every child is hidden first; if types has no element at the type's index,
				// nothing stays visible.
				foreach(GameObject go in this.types) {
					go.SetActive(false);
				}

				for(int i = 0; i < this.types.Count; i++) {
					if(i == (int)this._type) {
						this.types[i].SetActive(true);
						break;
					}
				}
			}
		}

		private MasterData.Skill2 _data;
		public MasterData.Skill2 data {
			get { return this._data; }
			set { this._data = value;
				if(this._data != null) {
					// Only ABILITY uses the ability plate, while SKILL and both heading types use
					// the skill plate.
					this.skillSprite.spriteName = ( _type != TYPE.ABILITY ) ? "plate_charainfo_skill" : "plate_charainfo_ability";
					label.text = this._data.name;
					attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName(this._data.attr);
					rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(this._data.rare, true);
					attrSprite.MakePixelPerfect();
					rareSprite.MakePixelPerfect();
				}
				else {
					// Null data restores the skill plate and blanks the text and marks.
					this.skillSprite.spriteName = "plate_charainfo_skill";
					label.text = string.Empty;
					attrSprite.spriteName = string.Empty;
					rareSprite.spriteName = string.Empty;
				}
			}
		}

		public void OnPressButton() {
			if(this.onPressSkill != null) { this.onPressSkill(this); }
		}
	}
}
