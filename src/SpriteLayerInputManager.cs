using UnityEngine;

// On the view: turns the pointer into OnTouchDown, OnTouchMove and OnTouchUp messages (world position), sent to
// messageReceiver while it is set, else to the object whose collider was under the pointer when it went down.
public class SpriteLayerInputManager : MonoBehaviour
{
    public GameObject messageReceiver;

    private GameObject _touched;

    private void Update()
    {
        Vector3 pos = Input.mousePosition;

        if (Input.GetMouseButtonDown(0))
        {
            var hit = Physics2D.OverlapPoint(pos);
            _touched = hit ? hit.gameObject : null;
            Send("OnTouchDown", pos);
        }
        else if (Input.GetMouseButton(0))
        {
            Send("OnTouchMove", pos);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            Send("OnTouchUp", pos);
        }
    }

    private void Send(string message, Vector3 pos)
    {
        var receiver = messageReceiver ? messageReceiver : _touched;

        if (receiver)
        {
            receiver.SendMessage(message, pos, SendMessageOptions.DontRequireReceiver);
        }
    }
}
