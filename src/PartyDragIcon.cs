/*
 * A floating drag icon follows the pointer over a list of PartyDropIcon slots, highlights the slot
 * under it, and passes its data to a slot on release. Init places it, records the source slot and
 * start time, and takes over the current NGUI touch so that later press and drag events reach this
 * object. OnDrag moves the icon and updates which slot is highlighted. OnDragEnd either swaps data
 * between the hit slot and the source, or, with auto drop after the delay, fills the first free
 * enabled slot. The callback setters pass the same handler to each slot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PartyDragIcon : MonoBehaviour
{
    public GameObject dragIcon;
    public List<PartyDropIcon> dropTarget = new List<PartyDropIcon>();

    public bool showTapMark = false;

    /// <summary>
    /// Seconds after Init before a release may auto-fill a free slot; at zero or below the mask is
    /// shown at once.
    /// </summary>
    public float autoDropDuraion = 0.0f;

    public UITexture dragMask = null;

    private PartyDropIcon srcIcon = null;

    private Vector3 dragOffset = Vector3.zero;

    private bool isDragging = false;

    private bool autoDrop = false;
    private float dragStart = 0.0f;

    /// <summary>
    /// Write-only: assigns the handler to the slots in the list at that moment, so slots added
    /// later do not receive it.
    /// </summary>
    public PartyDropIcon.OnEventCallback onSet { set { foreach(var t in dropTarget) { t.onSet = value; } } }
    public PartyDropIcon.OnEventCallback onClear { set { foreach(var t in dropTarget) { t.onClear = value; } } }
    public PartyDropIcon.OnEventCallback onTap { set { foreach(var t in dropTarget) { t.onTap = value; } } }
    public PartyDropIcon.OnEventCallback onLongTap { set { foreach(var t in dropTarget) { t.onLongTap = value; } } }

    public virtual object GetData()
    {
        return null;
    }

    public virtual string GetID()
    {
        return null;
    }

    public virtual void InitIcon()
    {
    }

    public PartyDropIcon GetTarget(int index)
    {
        // An out-of-range index returns null instead of throwing.
        return (index < 0 || index >= this.dropTarget.Count)?null:this.dropTarget[index];
    }

    public T GetTarget<T>(int index)
    {
        var icon = this.GetTarget(index);
        if(icon != null)
        {
            return icon.GetComponent<T>();
        }
        return default(T);
    }
    /**
     *  所持確認
     */
    public bool Contains(string id)
    {
        // A null or empty id never matches, so auto drop is not blocked for items without an id.
        if(!string.IsNullOrEmpty(id))
	        foreach(var t in dropTarget)
		        if(t.GetID() == id)
			        return true;
        return false;
    }

    public int Count { get { return this.dropTarget.Where(t => t.isActive).Count(); } }


    public void Reset()
    {
        this.dropTarget.ForEach(t => t.Reset());
    }

    public void Redraw()
    {
        this.dropTarget.ForEach(t => t.InitIcon(null));
    }


    public void Init(Vector3 pos, UICamera.MouseOrTouch touch, PartyDropIcon src, bool auto)
    {
        this.isDragging = false;
        this.srcIcon = src;
        this.autoDrop = auto;
        this.dragStart = Time.time;

        // While an auto-drop delay is pending the mask starts hidden; Update shows it once the
        // delay has passed.
        this.dragMask.gameObject.SetActive(autoDropDuraion <= 0);

        this.InitIcon();

        this.transform.position = pos;
        this.gameObject.SetActive(true);

        // The offset keeps the grab point under the pointer; OnDrag and OnDragEnd add it back to
        // the pointer's world position.
        this.dragOffset = pos - UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition);

        if(touch != null)
        {
            // Redirecting the touch sends further NGUI events to this icon instead of the slot
            // where the press began.
            UICamera.currentTouch = touch;
            UICamera.currentTouch.current = this.gameObject;
            UICamera.currentTouch.pressed = this.gameObject;
            UICamera.currentTouch.dragged = this.gameObject;
        }

        if(showTapMark)
            ApplicationManager.instance.ShowButtonTapMark(transform);
    }

    void Update()
    {
        // Example: with a duration of 0.5 and a start at t=10, the mask turns on once t passes
        // 10.5.
        if (Time.time - this.dragStart > this.autoDropDuraion)
            if(!this.dragMask.gameObject.activeSelf)
                this.dragMask.gameObject.SetActive(true);
    }

    void OnPress(bool isDown)
    {
        if(!isDown)
        {
            if(!this.isDragging)
                this.OnDragEnd();

            //無条件にoffする
            this.gameObject.SetActive(false);
        }
    }


    private PartyDropIcon HitTest(Vector3 v)
    {
        foreach (var icon in this.dropTarget)
        {
            var corners = icon.widget.worldCorners;

	        // corners[0] and corners[2] are the widget's bottom-left and top-right world corners;
	        // edges are excluded, and the first match in list order wins.
	        if(v.x > corners[0].x && v.x < corners[2].x
	           && v.y > corners[0].y && v.y < corners[2].y
                && icon.isEnable
                && !icon.isDisableHit)
            {
                return icon;
            }
        }

        return null;
    }

    void OnDragEnd()
    {
        var wp = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition);
        this.transform.position = wp + this.dragOffset;

        PartyDropIcon target = this.HitTest(this.transform.position);
        if(target != null)
        {
            // The target's old data is read before the drop so it can be handed back to the source
            // slot, swapping the two.
            var fromData = target.GetData();
            target.OnDropChara(GetData(), this.transform.position);

            if(this.srcIcon != null)
            {
                srcIcon.OnDropChara(fromData, target.transform.position);
                this.srcIcon = null;
            }
        }
        else if(this.autoDrop && Time.time - this.dragStart > this.autoDropDuraion && !this.Contains(this.GetID()))
        {
            // Auto drop takes the first slot that is inactive but enabled, and only when this id
            // is not already held.
            foreach(var icon in this.dropTarget)
            {
                if(!icon.isActive && icon.isEnable)
                {
                    target = icon;
                    break;
                }
            }

            if (target != null)
                target.OnDropChara(GetData(), this.transform.position);
        }

        this.ClearMask();
        this.gameObject.SetActive(false);
    }

    void OnDrag(Vector2 delta)
    {
        isDragging = true;
        var wp = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition);
        this.transform.position = wp + this.dragOffset;

        var icon = this.HitTest(this.transform.position);
        if(icon != null)
        {
            // Only the slot under the pointer stays highlighted.
            ClearMask(icon);
            icon.OnHoverChara(true);
        }
        else
            this.ClearMask();
    }

    void ClearMask(PartyDropIcon exclude = null)
    {
        foreach(var icon in this.dropTarget)
            if(icon != exclude)
                icon.OnHoverChara(false);
    }

    public void SetOnlyActiveTarget(int idx)
    {
        for(int i = 0; i < dropTarget.Count; i++)
            dropTarget[i].isDisableHit = i != idx;
    }
}
