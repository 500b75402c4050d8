/*
 * Lets icons be dragged onto each other so that two icons trade their param values and glide into
 * each other's places. A press lifts the icon with a shadow and remembers its resting spot, and
 * OnDragDropStart marks a real drag and raises the panel depth. OnDrag moves the icon under the
 * pointer and highlights whichever other icon is hovered. OnDragDropRelease either swaps with the
 * icon under the drop point or sends the icon home. Both outcomes go through Move, whose tween
 * calls OnFinished at the end to drop the lift effect and reset depth and the moving flag.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ドラッグでドラッグドロップ
/// </summary>
public class DragDropIcon : UIDragDropItem
{
    [SerializeField]
    private GameObject icon = default;

    [SerializeField]
    private GameObject mask = default;

    [SerializeField]
    private UISprite shadow = default;

    [HideInInspector]
    public object param = default;

    [SerializeField]
    private float duration = 0.2f;

    /// <summary>
    /// Executed on both icons right after their param values have been swapped in
    /// OnDragDropRelease.
    /// </summary>
    [SerializeField]
    public List<EventDelegate> onMove = new List<EventDelegate>();

    private UIPanel panel;
    /// <summary>
    /// Panel depth read in Awake; a drag raises it by 2 and the swap target by 1, so the dragged
    /// icon draws above the icon it is trading places with.
    /// </summary>
    private int baseDepth;
    /// <summary>
    /// Local offset that lifts the icon graphic up and to the left while it is hovered, held or
    /// moving.
    /// </summary>
    private static Vector3 hoveroffset = new Vector3(-4, 4, 0);

    /// <summary>
    /// Difference between the icon position and the pointer at press time, so the icon keeps its
    /// grip point instead of snapping its centre to the pointer.
    /// </summary>
    private Vector3 offset = Vector3.zero;

    /// <summary>
    /// Resting position to return to, or to hand to the swap partner as its destination.
    /// </summary>
    private Vector3 basePos;
    /// <summary>
    /// True from drag start or Move until OnFinished; a release while it is false puts the icon
    /// straight back.
    /// </summary>
    private bool moveing;

    private DragDropIcon hoverIcon = null;
    private TweenPosition _tween;


    /// <summary>
    /// World position of the last NGUI event; callers convert it into the parent's local space.
    /// </summary>
    private Vector3 touchpositon
    {
        get { return UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition); }
    }

    private TweenPosition tween
    {
        // Found or added on first use, hooked to OnFinished once and left disabled so it does not
        // play until Move starts it.
        get
        {
            if (_tween == null) {
                _tween = base.gameObject.GetComponent<TweenPosition>();
                if (_tween == null) {
                    _tween = base.gameObject.AddComponent<TweenPosition>();
                }
                EventDelegate.Add(_tween.onFinished, OnFinished);
                _tween.enabled = false;
            }
            return _tween;
        }
    }

    private void Awake()
    {
        base.Awake();
        this.panel = GetComponent<UIPanel>();
        this.baseDepth = this.panel.depth;
    }

    public void HoverIn()
    {
        this.icon.transform.localPosition = hoveroffset;
        this.shadow.gameObject.SetActive(true);
        this.mask.gameObject.SetActive(true);
    }

    public void HoverOut()
    {
        icon.transform.localPosition = Vector3.zero;
        this.shadow.gameObject.SetActive(false);
        this.mask.gameObject.SetActive(false);
    }

    protected override void OnPress(bool isPressed)
    {
        if (!this.interactable) {
            return;
        }

        if (isPressed) {
            this.hoverIcon = null;
            this.moveing = false;

            // 移動中か
            this.basePos = this.tween.enabled ? this.tween.to : transform.localPosition;
            // Stops any running tween so it does not fight the pointer; if the icon was caught
            // mid-flight, basePos above took the tween's destination, so the icon still returns to
            // where it was heading.
            this.tween.enabled = false;

            // Restores the base depth in case an interrupted tween never reached OnFinished.
            this.panel.depth = this.baseDepth;

            this.icon.transform.localPosition = hoveroffset;
            this.shadow.gameObject.SetActive(true);
            this.mask.gameObject.SetActive(false);

            // Converts the pointer into the parent's local space and keeps the offset for OnDrag;
            // setting local + offset here leaves the position unchanged.
            var local = transform.parent.InverseTransformPoint(touchpositon);
            this.offset = this.transform.localPosition - local;
            this.transform.localPosition = local + this.offset;
        } else {
            // A tap with no drag drops the lift effect and returns to basePos; after a drag the
            // release tween handles this instead.
            if (!moveing) {
                this.transform.localPosition = this.basePos;
                this.icon.transform.localPosition = Vector3.zero;
                this.shadow.gameObject.SetActive(false);
                this.mask.gameObject.SetActive(false);
            }
        }

        base.OnPress(isPressed);
    }

    protected override void OnDragDropStart()
    {
        this.moveing = true;
        this.panel.depth = this.baseDepth + 2;
        base.OnDragDropStart();
    }

    protected override void OnDrag(Vector2 delta)
    {
        if (!this.interactable) {
            return;
        }

        // The highlight follows the hovered icon: a newly hovered icon is lifted and the previous
        // one lowered, hovering itself changes nothing, and leaving all icons clears it.
        DragDropIcon hover = null;
        var go = UICamera.hoveredObject;
        if (go != null) {
            hover = go.GetComponent<DragDropIcon>();
        }
        if (hover != null) {
            if (hover != this.hoverIcon && hover != this) {
                hover.HoverIn();
                if (this.hoverIcon != null) {
                    this.hoverIcon.HoverOut();
                }
                this.hoverIcon = hover;
            }
        } else {
            if (this.hoverIcon != null) {
                hoverIcon.HoverOut();
            }
            hoverIcon = null;
        }

        transform.localPosition = transform.parent.InverseTransformPoint(touchpositon) + this.offset;
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        // The drop counts as a swap only if the surface itself carries a DragDropIcon.
        var icon = default(DragDropIcon);
        if (surface != null) {
            icon = surface.GetComponent<DragDropIcon>();
        }

        if (icon != null) {
            var tmp = this.param;
            this.param = icon.param;
            icon.param = tmp;

            EventDelegate.Execute(this.onMove);
            EventDelegate.Execute(icon.onMove);

            // The target draws above other icons but below the dragged one, which sits at base +
            // 2.
            icon.panel.depth = this.baseDepth + 1;
            // The dragged icon heads to the target's resting spot, using the target tween's
            // destination if it is still moving, while the target heads to this icon's basePos.
            this.Move(transform.localPosition, icon.tween.enabled ? icon.tween.to : icon.transform.localPosition);
            icon.Move(icon.transform.localPosition, this.basePos);
        } else {
            this.Move(transform.localPosition, this.basePos);
        }

        this.hoverIcon = null;

        base.OnDragDropRelease(surface);
    }

    public void Move(Vector3 from, Vector3 to)
    {
        // Lifts the icon as a press does and plays the tween from from to to over duration;
        // ResetToBeginning restarts it even if an earlier tween is still playing.
        this.icon.transform.localPosition = hoveroffset;
        this.shadow.gameObject.SetActive(true);
        this.mask.gameObject.SetActive(false);

        this.moveing = true;
        this.tween.from = from;
        this.tween.to = to;
        this.tween.duration = this.duration;
        this.tween.ResetToBeginning();
        this.tween.PlayForward();
    }

    private void OnFinished()
    {
        // Called through the tween's onFinished; restores the resting look, base depth and moving
        // flag.
        this.icon.transform.localPosition = Vector3.zero;
        this.shadow.gameObject.SetActive(false);
        this.mask.gameObject.SetActive(false);
        this.panel.depth = this.baseDepth;
        this.moveing = false;
    }
}
