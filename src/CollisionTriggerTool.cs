using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

// On each tool, beside UGUIDrag: while the tool is dragged with its trigger point over a target, the hover event fires.
public class CollisionTriggerTool : MonoBehaviour
{
    public List<Collider2D> colliders = new List<Collider2D>();

    public UnityEvent<CollisionTriggerTool> onHover = new UnityEvent<CollisionTriggerTool>();

    public Collider2D currentCollider;

    public UGUIDrag drager;

    private AudioSource _sound;

    public int targetColliderCount
    {
        get { return colliders.Count; }
    }

    private void Awake()
    {
        drager = GetComponent<UGUIDrag>();
        _sound = GetComponent<AudioSource>();
    }

    private void Update()
    {
        if (!drager.isDragging)
        {
            return;
        }

        Vector2 point = drager.triggerPos.position;
        var hit = colliders.Find(c => c.enabled && c.gameObject.activeInHierarchy && c.OverlapPoint(point));

        if (hit == null)
        {
            return;
        }

        currentCollider = hit;

        if (_sound && !_sound.isPlaying)
        {
            _sound.Play();
        }

        onHover.Invoke(this);
    }

    public void RemoveCurrentCollider(Action callBack, bool hideTarget = false)
    {
        colliders.Remove(currentCollider);

        if (hideTarget)
        {
            currentCollider.gameObject.SetActive(false);
        }

        callBack();
    }

    // Off also ends a drag in progress, leaving the tool where it is.
    public void SetDragEnable(bool enable)
    {
        drager.enabled = enable;

        if (!enable)
        {
            drager.isDragging = false;
        }
    }

    public void StopSounds()
    {
        if (_sound)
        {
            _sound.Stop();
        }
    }
}
