/*
 * Top panel showing the event's banner image scaled to the scroll view's width. On the first
 * showing or a reload with an image URL, IsReady asks the parent to load the image and defers. The
 * callback applies any texture it gets and resumes showing.
 */
using UnityEngine;

namespace ShareEvent
{
	public class ShareEventTop : ShareEventPanel
	{
		[SerializeField]
		private UITexture texture;

		public override string title { get { return Localization.Get("CMN_EVENT_INFO"); } }

		public override bool IsReady()
		{
			if (IsReload() && !string.IsNullOrEmpty(eventData.imgurl)) {
				parent.LoadImage(eventData.imgurl, OnLoadImage);
				return false;
			}
			return true;
		}

		private void OnLoadImage(Texture2D tex)
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
			if (tex != null) {
				texture.mainTexture = tex;
			}
			OnShowReady();
		}

		public override void OnActive()
		{
			if (IsReload()) {
				// Height keeps the aspect ratio: a 1000x500 texture in a 640-wide clip region
				// becomes 640x320. The width check keeps the division from dividing by zero.
				if (texture.mainTexture != null && texture.mainTexture.width > 0) {
					float texWidth = scrollView.GetComponent<UIPanel>().finalClipRegion.z;
					texture.height = (int)(texture.mainTexture.height * texWidth / texture.mainTexture.width);
					texture.width = (int)texWidth;
					texture.ResizeCollider();
				}
				scrollView.ResetPosition();
				scrollBar.value = 0f;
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
