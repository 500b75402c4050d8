/*
 * Base for Dranonex screens that replace one another. Show records the previous panel. Once
 * IsReady is true, or a subclass later calls OnShowReady, the previous panel is hidden and this
 * one is activated. Hiding and opening run synchronously through OnFinished, where anim.forward
 * picks OnPanelOpen or OnPanelClose, followed by the stored callback.
 */
using UnityEngine;

namespace Dranonex
{
	public class DranonexPanel : MonoBehaviour
	{
		public delegate void Callbak(DranonexPanel panel);

		[SerializeField]
		protected IDranonexPanel parent;
		[SerializeField]
		protected UIAnimation anim;

		protected Callbak onOpen;
		protected Callbak onClose;
		protected DranonexPanel from;

		public virtual bool IsReady()
		{
			return true;
		}

		public virtual void OnActive()
		{
		}

		public void Init(IDranonexPanel panel)
		{
			gameObject.SetActive(false);
			parent = panel;
		}

		public void Show(DranonexPanel from, Callbak callback)
		{
			this.from = from;
			onOpen = callback;
			// Subclasses that return false here must call OnShowReady themselves.
			if (IsReady())
			{
				OnShowReady();
			}
		}

		public void SetTop()
		{
			parent.SetTop(this);
		}

		public void SetFavorite()
		{
			parent.SetFavorite(this);
		}

		public void OnShowReady()
		{
			// When there is no previous panel, it is this panel, or it is already inactive, nothing
			// is hidden and the panel opens straight away.
			if (from != null && from != this && from.gameObject.activeSelf)
			{
				// Hide calls OnFinished at once, which passes the old panel to OnHide for
				// deactivation.
				from.Hide(OnHide);
			}
			else
			{
				OnHide(null);
			}
		}

		private void OnHide(DranonexPanel from)
		{
			if (from != null && from != this)
			{
				from.gameObject.SetActive(false);
			}

			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
				OnActive();
				anim.forward = true;
				OnFinished();
			}
			else
			{
				// An already active panel is only refreshed with OnActive and the callback;
				// OnPanelOpen is not called.
				OnActive();
				if (onOpen != null)
				{
					onOpen(this);
				}
			}
		}

		private void Hide(Callbak callback)
		{
			if (gameObject.activeSelf)
			{
				onClose = callback;
				anim.forward = false;
				OnFinished();
			}
		}

		public virtual void OnPanelOpen()
		{
		}

		public virtual void OnPanelClose()
		{
		}

		private void OnFinished()
		{
			if (anim.forward)
			{
				OnPanelOpen();
				if (onOpen != null)
				{
					onOpen(this);
				}
			}
			else
			{
				OnPanelClose();
				if (onClose != null)
				{
					onClose(this);
				}
			}
		}
	}
}
