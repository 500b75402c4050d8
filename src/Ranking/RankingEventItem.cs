/*
 * List item for event subtypes that shows a texture loaded by the inherited imageLoader from the
 * subtype's title.
 */
using UnityEngine;

namespace Ranking
{
    public class RankingEventItem : RankingSubtypeItem
    {
        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("texture")]
        private UITexture texture;

        public override SubTypeListData data
        {
            get
            {
                return this._data;
            }
            set
            {
                this._data = value;
                // Cleared first so the previous entry's image is not left showing while the new
                // one loads.
                texture.mainTexture = null;
                imageLoader.LoadTexture(texture, data.title, false);
            }
        }
    }
}
