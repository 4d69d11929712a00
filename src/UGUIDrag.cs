/*
 * Lets a UI object be dragged by the pointer and tweened back to where it started. Awake keeps its
 * parent, local position, angles and scale as the home pose. A drag turns the object by
 * dragChangeRotate on z and scales it by dragChangeScale, starting from those home values, and
 * then follows the pointer. Release, or an outside call to BackPosition, restores the parent and
 * tweens the object home, raising OnTweenOverAction once the return ends. isDragging gates OnDrag
 * and OnEndDrag, so after BackPosition is called mid-drag the rest of that drag does nothing.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

// On each tool: the finger drags it from its plate; let go, it goes back home.
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public enum DragBackEffect
    {
        TweenPosition,
        TweenScale
    }

    public DragBackEffect backEffect = DragBackEffect.TweenPosition;

    // Turn and scale while dragged.
    public float dragChangeRotate;
    public float dragChangeScale = 1f;

    // The point (a child) that must reach a target.
    public Transform triggerPos;

    public bool isDragging;

    public event Action<UGUIDrag> OnTweenOverAction;

    private Transform _homeParent;
    private Vector3 _homePosition;
    private Vector3 _homeAngles;
    private Vector3 _homeScale;
    private Vector3 _grabOffset;

    private void Awake()
    {
        _homeParent = transform.parent;
        _homePosition = transform.localPosition;
        _homeAngles = transform.localEulerAngles;
        _homeScale = transform.localScale;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDragging = true;
        // Stops a return tween that is still running, which would otherwise keep pulling the
        // object home during the drag.
        transform.DOKill();
        transform.localEulerAngles = _homeAngles + new Vector3(0f, 0f, dragChangeRotate);
        transform.localScale = _homeScale * dragChangeScale;
        // Keeps the grabbed spot under the pointer. An object at (100,50) pressed at (90,40) gives
        // an offset of (10,10), so the pointer at (200,100) puts the object at (210,110).
        _grabOffset = transform.position - (Vector3)eventData.pressPosition;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (isDragging)
        {
            transform.position = (Vector3)eventData.position + _grabOffset;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (isDragging)
        {
            BackPosition();
        }
    }

    // Ends a drag and returns home, then raises OnTweenOverAction.
    public void BackPosition()
    {
        isDragging = false;
        transform.DOKill();
        transform.SetParent(_homeParent);

        if (backEffect == DragBackEffect.TweenScale)
        {
            transform.localPosition = _homePosition;
            transform.localEulerAngles = _homeAngles;
            transform.localScale = Vector3.zero;
            transform.DOScale(_homeScale, 0.3f).OnComplete(() => OnTweenOverAction?.Invoke(this));
        }
        else
        {
            transform.DOLocalRotate(_homeAngles, 0.3f);
            transform.DOScale(_homeScale, 0.3f);
            transform.DOLocalMove(_homePosition, 0.3f).OnComplete(() => OnTweenOverAction?.Invoke(this));
        }
    }
}
