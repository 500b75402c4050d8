/*
 * Base for the rate battle screen's panels, which forward battle state to a shared parent and
 * switch between each other. Show records the previous panel and, once IsReady is true,
 * OnShowReady hides that panel; its Hide calls back into OnHide, which deactivates it, activates
 * this one and fires the open callback. Subclasses not ready at Show call OnShowReady later, as
 * OnLoadAsset does.
 */
using UnityEngine;

namespace RateBattle
{
	public class BattlePanel : MonoBehaviour
	{
		public enum CONTENT
		{
			HOME,
			ROOM,
			/// <summary>
			/// HISTORY is set to 3, so no member has the value 2.
			/// </summary>
			HISTORY = 3
		}

		public delegate void Callbak(BattlePanel panel);

		public CONTENT content;

		[SerializeField]
		protected UIAnimation anim;

		protected RateBattle parent;

		protected object fparam;

		protected Callbak onOpen;

		protected Callbak onClose;

		protected BattlePanel from;

		/// <summary>
		/// This and the two properties below read and write the parent's fields, so Init must run
		/// before they are used.
		/// </summary>
		protected RateBattleData battleData
		{
			get
			{
				return parent.battleData;
			}
			set
			{
				parent.battleData = value;
			}
		}

		protected BattleStatus battleStatus
		{
			get
			{
				return parent.battleStatus;
			}
			set
			{
				parent.battleStatus = value;
			}
		}

		protected BattleResult battleResult
		{
			get
			{
				return parent.battleResult;
			}
			set
			{
				parent.battleResult = value;
			}
		}

		public void Init(RateBattle panel)
		{
			base.gameObject.SetActive(value: false);
			parent = panel;
		}

		public void Show(BattlePanel from, Callbak callback, object param)
		{
			fparam = param;
			this.from = from;
			onOpen = callback;
			if (IsReady())
			{
				OnShowReady();
			}
		}

		public virtual bool IsReady()
		{
			return true;
		}

		public void SetContent(BattlePanel cont, object param = null)
		{
			parent.SetContent(this, cont, param);
		}

		public void SetContent(CONTENT cont, object param = null)
		{
			parent.SetContent(this, cont, param);
		}

		public void OnShowReady()
		{
			if (from != null && from != this)
			{
				// Hide calls back only when the previous panel is active, so OnHide waits on it.
				from.Hide(OnHide);
			}
			else
			{
				OnHide(null);
			}
		}

		/// <summary>
		/// The parameter is the panel that was just hidden, not the from field.
		/// </summary>
		private void OnHide(BattlePanel from)
		{
			if (from != null && from != this)
			{
				from.gameObject.SetActive(value: false);
			}
			// A panel that was already showing skips activation but still runs OnActive and the
			// open callback.
			if (!base.gameObject.activeSelf)
			{
				base.gameObject.SetActive(value: true);
				anim.forward = true;
				OnActive();
				OnFinished();
			}
			else
			{
				OnActive();
				if (onOpen != null)
				{
					onOpen(this);
				}
			}
		}

		private void Hide(Callbak callback)
		{
			if (base.gameObject.activeSelf)
			{
				onClose = callback;
				anim.forward = false;
				OnFinished();
			}
		}

		private void OnFinished()
		{
			if (anim.forward)
			{
				if (onOpen != null)
				{
					onOpen(this);
				}
			}
			else if (onClose != null)
			{
				onClose(this);
			}
		}

		public virtual void OnActive()
		{
		}

		public virtual void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
			OnShowReady();
		}

		public virtual void OnBattleData()
		{
		}

		protected void ExecuteBattle(BattleData.BattleDirection direct)
		{
			parent.PlayBattle(direct, OnBattleFinished);
		}

		public virtual void OnBattleFinished()
		{
			MonoSingleton<SceneManager>.instance.ShowHeader(sw: false);
			MonoSingleton<SceneManager>.instance.ShowFooter(sw: false);
		}

		public void OnPressHome()
		{
			SetContent(CONTENT.HOME, null);
		}

		public void OnPressHelp()
		{
		}
	}
}
