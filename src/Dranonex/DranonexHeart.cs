/*
 * Draws one mission heart gauge. Assigning info sets the fill from the mission rate, turns on the
 * glow and achievement mark when get_flg is set, and fills the name label; a null info locks the
 * heart instead. viewOnly, enabled and selected switch the label, collider, front sprite and
 * selection mark. Taps go to onTap with the heart itself.
 */
using UnityEngine;

namespace Dranonex
{
	public class DranonexHeart : MonoBehaviour
	{
		public delegate void OnTapCallback(DranonexHeart heart);
		public OnTapCallback onTap;

		[SerializeField]
		private UISprite back;
		[SerializeField]
		private UISprite front;
		[SerializeField]
		private TweenAlpha glowAnim;
		[SerializeField]
		private UISprite achievementMark;
		[SerializeField]
		private UISprite selectMark;
		[SerializeField]
		private UILabel nameLabel;
        [SerializeField]
        private UISprite maxMark;
        [HideInInspector]
        public bool enableMaxMark;

		private bool _viewOnly;
		private MissionInfo _info;

		public float rate
		{
			set
			{
				front.fillAmount = value;
                // The max mark shows only when enableMaxMark is set and the fill is full, so
                // enableMaxMark must be assigned before rate; the info setter keeps that order.
                maxMark.gameObject.SetActive(enableMaxMark && value >= 1);
			}
			get
			{
				return front.fillAmount;
			}
		}

		public bool viewOnly
		{
			set
			{
				_viewOnly = value;
				nameLabel.gameObject.SetActive(!_viewOnly);
				GetComponent<BoxCollider>().enabled = !_viewOnly;
			}
			get
			{
				return _viewOnly;
			}
		}

		public bool glow
		{
			set
			{
				glowAnim.enabled = value;
				achievementMark.gameObject.SetActive(value);
				if (!value)
				{
					// Turning the glow off stops the tween wherever it was, so its value is reset
					// to 1 rather than left at a faded midpoint.
					glowAnim.value = 1;
				}
			}
		}

		public MissionInfo info
		{
			set
			{
				_info = value;

				if (_info != null)
				{
                    enableMaxMark = info.enable_max;

                    enabled = true;

					if (info.get_flg != 0)
					{
						rate = 1;
						glow = true;
					}
					else
					{
						// The server rate is a percentage: 45 becomes 0.45, and values over 100
						// are held at 1.
						rate = Mathf.Clamp01(info.rate / 100.0f);
						glow = false;
					}

					nameLabel.text = info.typeName;
				}
				else
				{
                    enableMaxMark = false;

                    rate = 0;
					glow = false;

					enabled = false;
				}
			}
			get
			{
				return _info;
			}
		}

		/// <summary>
		/// This property hides the inherited Behaviour.enabled. Through a DranonexHeart reference
		/// it locks or unlocks the heart's visuals, not the component itself.
		/// </summary>
		public bool enabled
		{
			set
			{
				front.gameObject.SetActive(value);
				// In view-only mode the label and collider stay off whatever value is set.
				if (!_viewOnly)
				{
					nameLabel.gameObject.SetActive(value);
					GetComponent<BoxCollider>().enabled = value;
				}
				back.spriteName = value ? "sinkou_heart_non" : "sinkou_heart_lock";
			}
			get
			{
				return front.gameObject.activeSelf;
			}
		}

		public bool selected
		{
			set
			{
				selectMark.gameObject.SetActive(value);
			}
			get
			{
				return selectMark.gameObject.activeSelf;
			}
		}

		public void OnTap()
		{
			if (onTap != null)
			{
				onTap(this);
			}
		}
	}

}
