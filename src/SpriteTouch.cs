using UnityEngine;
using UnityEngine.Events;

// On a sprite to tap: onClick when the sprite layer reports a touch on it.
public class SpriteTouch : MonoBehaviour
{
    public UnityEvent onClick = new UnityEvent();

    private void OnTouchDown(Vector3 position)
    {
        onClick.Invoke();
    }
}
