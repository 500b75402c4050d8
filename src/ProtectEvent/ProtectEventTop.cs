/*
 * Shows the event's tips image in a scroll view. On a reload with a tips URL, IsReady starts a
 * download through the parent and returns false, and OnLoadImage later resumes the show with
 * OnShowReady. OnActive then scales the image to the clip width and rewinds the scroll position.
 */
using UnityEngine;

namespace ProtectEvent
{
    public class ProtectEventTop : ProtectEventPanel
    {
        public override string title
        {
            get { return Localization.Get("CMN_PROTECT_PLAYING_MANUAL"); }
        }

        [SerializeField]
        private UITexture texture;

        public override bool IsReady()
        {
            if (IsReload())
            {
                if (!string.IsNullOrEmpty(eventData.tipsImgUrl))
                {
                    parent.LoadImage(eventData.tipsImgUrl, OnLoadImage);
                    return false;
                }
            }
            return true;
        }
        private void OnLoadImage(Texture2D tex)
        {
            MonoSingleton<SceneManager>.instance.HideLoading();
            // A failed download keeps the previous texture but still finishes the show.
            if (tex != null)
            {
                texture.mainTexture = tex;
            }
            OnShowReady();
        }

        public override void OnActive()
        {
            if (IsReload())
            {
                if (texture.mainTexture != null)
                {
                    if (texture.mainTexture.width > 0)
                    {
                        float width = scrollView.GetComponent<UIPanel>().finalClipRegion.z;
                        // Keeps the aspect ratio: a 600x1200 image in a 300-wide clip region
                        // becomes 300x600.
                        texture.height = (int)(texture.mainTexture.height * width / texture.mainTexture.width);
                        texture.width = (int)(width);
                        texture.ResizeCollider();
                    }
                }
                scrollView.ResetPosition();
                scrollBar.value = 0;
            }
        }

        public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
        {
        }

        public override void OnHide()
        {
        }
    }
}
