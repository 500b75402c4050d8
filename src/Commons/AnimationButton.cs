/*
 * Gives a button press feedback. On a LongTap down event it tweens the target's scale up and,
 * optionally, its color; on the up event it tweens back. Awake adds OnDown and OnUp to the LongTap
 * lists once, then Init captures the base scale and widget color, and with useDefault overwrites
 * the tuning fields with fixed values. Both handlers share lazily found or added tweeners. When
 * the color tween finishes, and in OnDisable, the widget color is restored through the disable
 * setter, which picks disableColor or the saved default color.
 */
using UnityEngine;


namespace Commons
{
    /// <summary>
    /// Awake reads LongTap and adds handlers to its onDown and onUp lists without a null check, so
    /// the component must be present.
    /// </summary>
    [RequireComponent(typeof(LongTap))]
	public class AnimationButton : MonoBehaviour {

		[SerializeField]
		private GameObject scaleTarget = null;
		[SerializeField]
		private GameObject colorTarget = null;

		/// <summary>
		/// Cached by the tweenScale and tweenColor properties; null means they have not been looked
		/// up or added yet.
		/// </summary>
		private TweenScale _scale = null;
		private TweenColor _color = null;

		private bool _disable = false;
		private UIWidget _widget = null;

		[SerializeField]
		private float scaleX = 1.1f;
		[SerializeField]
		private float scaleY = 1.1f;
		[SerializeField]
		private Color disableColor = new Color(0.5f,0.5f,0.5f,1f);

		/// <summary>
		/// A down color tween runs only when either down color has nonzero alpha, so the
		/// transparent defaults skip it.
		/// </summary>
		[SerializeField, Header("Down")]
		private AnimationCurve downCurve = AnimationCurve.EaseInOut( 0f,0f, 1f,1f );
		[SerializeField]
		private Color downColorFrom = new Color( 1f,1f,1f, 0f );
		[SerializeField]
		private Color downColorTo = new Color( 1f,1f,1f, 0f );
		[SerializeField]
		private AnimationCurve downColorCurve = AnimationCurve.EaseInOut( 0f,0f, 1f,1f );
		[SerializeField]
        private float downDuration = 0.1f;

		[SerializeField, Header("Up")]
		private AnimationCurve upCurve = AnimationCurve.EaseInOut( 0f,0f, 1f,1f );
		[SerializeField]
		private Color upColorFrom = new Color( 1f,1f,1f, 1f );
		[SerializeField]
		private Color upColorTo = new Color( 0.8f,0.8f,0.8f, 1f );
		[SerializeField]
		private AnimationCurve upColorCurve = AnimationCurve.EaseInOut( 0f,0f, 1f,1f );
		[SerializeField]
        private float upDuration = 0.14f;

		/// <summary>
		/// When true, Init replaces the scale factors, disableColor and every Down and Up setting
		/// with built-in values, ignoring inspector values.
		/// </summary>
		[SerializeField]
		private bool useDefault = true;

		/// <summary>
		/// When false, OnDown and OnUp are not added in Awake and must be wired up elsewhere.
		/// </summary>
		[SerializeField]
		private bool autoRegister = true;

		private Vector3 _baseScale = Vector3.one;
		private Color _defaultColor = Color.white;
		/// <summary>
		/// Makes Init run its body once, so the base scale and default color are captured once and
		/// later tween changes do not replace them.
		/// </summary>
		private bool _init = false;

		private UIWidget widget {
			get {
				// Falls back to this object's widget when no scale target is set; a null result is
				// not cached, so the lookup repeats on the next read.
				return _widget ?? (_widget = (scaleTarget!=null)? scaleTarget.GetComponent<UIWidget>() : gameObject.GetComponent<UIWidget>());
			}
		}
			

        void Awake()
        {
            if (autoRegister)
            {
                LongTap tap = GetComponent<LongTap>();

                bool exists = false;
                // Each entry is compared with the handler, so a handler already in the list is not
                // added a second time.
                foreach (EventDelegate e in tap.onDown)
                {
                    if (e.Equals(new EventDelegate.Callback(OnDown))) exists = true;
                }
                if (!exists)
                {
                    tap.onDown.Add(new EventDelegate(OnDown));
                }
                exists = false;
                foreach (EventDelegate e in tap.onUp)
                {
                    if (e.Equals(new EventDelegate.Callback(OnUp))) exists = true;
                }
                if (!exists)
                {
                    tap.onUp.Add(new EventDelegate(OnUp));
                }
            }
            // The disable setter also calls Init; the _init flag makes whichever call comes second
            // do nothing.
            Init();
        }
		private void Init(){
			if(_init){return;}

			// OnDown and OnUp scale relative to this snapshot, so a scale set on the target after
			// Init is not picked up.
			_baseScale = (scaleTarget!=null)? scaleTarget.transform.localScale : transform.localScale;
			if (widget != null) {
				_defaultColor = widget.color;
           }

			// The fixed defaults give a press scale of 1.05 on x and y, with gray for the disabled
			// color.
			if( useDefault ){
				scaleX = 1.05f;
                scaleY = 1.05f;
				disableColor = new Color(0.5f,0.5f,0.5f,1f);

				downCurve = AnimationCurve.EaseInOut( 0f,0f, 1f,1f );
                downColorCurve = AnimationCurve.EaseInOut( 0f,0f, 1f,1f );
                downColorFrom = new Color( 1f,1f,1f, 0f );
				downColorTo = new Color( 1f,1f,1f, 0f );
                downDuration = 0.1f;

                upCurve = AnimationCurve.EaseInOut( 0f,0f, 1f,1f );
                // The extra key of 2 at t=0.6 makes the up tween overshoot. With base 1 and a
                // pressed size of 1.05, NGUI's unclamped blend gives 1.05*(1-2)+1*2 = 0.95, a dip
                // below base before it settles at 1.
                upCurve.AddKey( new Keyframe( 0.6f,2f,0,0 ) );
				// The curve starts and ends at 0 and holds 1 from 0.5 to 0.7, so the color moves
				// toward upColorTo and returns to upColorFrom.
				upColorCurve = AnimationCurve.EaseInOut( 0f,0f, 1f,0f );
                upColorCurve.AddKey( new Keyframe( 0.5f,1f,0,0 ) );
                upColorCurve.AddKey( new Keyframe( 0.7f,1f,0,0 ) );
				upColorFrom = new Color( 1f,1f,1f, 1f );
				upColorTo = new Color( 0.8f,0.8f,0.8f, 1f );
                upDuration = 0.14f;
			}

			_init = true;
		}

		public bool disable {
			set {
				// The setter always runs Init first, so _defaultColor is captured before it is
				// used; false restores the color saved at Init.
				_disable = value;
				Init();
				if (widget != null) {
					widget.color = _disable? disableColor : _defaultColor;
                }
			}
			get { return _disable; }
		}



		TweenScale tweenScale{
			get{
				if(_scale == null){
					// Uses the scale target if one is set, otherwise this object, and adds a
					// TweenScale if none exists. The tweener stays disabled until played.
					_scale = (scaleTarget!=null)? scaleTarget.GetComponent<TweenScale>() : gameObject.GetComponent<TweenScale>();
					if( _scale == null ){
						_scale = (scaleTarget!=null)? scaleTarget.AddComponent<TweenScale>() : gameObject.AddComponent<TweenScale>();
					}
					_scale.enabled = false;
					// Driven by scaled time, so a time scale of 0 freezes the press animation.
					_scale.ignoreTimeScale = false;
				}
				return _scale;
			}
		}

		TweenColor tweenColor{
			get{
				if(_color == null){
					_color = (colorTarget!=null)? colorTarget.GetComponent<TweenColor>() : gameObject.GetComponent<TweenColor>();
					if( _color == null ){
						_color = (colorTarget!=null)? colorTarget.AddComponent<TweenColor>() : gameObject.AddComponent<TweenColor>();
					}
					_color.enabled = false;
					_color.ignoreTimeScale = false;
					// Set replaces any existing finish handlers with ResetColor, which rewrites
					// the widget color after every color tween.
					EventDelegate.Set( _color.onFinished, ResetColor );
				}
				return _color;
			}
		}

		/// <summary>
		/// Stops both tweens and snaps back to base scale and color, so a button hidden mid-press
		/// comes back unpressed; reading the properties here adds the tweeners if they were never
		/// made.
		/// </summary>
		void OnDisable(){
			tweenScale.enabled = false;
			tweenColor.enabled = false;

			tweenScale.value = _baseScale;
			ResetColor();
		}

		private void ResetColor(){
			disable = _disable; // force reset color
		}



		public void OnDown(){

			TweenScale ts = tweenScale;

			ts.from = _baseScale;
            // Example: a base of (1,1,1) with factors 1.05 gives (1.05,1.05,1); z is never scaled.
            ts.to = new Vector3(_baseScale.x * scaleX, _baseScale.y * scaleY, _baseScale.z);
            ts.duration = downDuration;
            ts.animationCurve = downCurve;
            ts.ResetToBeginning();
            ts.PlayForward();


			// Both down colors are fully transparent by default, so the color tweener is not
			// created or played on press.
			if( downColorFrom.a != 0 || downColorTo.a !=0 ){
				TweenColor tc = tweenColor;

				tc.from = downColorFrom;
				tc.to = downColorTo;
				tc.duration = downDuration;
				tc.animationCurve = downColorCurve;
				tc.ResetToBeginning();
				tc.PlayForward();
            }
		}

		public void OnUp(){

			TweenScale ts = tweenScale;

						
            // The tween always starts from the full pressed size, so releasing before the down
            // tween ends makes the scale jump to the pressed size first.
            ts.from = new Vector3(_baseScale.x * scaleX, _baseScale.y * scaleY, _baseScale.z);
            ts.to = _baseScale;
            ts.duration = upDuration;
            ts.animationCurve = upCurve;
            ts.ResetToBeginning();
            ts.PlayForward();


			if( upColorFrom.a != 0 || upColorTo.a !=0 ){
				TweenColor tc = tweenColor;

				tc.from = upColorFrom;
				tc.to = upColorTo;
				tc.duration = upDuration;
				tc.animationCurve = upColorCurve;
				tc.ResetToBeginning();
				tc.PlayForward();
			}
		}
	}
}
