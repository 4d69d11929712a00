using System;
using UnityEngine;

// A line that the finger follows, from its start (this transform) to finishTransform.
public class LineDrag : MonoBehaviour
{
    // How near the finger must come to the line's start and end.
    private const float Reach = 0.5f;

    public Transform finishTransform;

    public event Action OnFirstDrag;
    public event Action OnFinished;

    private bool _dragging;
    private bool _dragged;
    private bool _finished;

    private void OnTouchDown(Vector3 position)
    {
        _dragging = Vector2.Distance(position, transform.position) <= Reach;
    }

    private void OnTouchMove(Vector3 position)
    {
        if (!_dragging || _finished)
        {
            return;
        }

        if (!_dragged)
        {
            _dragged = true;
            OnFirstDrag?.Invoke();
        }

        if (Vector2.Distance(position, finishTransform.position) <= Reach)
        {
            _finished = true;
            OnFinished?.Invoke();
        }
    }

    private void OnTouchUp(Vector3 position)
    {
        _dragging = false;
    }
}
