using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// The level page's UI: the plates of tools, the hand tips, the choice bars and the progress image.
public class UIController : MonoBehaviour
{
    // Each plate holds three tools; plates stay active and slide between these local heights.
    public Transform bottomPlatesParent;
    public float plateShownY = -4f;
    public float plateHiddenY = -9f;

    public GameObject handClickTip;
    public GameObject handTip;

    // Each bar holds option buttons and a button named "Confirm".
    public List<GameObject> secondBars = new List<GameObject>();

    public Image progressImage;

    private int _plateIndex = -1;

    private void Awake()
    {
        Messenger.AddListener<string>("event_show_progress_indicator", OnShowProgress);
        Messenger.AddListener<string, float>("event_set_progress_indicator_progress", OnSetProgress);
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener<string>("event_show_progress_indicator", OnShowProgress);
        Messenger.RemoveListener<string, float>("event_set_progress_indicator_progress", OnSetProgress);
    }

    private void Start()
    {
        foreach (var bar in secondBars)
        {
            bar.transform.Find("Confirm").GetComponent<Button>().onClick.AddListener(() => bar.SetActive(false));
        }
    }

    public void ShowNextPlate()
    {
        HidePlate();
        _plateIndex++;

        if (_plateIndex < bottomPlatesParent.childCount)
        {
            bottomPlatesParent.GetChild(_plateIndex).DOLocalMoveY(plateShownY, 0.5f);
            Debug.Log("Plate " + (_plateIndex + 1) + " shown");
        }
    }

    public void HidePlate()
    {
        if (_plateIndex >= 0 && _plateIndex < bottomPlatesParent.childCount)
        {
            bottomPlatesParent.GetChild(_plateIndex).DOLocalMoveY(plateHiddenY, 0.5f);
            Debug.Log("Plate " + (_plateIndex + 1) + " hidden");
        }
    }

    public void ShowHandClickTip(Vector3 pos)
    {
        handClickTip.transform.position = pos;
        handClickTip.SetActive(true);
        Debug.Log("Hand click tip at " + pos);
    }

    public void HideHandClickTip()
    {
        handClickTip.SetActive(false);
    }

    // The hand moves from one point to the other over the seconds, again and again.
    public void ShowHandTip(Vector3 from, Vector3 to, float seconds)
    {
        handTip.transform.DOKill();
        handTip.transform.position = from;
        handTip.transform.DOMove(to, seconds).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
        handTip.SetActive(true);
        Debug.Log("Hand tip from " + from + " to " + to);
    }

    public void HideHandTip()
    {
        handTip.transform.DOKill();
        handTip.SetActive(false);
    }

    public void ShowSecondBar(int index)
    {
        secondBars[index].SetActive(true);
        Debug.Log("Choice bar " + index + " shown");
    }

    private void OnShowProgress(string toolName)
    {
        progressImage.fillAmount = 0f;
        progressImage.gameObject.SetActive(true);
    }

    // The image is shown while the tool's progress fills it, and hidden when full.
    private void OnSetProgress(string toolName, float progress)
    {
        progressImage.fillAmount = Mathf.Clamp01(progress);
        progressImage.gameObject.SetActive(progress < 1f);
    }
}
