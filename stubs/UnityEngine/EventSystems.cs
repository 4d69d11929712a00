// Stand-in for Unity's UnityEngine.EventSystems: the pointer handlers and an EventSystem
// that turns Input's pointer into down, up, click and drag events on UI Graphics.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class PointerEventData
    {
        /// <summary>
        /// The event system argument is ignored, whereas Unity's PointerEventData keeps it.
        /// </summary>
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        // State of the current press
        private bool held;
        private bool dragging;
        private PointerEventData data;
        private GameObject pressObject;
        private GameObject dragObject;
        private GameObject clickObject;

        private void Update()
        {
            Vector2 pos = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                Press(pos);
            }
            else if (held && Input.GetMouseButton(0))
            {
                Hold(pos);
            }
            else if (held)
            {
                Release(pos);
            }
        }

        private void Press(Vector2 pos)
        {
            held = true;
            dragging = false;
            data = new PointerEventData(this) { position = pos, pressPosition = pos, delta = Vector2.zero };
            GameObject hit = Raycast(pos);
            pressObject = Nearest<IPointerDownHandler>(hit);
            dragObject = Nearest<IDragHandler>(hit);
            clickObject = Nearest<IPointerClickHandler>(hit);
            foreach (IPointerDownHandler h in Handlers<IPointerDownHandler>(pressObject))
            {
                h.OnPointerDown(data);
            }
            if (pressObject == null)
            {
                pressObject = clickObject;
            }
        }

        private void Hold(Vector2 pos)
        {
            data.delta = pos - data.position;
            data.position = pos;
            if (dragObject == null)
            {
                return;
            }
            // Any move at all away from the press position begins a drag here. Unity waits until
            // the pointer is its drag threshold away from the press, which is 10 pixels by
            // default.
            if (!dragging && pos != data.pressPosition)
            {
                dragging = true;
                foreach (IBeginDragHandler h in Handlers<IBeginDragHandler>(dragObject))
                {
                    h.OnBeginDrag(data);
                }
            }
            // Once dragging, OnDrag fires on every held frame, even when the pointer has not
            // moved. Unity sends OnDrag only on frames where the pointer moves.
            if (dragging)
            {
                foreach (IDragHandler h in Handlers<IDragHandler>(dragObject))
                {
                    h.OnDrag(data);
                }
            }
        }

        private void Release(Vector2 pos)
        {
            held = false;
            data.delta = pos - data.position;
            data.position = pos;
            foreach (IPointerUpHandler h in Handlers<IPointerUpHandler>(pressObject))
            {
                h.OnPointerUp(data);
            }
            if (dragging)
            {
                foreach (IEndDragHandler h in Handlers<IEndDragHandler>(dragObject))
                {
                    h.OnEndDrag(data);
                }
            }
            else if (clickObject != null && Nearest<IPointerClickHandler>(Raycast(pos)) == clickObject)
            {
                foreach (IPointerClickHandler h in Handlers<IPointerClickHandler>(clickObject))
                {
                    h.OnPointerClick(data);
                }
            }
            pressObject = dragObject = clickObject = null;
            dragging = false;
        }

        // The topmost raycast Graphic under the point: the last in hierarchy order
        private static GameObject Raycast(Vector2 point)
        {
            GameObject hit = null;
            foreach (GameObject go in EngineLoop.InHierarchyOrder())
            {
                Graphic g = go.activeInHierarchy ? go.GetComponent<Graphic>() : null;
                if (g == null || !g.enabled || !g.raycastTarget || g.rectTransform == null)
                {
                    continue;
                }
                if (g.rectTransform.BoxHolds(point, Vector2.zero, g.rectTransform.sizeDelta))
                {
                    hit = go;
                }
            }
            return hit;
        }

        // The nearest object, from go up, with an enabled handler of kind T
        private static GameObject Nearest<T>(GameObject go) where T : class
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        // The enabled handlers of kind T on an active object
        private static List<T> Handlers<T>(GameObject go) where T : class
        {
            var list = new List<T>();
            if (go == null || !go.activeInHierarchy)
            {
                return list;
            }
            foreach (Component c in go.GetComponentsInChildren<Component>())
            {
                if (c.gameObject == go && c is T h && (!(c is Behaviour b) || b.enabled))
                {
                    list.Add(h);
                }
            }
            return list;
        }
    }
}
