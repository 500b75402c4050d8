/*
 * Entry for one ranking type in a category list: Init shows the type name and a top ranker with
 * icon, name and score, and a tap passes the entry itself to onTap. When the type has sub types
 * whose top ranker has a non-zero uid, one of them is picked at random on each Init, and its title
 * and ranker are shown instead of the type's own top ranker.
 */
using System.Linq;

namespace Ranking
{
    using System;
    using UnityEngine;
    using Commons;

    public class RankingSubCategoryPrefab : MonoBehaviour
    {
        public delegate void OnTapButton(RankingSubCategoryPrefab item);
        public OnTapButton onTap;

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("button")] 
        public LongTap button;

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("typeName")] 
        private UILabel typeName;

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("subtypename")] 
        private UILabel subtypename;

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("charIcon")] 
        private CharacterIconBase charIcon;

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("userName")] 
        private UILabel userName;

        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("point")] 
        private UILabel point;

        private Type _type;

        public TypeListData _data;
        public TypeListData data
        {
            get
            {
                return _data;
            }
        }

        /// <summary>
        /// type is passed with data.type to RankingUtil.ToEnumString for the display text; category
        /// picks the labels' gradient color.
        /// </summary>
        public void Init(CharacterIconAsset iconAsset ,TypeListData data, Type type, RANKCATEGORY category)
        {
            this._data = data;
            this._type = type;

            // With null data or type, both are still stored but no widget is updated.
            if(this._data != null && this._type != null)
            {
                this.typeName.text = RankingUtil.ToEnumString (this._type, this._data.type);
                this.typeName.gradientBottom = RankingUtil.GetBottomColor (category);

                var rankerData = this._data.top_ranker;
                // The icon starts without a profile link, so only a ranker with a non-zero uid
                // re-enables it below.
                this.charIcon.profile = CharacterIconBase.PROFILE.NONE;
                this.charIcon.enbableCollider = false;

                //子カテゴリーの表示・ユーザー表示をランダムで変える
                this.subtypename.text = string.Empty;
                if (this._data.sub_type_list.Count > 0)
                {
                    var subList = this._data.sub_type_list.Where(a => a.top_ranker != null && a.top_ranker.uid != 0L).ToList();
                    if (subList.Count > 0)
                    {
                        // Range with int arguments excludes the upper bound, so with 3 eligible
                        // sub types the index is 0, 1 or 2.
                        var selectSub = subList[UnityEngine.Random.Range(0, subList.Count)];
                        this.subtypename.gradientBottom = RankingUtil.GetBottomColor (category);
                        this.subtypename.text = selectSub.title;
                        rankerData = selectSub.top_ranker;
                    }
                }
                //表示
                if (rankerData != null)
                {
                    // A favorite mid of 0 skips Init, so the icon keeps whatever it showed before.
                    if (rankerData.favorite.mid != 0L) 
                    {
                        this.charIcon.Init (rankerData.favorite, iconAsset);
                    }
                    if (rankerData.uid != 0L) 
                    {
                        this.charIcon.profile = CharacterIconBase.PROFILE.TAP;
                        this.charIcon.userID = rankerData.uid.ToString();
                        this.charIcon.enbableCollider = true;
                    }
                    // A missing name falls back to the localized no-aggregate text, while the
                    // score is shown as given.
                    this.userName.text = !string.IsNullOrEmpty(rankerData.uname) ? rankerData.uname : Localization.Get("RKG_RANKING_NO_AGGREGATE");
                    this.point.text = rankerData.score;
                }
                else
                {
                    this.charIcon.Init(null, iconAsset);
                }

            }
        }

        //ボタンを押した
        public void OnPressButton()
        {
            if (this.onTap != null)
            {
                onTap(this);
            }
        }



    }
}
