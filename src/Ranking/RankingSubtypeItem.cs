/*
 * Base for subtype list entries: it holds a SubTypeListData plus an icon asset and image loader
 * assigned from code, and forwards a button press to onTap with itself.
 */
using UnityEngine;

namespace Ranking
{
    public class RankingSubtypeItem : MonoBehaviour
    {
        public delegate void OnTapButton(RankingSubtypeItem item);
        public OnTapButton onTap;

        //[hide]
        [HideInInspector] 
        public CharacterIconAsset iconAsset;

        //[hide]
        [HideInInspector] 
        public ImageLoader imageLoader;

        protected SubTypeListData _data;

        /// <summary>
        /// Subclasses override the setter to refresh their widgets whenever data is assigned.
        /// </summary>
        public virtual SubTypeListData data
        {
            get
            {
                return _data;
            }
            set
            {
                this._data = value;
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
