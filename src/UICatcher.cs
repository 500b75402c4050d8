/*
 * Turns touch input into pinch and drag callbacks relative to a target object. Pinch comes either
 * from EasyTouch events, subscribed while enabled, or, when EasyTouch is switched off, from
 * polling two touches in Update; both paths feed OnPinch. The pinch flag suppresses drag while two
 * fingers are down. Drag handlers record the grab point in target-local space at drag start and
 * report the offset from it.
 */
using UnityEngine;

public class UICatcher : MonoBehaviour
{
	public delegate void OnPinchCallback(float scaleRate);
	
	public delegate void OnDragCallback(Vector2 delta);

	public OnPinchCallback onPinch;

	public OnDragCallback onDrag;
	
	public GameObject trgetObject;

	/// <summary>
	/// While true, Update returns early and the EasyTouch handlers forward; while false, the
	/// reverse.
	/// </summary>
	private bool enableEasyTouch = true;
	
    private bool pinch = false;

    /// <summary>
    /// Grab point in target-local coordinates, set at drag start and subtracted from later drag
    /// points.
    /// </summary>
    private Vector2 deltaPosition;

	private LocalTouch ltouch0 = new LocalTouch();

	private LocalTouch ltouch1 = new LocalTouch();

    private class LocalTouch
    {
        public Vector2 position;

        public Vector2 deltaPosition;
    }

	public void EnableEasyTouch(bool on)
	{
		enableEasyTouch = on;
	}

    void OnEnable()
    {
		EasyTouch.On_Pinch += this.OnEasyPinch;

		EasyTouch.On_TouchDown2Fingers += this.OnEasyPinchStart;

		EasyTouch.On_TouchUp2Fingers += this.OnEasyPinchEnd;
    }
	
	void OnDisable()
    {
	    EasyTouch.On_Pinch -= this.OnEasyPinch;

	    EasyTouch.On_TouchDown2Fingers -= this.OnEasyPinchStart;

	    EasyTouch.On_TouchUp2Fingers -= this.OnEasyPinchEnd;
    }

	void OnEasyPinch(Gesture gesture)
    {
		if(this.enableEasyTouch)
		{
			this.OnPinch(gesture.deltaPinch);
		}
    }

	void OnEasyPinchStart(Gesture gesture)
    {
		if(this.enableEasyTouch)
		{
			this.OnPinchStart();
		}
    }

	void OnEasyPinchEnd(Gesture gesture)
    {
		if(this.enableEasyTouch)
		{
			this.OnPinchEnd();
		}
    }

	void OnPinch(float delta)
    {
        // Scales by frame time, e.g. delta 30 at 1/60 s gives 0.5.
        float scaleRate = delta * Time.deltaTime;

		if(this.onPinch != null)
		{
			this.onPinch(scaleRate);
		}
    }
	
	void OnPinchStart()
	{
        if (!this.pinch)
        {
            this.pinch = true;
        }
	}
	
	void OnPinchEnd()
	{
        this.pinch = false;
	}

    void OnDragStart()
    {
        if (!this.pinch && this.trgetObject != null)
        {
            Vector2 tp = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastTouchPosition);
            this.deltaPosition = this.trgetObject.transform.InverseTransformPoint(tp);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (!this.pinch && this.trgetObject != null)
        {
			Vector2 diff;

            Vector2 tp = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastTouchPosition);
            Vector2 p = this.trgetObject.transform.InverseTransformPoint(tp);
            // Measured from the grab point, not frame to frame, so it is the total movement since
            // drag start.
            diff.x = p.x - this.deltaPosition.x;
            diff.y = p.y - this.deltaPosition.y;

			if(this.onDrag != null)
			{
				this.onDrag(diff);
			}
        }
    }
    
    void Update()
    {
		// Update also needs a target, since touch positions are converted into its local space.
		if(this.enableEasyTouch || this.trgetObject == null)
		{
			return;
		}

        if (Input.touchCount == 2)
        {
            this.OnPinchStart();

            ConvertLocalTouch(ref this.ltouch0, Input.GetTouch(0));

            ConvertLocalTouch(ref this.ltouch1, Input.GetTouch(1));

            // Positions one frame earlier: current position minus this frame's delta.
            var p0 = this.ltouch0.position - this.ltouch0.deltaPosition;

            var p1 = this.ltouch1.position - this.ltouch1.deltaPosition;

            float prevDl = (p0 - p1).magnitude;

            float curDl = (this.ltouch0.position - this.ltouch1.position).magnitude;

            // Positive when fingers spread, e.g. distance 100 growing to 110 gives (100 - 110) *
            // -2 = 20.
            float delta = (prevDl - curDl) * -2;

            this.OnPinch(delta);
        }
        else
        {
            if (this.pinch)
            {
                this.OnPinchEnd();
            }
        }
    }

    private void ConvertLocalTouch(ref LocalTouch lt, Touch touch)
    {
        lt.position = this.ScreenToTargetLocalPosition(touch.position);
        lt.deltaPosition = this.ScreenToTargetLocalPosition(touch.deltaPosition);
    }

    private Vector2 ScreenToTargetLocalPosition(Vector2 spt)
    {
        Vector2 p = UICamera.currentCamera.ScreenToWorldPoint(spt);
        return this.trgetObject.transform.InverseTransformPoint(p);
    }
}
