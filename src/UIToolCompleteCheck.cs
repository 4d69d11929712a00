using UnityEngine;
using UnityEngine.UI;

// On each tool: whether it is complete, and whether it can be picked up.
public class UIToolCompleteCheck : MonoBehaviour
{
    public bool Complete { get; private set; }

    // Sent by the view's SetToolDone.
    private void OnComplete()
    {
        Complete = true;
    }

    // The tool's image takes the pointer only while touch is enabled.
    public void SetTouchEnable(bool enable)
    {
        GetComponent<Image>().raycastTarget = enable;
    }
}
