using System.Collections.Generic;
using UnityEngine;

// The tweezers: the items picked up travel with them until cleared.
public class TweezerLogic : MonoBehaviour
{
    private readonly Dictionary<SpriteRenderer, Vector3> _items = new Dictionary<SpriteRenderer, Vector3>();

    public void AddItem(SpriteRenderer item)
    {
        _items[item] = item.transform.position - transform.position;
    }

    // The items held leave view and are forgotten.
    public void ClearItem()
    {
        foreach (var item in _items.Keys)
        {
            item.gameObject.SetActive(false);
        }

        _items.Clear();
    }

    private void Update()
    {
        foreach (var item in _items)
        {
            item.Key.transform.position = transform.position + item.Value;
        }
    }
}
