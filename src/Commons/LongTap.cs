/*
 * Turns UICamera press, drag and release messages into tap and long-tap events for a button
 * object. OnPress(true) arms a timer by setting expire to Time.time plus expireTime. Update fires
 * the long tap once that time passes, and a release before then fires the tap. OnDrag disarms
 * both, and the isEnabled property keeps the mask or AnimationButton in step with the enabled
 * state.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Commons
{
	public class LongTap : MonoBehaviour
	{
		[SerializeField]	public GameObject target ;

		[SerializeField]	public float expireTime = 0.5f ;
		[HideInInspector]	public List< EventDelegate > onDown = new List< EventDelegate >() ;
		[HideInInspector]	public List< EventDelegate > onUp = new List< EventDelegate >() ;
		[HideInInspector]	public List< EventDelegate > onTap = new List< EventDelegate >() ;
		[HideInInspector]	public List< EventDelegate > onLongTap = new List< EventDelegate >() ;
		[HideInInspector]	public List< EventDelegate > onClick = new List< EventDelegate >() ;
		[SerializeField]	public string tapSound = string.Empty ;
		[SerializeField]	public bool showTapMark = true ;
		[SerializeField]	public bool startingState = true; //初期のまま	
		[HideInInspector]	internal bool isEnableToPlaySE = true  ;

		[SerializeField]	public UITapInfo.TYPE infoType;
		[SerializeField]	public int infoOffset = 0;
		[SerializeField]	public float infoDuration = 0f;

		[SerializeField]	public GameObject mask = null ;

		bool		pressed;
		float		expire;

		bool _isEnabled = true ;
		AnimationButton _animbutton ;
		bool _disableLongTap = false ;

		Vector3 _touchPos = Vector3.zero;
		UICamera.MouseOrTouch _touch = null;

		public Vector3 TouchPos { get { return _touchPos; } }
		public UICamera.MouseOrTouch Touch { get { return _touch; } }

		/// <summary>
		/// The getter first reapplies startingState through CheckEnable, so a change made directly
		/// to startingState takes effect on the next read. The setter writes both fields, then
		/// shows the mask while disabled, or else toggles AnimationButton.disable.
		/// </summary>
		public bool isEnabled
		{
			get
			{
				CheckEnable();
				return _isEnabled;
			}
			set
			{
				_isEnabled = startingState = value;
				if(mask != null) {
					mask.gameObject.SetActive( !value ) ;
			
				}else{
					if( _animbutton == null ) {
						_animbutton = GetComponent<AnimationButton>();
					}
					if( _animbutton != null) {
						_animbutton.disable = !value;
					}
				}
			}
		}

		public bool disableLongTap {
			get{ return _disableLongTap ; }
			set{ _disableLongTap = value ; }
		}
		void Start()
		{
			CheckEnable();	
		}

		void CheckEnable()
		{
			if(_isEnabled != startingState)
			{
				isEnabled = startingState;
			}
		}
		public void OnClick()
		{
			EventDelegate.Execute( onClick );
		}

		public void OnPress(bool isDown)
		{
			if (!_isEnabled || !enabled)
				return;

			if (isDown)
			{
				_touch = UICamera.currentTouch;
				_touchPos = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition);
				EventDelegate.Execute( onDown );
				pressed = true;
			}
			else
			{			
				EventDelegate.Execute( onUp );
				// With expireTime 0.5 and a press at 10.0, expire is 10.5. A release at 10.3 taps,
				// while a hold to 10.6 lets Update clear pressed first, so that release does not
				// tap. An expireTime of 0 taps on every release, even after a drag.
				if (expireTime == 0f || (pressed && Time.time < expire))
				{
					if( isEnableToPlaySE ) {
						MonoSingleton<SoundManager>.instance.PlaySE( !string.IsNullOrEmpty( tapSound ) ? tapSound : "96" );
					}
					if( showTapMark ) {
						MonoSingleton<ApplicationManager>.instance.ShowButtonTapMark( this.transform );
					}
					EventDelegate.Execute( onTap );
				}
				UITapInfo.Hide();
				pressed = false;
				_touch = null;
			}
			// Runs on release as well as press, so expire holds the time of the last press or
			// release plus expireTime.
			expire = Time.time + expireTime;
		}

		void OnDrag (Vector2 delta)
		{
			if (!_isEnabled || !enabled)
				return;

			pressed = false;
			UITapInfo.Hide();
		}

		void OnLongTap()
		{
			if (!_isEnabled || !enabled)
				return;

			EventDelegate.Execute( onLongTap );
		}

		void Update()
		{
			if(!_isEnabled || !enabled || _disableLongTap)
				return;

			// Clearing pressed first makes the long tap fire once per press and stops the later
			// release from also counting as a tap.
			if (expireTime > 0 && pressed && Time.time > expire)
			{
				pressed = false;
				if (infoDuration > 0f)
				{
					UITapInfo.Show(
						(target == null) ? transform : target.transform,
						infoOffset, infoDuration,
						new EventDelegate.Callback(OnLongTap),
                        infoType);
				}
				else
				{
					OnLongTap();
				}
			}
		}
	}
}
