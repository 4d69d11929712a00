using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

// On tools used by tapping: a pointer down raises OnTouchDown while touch is enabled (off at first).
public class TouchTool : MonoBehaviour, IPointerDownHandler
{
    public UnityEvent OnTouchDown = new UnityEvent();

    private bool _touchEnable;

    public void SetTouchEnable(bool enable)
    {
        _touchEnable = enable;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (_touchEnable)
        {
            OnTouchDown.Invoke();
        }
    }
}
