using DG.Tweening;
using UnityEngine;

// A sprite mask that opens by growing from nothing to full size.
public class SpriteMaskTweener : MonoBehaviour
{
    public void play()
    {
        transform.localScale = Vector3.zero;
        transform.DOScale(Vector3.one, 0.5f);
    }
}
