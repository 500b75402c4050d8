/*
 * Base drop slot for a party screen built on NGUI: subclasses own the data, and this class turns
 * input into callbacks and animates the dropIcon child. Awake stores the icon's scale and makes
 * sure both tweens exist. OnDropChara fires onClear, loads the new data, fires onSet and plays a
 * slide-and-pop. Clear shrinks the icon to zero and hides it when the tween ends. Every callback
 * fires only while GetData returns non-null.
 */
using UnityEngine;

public class PartyDropIcon : MonoBehaviour {
	// delegate
	public delegate void OnEventCallback( PartyDropIcon dropItem );

	// フィールド
	public GameObject dropIcon;
	public UISprite dropMask;

	public OnEventCallback onSet;
	public OnEventCallback onClear;
	public OnEventCallback onTap;
	public OnEventCallback onLongTap;

	protected TweenScale tweenScale;
	protected TweenPosition tweenPosition;

	// プロパティ
	public UIWidget widget {
		get {
			return _widget ?? ( _widget = GetComponent<UIWidget>() );
		}
	}
	public Vector3 TouchPos {
		get {
			return _touchPos;
		}
	}
	public UICamera.MouseOrTouch Touch {
		get {
			return _touch;
		}
	}
	public bool isActive {
		get {
			// Holds only while a subclass has data loaded. The base class always returns null
			// here.
			return GetData() != null;
		}
	}

	public virtual bool isEnable {
		get {
			return _isEnable;
		}
		set {
			_isEnable = value;
		}
	}
	public virtual bool isDisableHit {
		get {
			return _isDisableHit;
		}
		set {
			_isDisableHit = value;
		}
	}
	protected bool _isDisableHit;

	protected UIWidget _widget;

	protected Vector3 baseScale = Vector3.one;

	protected bool _isEnable = true;
	protected UICamera.MouseOrTouch _touch;
	protected Vector3 _touchPos = Vector3.zero;
	private bool _isDragging;

	// メソッド
	public virtual object GetData() { return null; }
	public virtual string GetID() { return null; }
	public virtual void InitIcon( object data ) { }
	public virtual void ClearIcon() { }

	//　------------------------------------------------------------------------
	// イベント
	//

	private void Awake() {
		Init();
	}

	private void Init() {
		// Later tweens scale relative to this prefab scale, not to one.
		baseScale = dropIcon.transform.localScale;

		tweenScale = dropIcon.GetComponent<TweenScale>();
		if( tweenScale == null ) {
			tweenScale = dropIcon.AddComponent<TweenScale>();
		}
		tweenScale.enabled = false;

		tweenPosition = dropIcon.GetComponent<TweenPosition>();
		if( tweenPosition == null ) {
			tweenPosition = dropIcon.AddComponent<TweenPosition>();
		}
		tweenPosition.enabled = false;
	}


	// ホバー時
	public void OnHoverChara( bool hover ) {
		if( dropMask.gameObject.activeSelf != hover ) {
			dropMask.gameObject.SetActive( hover );
		}
	}

	// ドロップ成功時
	public void OnDropChara( object data, Vector3? pos = null ) {
		// onClear runs before InitIcon, so it sees the old record and is skipped if the slot was
		// empty. onSet sees the new record.
		Callback( onClear );
		InitIcon( data );
		Callback( onSet );

		if( dropIcon.activeSelf ) {
			if( pos != null ) {
				// The drop point is turned into this slot's local space so the icon slides to the
				// centre in 0.1s. The scale pop waits that long before starting. For example, a
				// baseScale of (1,1,1) pops from 1.2 down to 1.
				tweenPosition.from = transform.InverseTransformPoint( pos.Value );
				tweenPosition.to = Vector3.zero;
				tweenPosition.delay = 0f;
				tweenPosition.duration = 0.1f;
				tweenPosition.ResetToBeginning();
				tweenPosition.PlayForward();

				tweenScale.from = baseScale * 1.2f;
				tweenScale.to = baseScale;
				tweenScale.delay = tweenPosition.duration;
				tweenScale.duration = 0.1f;
				// Removes any OnAnimationFinished handler left by Clear.
				tweenScale.onFinished.Clear();
				tweenScale.ResetToBeginning();
				tweenScale.PlayForward();

			} else {
				tweenScale.from = baseScale * 1.2f;
				tweenScale.to = baseScale;
				tweenScale.delay = 0f;
				tweenScale.duration = 0.1f;
				tweenScale.onFinished.Clear();
				tweenScale.ResetToBeginning();
				tweenScale.PlayForward();
			}
		}
	}

	// アイコンタップ時
	public void OnTapIcon() {
		Callback( onTap );
	}
	// アイコン長押し時
	public void OnLongTapIcon() {
		Callback( onLongTap );
	}

	// タッチダウン時
	private void OnPress( bool isDown ) {
		if( isDown ) {
			_touch = UICamera.currentTouch;
			_isDragging = false;
			// Stores the press point in world space for listeners to read through TouchPos.
			_touchPos = UICamera.currentCamera.ScreenToWorldPoint( UICamera.lastEventPosition );
		} else {
			_touch = null;
		}
	}

	// ドラッグ開始時
	private void OnDrag( Vector2 delta ) {
		// Only the first drag event after a press counts as a long tap, because OnPress resets the
		// flag.
		if( !_isDragging ) {
			_isDragging = true;
			OnLongTapIcon();
		}
	}



	// ドロップアイコンのアニメをリセットする
	public void ResetTween() {
		// Creates the tweens here if Init has not run yet.
		if( tweenPosition == null || tweenScale == null ) {
			Init();
		}
		tweenPosition.value = Vector3.zero;
		tweenScale.value = baseScale;
		tweenPosition.enabled = false;
		tweenScale.enabled = false;
	}

	/// <summary>初期化</summary>
	public void Reset() {
		_touch = null;
		ClearIcon();
	}

	// ドロップ失敗時
	public void Clear() {
		// Nothing is animated while dropIcon is already hidden.
		if( dropIcon.activeSelf ) {
			ClearIcon();

			// This is the slot's own TweenScale, not the icon's. It is stopped and the slot's
			// scale reset to one.
			var ts = GetComponent<TweenScale>();
			if( ts != null ) {
				ts.enabled = false;
			}
			transform.localScale = Vector3.one;

			tweenScale.from = baseScale;
			tweenScale.to = Vector3.zero;
			tweenScale.delay = 0f;
			tweenScale.duration = 0.2f;
			EventDelegate.Set( tweenScale.onFinished, new EventDelegate.Callback( OnAnimationFinished ) );
			tweenScale.ResetToBeginning();
			tweenScale.PlayForward();
		}
	}
	private void OnAnimationFinished() {
		// Hides the icon only after the shrink set up by Clear, not after a drop pop.
		if( tweenScale.to == Vector3.zero ) {
			dropIcon.SetActive( false );
		}
	}


	private void Callback( OnEventCallback callback ) {
		// An empty slot suppresses every callback, even one that has been set.
		if( GetData() != null ) {
			if( callback != null ) {
				callback( this );
			}
		}
	}

}
