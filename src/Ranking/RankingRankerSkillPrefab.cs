/*
 * Row for a skill ranking entry. Init treats the entry's uid as a skill id, loads that skill's
 * master record from DataManager and shows its name, rank badge and number, score, rarity and
 * skill-or-ability attribute sprites. The master record is kept so a tap on the row hands it to
 * onTap.
 */
using UnityEngine;

namespace Ranking
{
    public class RankingRankerSkillPrefab : MonoBehaviour 
    {
        public delegate void OnTap(MasterData.Skill2 skill);
        public OnTap onTap;

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("skillNameLabel")] 
        private UILabel skillNameLabel;//スキル名のテキスト   

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("rankSprite")] 
        private UISprite rankSprite;//順位のサプライト

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("rankLabel")] 
        private UILabel rankLabel;//順位のラベル・4位以下

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("scoreLabel")] 
        private UILabel scoreLabel;//ポイント

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("rareSprite")] 
        private UISprite rareSprite;//レアリティー

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("attrSprite")] 
        private UISprite attrSprite;//属性

        private RankingUserData data;
        private MasterData.Skill2 master;

        //UIへデータ表示
        public void Init(RankingUserData data)
        {
            // The uid is narrowed to int for the skill lookup; the name and sprites below all come
            // from the returned master record.
            this.data = data;
            
            //スキルデータを取得
            this.master = MonoSingleton<DataManager>.instance.GetSkill2((int)data.uid);
        
            skillNameLabel.text = master.name;
        
            switch (data.rank) {
                case 1:
                    rankSprite.spriteName = "ranking_batch_a";
                    break;
                case 2:
                    rankSprite.spriteName = "ranking_batch_b";
                    break;
                case 3:
                    rankSprite.spriteName = "ranking_batch_c";
                    break;
                default:
                    rankSprite.spriteName = "ranking_batch_d";
                    break;
            }
            rankLabel.text = data.rank.ToString();
            rankLabel.gameObject.SetActive (data.rank > 3);
            scoreLabel.text = string.Format ("{0}", data.score);
            rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName (master.rare, false) + "_l";
            // Type 1 gives a "skill_" prefix and any other type "ability_"; e.g. type 1 yields
            // "skill_" + AttrName(attr) + "_l".
            attrSprite.spriteName = (master.type == 1 ? "skill_" : "ability_") + CommonAtlasSprite.AttrName (master.attr) + "_l";
        }

        /// <summary>
        /// Before Init runs, master is null and is passed to the handler as such.
        /// </summary>
        public void OnTapThis () {
            if (onTap != null) {
                onTap (master);
            }   
        }
    }
}
