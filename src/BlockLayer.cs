/*
 * At most one layer exists: Show does nothing while one is held, whatever name it is given.
 */
using UnityEngine;
using UnityEngine.UI;

// A full-screen raycast image over everything, so the pointer reaches nothing else.
public static class BlockLayer
{
    private static GameObject _layer;

    public static void Show(string name)
    {
        if (_layer)
        {
            return;
        }

        _layer = new GameObject(name, typeof(RectTransform), typeof(Image));
        ((RectTransform)_layer.transform).sizeDelta = new Vector2(1000f, 1000f);
        _layer.GetComponent<Image>().color = Color.clear;
    }

    public static void Remove(float delay = 0f)
    {
        if (_layer)
        {
            Object.Destroy(_layer, delay);
        }

        // Cleared at once even with a delay, so a following Show builds a new layer while the old
        // one awaits destruction.
        _layer = null;
    }
}
