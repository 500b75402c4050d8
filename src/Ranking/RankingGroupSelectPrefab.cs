/*
 * Colosseum group entry in a subtype list: assigning data picks the tower and group-name sprites
 * for that group and shows the subtype title below them.
 */
using UnityEngine;

namespace Ranking
{
	public class RankingGroupSelectPrefab : RankingSubtypeItem
	{
		[SerializeField, UnityEngine.Serialization.FormerlySerializedAs("towerSprite")] 
		private UISprite towerSprite;	//タワー

		[SerializeField, UnityEngine.Serialization.FormerlySerializedAs("groupSprite")] 
		private UISprite groupSprite;	//タワーのグルーブ名

		[SerializeField, UnityEngine.Serialization.FormerlySerializedAs("groupLabel")]
		private UILabel groupLabel;//選択の下にあるグループ名
		
		public override SubTypeListData data
		{
			get
			{
				return this._data;
			}
			set
			{
				// sub_type must be an integer string cast to COLOSSEUMGROUP. Non-numeric text
				// throws in int.Parse. A value outside S to F matches no case, so both sprites
				// keep their previous names while the label is still updated.
				this._data = value;
				//グループテキストの設定
				switch ((COLOSSEUMGROUP)int.Parse (data.sub_type)) {
				case COLOSSEUMGROUP.S:
					towerSprite.spriteName = "colosseum_S_00";
					groupSprite.spriteName = "text_tower_s";
					break;
				case COLOSSEUMGROUP.A:
					towerSprite.spriteName = "colosseum_A_00";
					groupSprite.spriteName = "text_tower_a";
					break;
				case COLOSSEUMGROUP.B:
					towerSprite.spriteName = "colosseum_B_00";
					groupSprite.spriteName = "text_tower_b";
					break;
				case COLOSSEUMGROUP.C:
					towerSprite.spriteName = "colosseum_C_00";
					groupSprite.spriteName = "text_tower_c";
					break;
				case COLOSSEUMGROUP.D:
					towerSprite.spriteName = "colosseum_D_00";
					groupSprite.spriteName = "text_tower_d";
					break;
				case COLOSSEUMGROUP.E:
					towerSprite.spriteName = "colosseum_E_00";
					groupSprite.spriteName = "text_tower_e";
					break;
				case COLOSSEUMGROUP.F:
					towerSprite.spriteName = "colosseum_F_00";
					groupSprite.spriteName = "text_tower_f";
					break;
				}
				groupLabel.text = _data.title;
			}
		}
	}
}
