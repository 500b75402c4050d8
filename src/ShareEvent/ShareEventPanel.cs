/*
 * Base for the event's switchable panels, coordinating readiness, hiding the previous panel and
 * opening this one. Show stores the previous panel, the param and the open callback, then asks
 * IsReady. When IsReady returns false the panel waits: ShareEventTop calls OnShowReady from its
 * image callback, and OnLoadAsset hides the loading indicator and calls it. OnShowReady hides the
 * previous panel, whose close callback is the private OnHide, which deactivates that panel,
 * activates this one, runs OnActive and fires onOpen. Init must run first, since eventData and
 * SetContent go through parent.
 */
using UnityEngine;

namespace ShareEvent
{
	public class ShareEventPanel : MonoBehaviour
	{
		public delegate void Callbak(ShareEventPanel panel);

		public enum CONTENT
		{
			TOP,
			LIST,
			GUILD,
		}

		public CONTENT content;

		[SerializeField]
		protected UIAnimation anim;
		[SerializeField]
		protected AssetBundleLoader loader;
		[SerializeField]
		protected UIScrollView scrollView;
		[SerializeField]
		protected UISlider scrollBar;

		protected ShareEvent parent;
		protected object fparam;
		protected Callbak onOpen;
		protected Callbak onClose;
		protected ShareEventPanel from;

		private bool initialized;

		public virtual bool IsReady()
		{
			return true;
		}

		public virtual void OnActive()
		{
		}

		public virtual void OnBattleData()
		{
		}

		public virtual void OnHide()
		{
		}

		public virtual string title { get { return string.Empty; } }

		public ShareEventData eventData { get { return parent.eventData; } }

		public void Init(ShareEvent panel)
		{
			gameObject.SetActive(false);
			parent = panel;
		}

		public void Show(ShareEventPanel from, Callbak callback, object param)
		{
			fparam = param;
			this.from = from;
			onOpen = callback;
			if (IsReady()) {
				OnShowReady();
			}
		}

		public void SetContent(ShareEventPanel cont, object param = null)
		{
			parent.SetContent(this, cont, param);
		}

		public void SetContent(CONTENT cont, object param = null)
		{
			parent.SetContent(this, cont, param);
		}

		public void OnShowReady()
		{
			if (from != null && from != this) {
				from.Hide(OnHide);
			} else {
				OnHide(null);
			}
		}

		public bool IsReload()
		{
			// True on the first showing, or when the param passed to Show is the string "reload";
			// initialized is set only after the first activation.
			return !initialized || fparam as string == "reload";
		}

		private void OnHide(ShareEventPanel from)
		{
			if (from != null && from != this) {
				from.gameObject.SetActive(false);
				from.OnHide();
			}
			// On first activation the animation is set forward and OnFinished fires onOpen; an
			// already active panel only re-runs OnActive and fires onOpen directly.
			if (!gameObject.activeSelf) {
				gameObject.SetActive(true);
				anim.forward = true;
				OnActive();
				initialized = true;
				OnFinished();
			} else {
				OnActive();
				if (onOpen != null) {
					onOpen(this);
				}
			}
		}

		private void Hide(Callbak callback)
		{
			// When the previous panel is already inactive, the callback is neither stored nor
			// called.
			if (gameObject.activeSelf) {
				onClose = callback;
				anim.forward = false;
				OnFinished();
			}
		}

		private void OnFinished()
		{
			// anim.forward only selects which callback fires here.
			if (anim.forward) {
				if (onOpen != null) {
					onOpen(this);
				}
			} else {
				if (onClose != null) {
					onClose(this);
				}
			}
		}

		public virtual void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
			OnShowReady();
		}

		public void OnPressHelp()
		{
		}
	}
}
