/*
 * Shows one event summary as a banner row and reports clicks through onPress. Assigning data fills
 * the banner texture from loader, the period label and the notice count. loader is read only at
 * that moment, so it must be set before data.
 */
namespace Home
{
    using UnityEngine;

    public class EventPopupHomeItem : MonoBehaviour
    {
        protected EventSummary _data;
        [SerializeField]
        private UITexture texture;
        [SerializeField]
        private UILabel label;
        [SerializeField]
        private NoticeNumPrefab noticeNum;
        [HideInInspector]
        public AssetBundleLoader loader;
        public OnPressItem onPress;

        public EventSummary data
        {
            get
            {
                return this._data;
            }
            set
            {
                this._data = value;
                if (this._data != null)
                {
                    // The texture is replaced only when both banner fields are non-empty and a
                    // loader exists; otherwise the previous texture stays.
                    if ((!string.IsNullOrEmpty(this._data.banner_asset) && !string.IsNullOrEmpty(this._data.banner_name)) && (this.loader != null))
                    {
                        this.texture.mainTexture = this.loader.LoadObject(this._data.banner_asset, this._data.banner_name) as Texture2D;
                    }
                    this.label.text = this._data.period;
                    this.noticeNum.Init(this._data.num);
                }
            }
        }

        public void OnClickItem()
        {
            // With no handler attached, a click does nothing.
            if (this.onPress != null)
            {
                this.onPress(this);
            }
        }

        public delegate void OnPressItem(EventPopupHomeItem item);
    }
}
